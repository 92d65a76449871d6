/*
 * A WPF filter control that lets the user draw polygon regions on the active mapping engine and
 * keeps them as a RegionCriteria value. Three stores stay in step: the bound Regions list, the
 * m_regions dictionary keyed by region ID, and m_criteria.Regions. Map engine events (added,
 * selected, removed) change the Regions list, and its CollectionChanged handler updates the
 * dictionary and, unless m_isInitializing is set, the criteria. Initialize must run first, because
 * it captures the owning page and monitor and hooks DataContextChanged. That handler picks the
 * engine and then restores regions from the criteria.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.MappingEngine;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Pages;
using Lantedor.Workspace.SharedComponents;
using IMonitor = Lantedor.Workspace.Monitors.IMonitor;
using IPage = Lantedor.Workspace.Pages.IPage;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// <see cref="RegionFilter"/> allows drawing a shaped area on a web map and then saving this area as polygon coordinates.
    /// It will be used afterward as a criteria to filter our lpr reports that sit within that drawing area.
    /// </summary>
    public partial class RegionFilter : FilterBase
    {
        #region Fields

        /// <summary>
        /// Each change pushes the new flag to the mapping engine and shows the regions again.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register(
                nameof(IsEditing),
                typeof(bool),
                typeof(RegionFilter),
                new PropertyMetadata(false, OnPropertyIsEditingChanged));

        /// <summary>
        /// Has no change callback; it is set from the engine's IsMapLoaded and from its MapLoaded
        /// event.
        /// </summary>
        public static readonly DependencyProperty IsMapLoadedProperty =
            DependencyProperty.Register(nameof(IsMapLoaded), typeof(bool), typeof(RegionFilter), new PropertyMetadata(false));

        /// <summary>
        /// Set from the engine component's IsInUse and from the page canvas mode, so whichever
        /// writes last wins.
        /// </summary>
        public static readonly DependencyProperty IsUsableProperty =
            DependencyProperty.Register(nameof(IsUsable), typeof(bool), typeof(RegionFilter), new PropertyMetadata(false, OnPropertyIsUsableChanged));

        /// <summary>
        /// Read-only registration: only this class can set the value, through the key; readers go
        /// through the key's DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey RegionsProperty =
            DependencyProperty.RegisterReadOnly(nameof(Regions),
                                                typeof(ObservableCollection<RegionItem>), 
                                                typeof(RegionFilter),
                                                new PropertyMetadata(null));

        /// <summary>
        /// Maps each listed region ID to its polygon, for fast membership checks; Dictionary.Add
        /// throws on a duplicate ID, so adds are guarded by ContainsKey or preceded by a clear.
        /// </summary>
        private readonly Dictionary<Guid, IPolygon> m_regions = new Dictionary<Guid, IPolygon>();
        /// <summary>
        /// While true, changes to the Regions list update m_regions but leave m_criteria and
        /// OnValueChanged alone, so rebuilding the list from the criteria does not feed back into
        /// it.
        /// </summary>
        private bool m_isInitializing;
        private Lantedor.Synergis.Common.Interfaces.MappingEngine.IMappingEngine m_mapEngine;
        /// <summary>
        /// The page that was active when Initialize ran; map events are ignored whenever this page
        /// is not active.
        /// </summary>
        private IPage m_page;
        private IMonitor m_monitor;
        /// <summary>
        /// Kept even when no engine is attached, so Restore can apply the last chosen visibility
        /// later.
        /// </summary>
        private bool m_areRegionsVisible = true;
        /// <summary>
        /// Set to null on Dispose, which makes the collection handler ignore any later list
        /// changes.
        /// </summary>
        private RegionCriteria m_criteria = new RegionCriteria();
        #endregion

        #region Constructor

        /// <summary>
        /// <see cref="RegionFilter"/> constructor.
        /// </summary>
        public RegionFilter()
        {
            InitializeComponent();

            //declare the items and handle ia collection changed
            Regions = new ObservableCollection<RegionItem>();
            // Subscribed before any item is added, so every later change reaches the dictionary
            // and criteria.
            Regions.CollectionChanged += OnRegions_CollectionChanged;
        }

        #endregion

        #region Props

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public bool IsMapLoaded
        {
            get { return (bool)GetValue(IsMapLoadedProperty); }
            set { SetValue(IsMapLoadedProperty, value); }
        }

        public bool IsUsable
        {
            get { return (bool)GetValue(IsUsableProperty); }
            set { SetValue(IsUsableProperty, value); }
        }

        /// <summary>
        /// The same engine object seen through its shared-component interface; null whenever no
        /// engine is attached.
        /// </summary>
        public Lantedor.Epsilon.Common.Interfaces.SharedComponents.ISharedComponent MapEngineComponent => m_mapEngine;

        /// <summary>
        /// All regions drawn on the map.
        /// </summary>
        public ObservableCollection<RegionItem> Regions
        {
            get { return (ObservableCollection<RegionItem>)GetValue(RegionsProperty.DependencyProperty); }
            private set { SetValue(RegionsProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Dispose of <see cref="RegionFilter"/>.
        /// Unsubscribes events.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Order matters in the steps below: engine events are removed before m_mapEngine is
            // cleared, because unsubscribing goes through that field.
            base.Dispose(disposing);

            if (disposing)
            {
                DataContextChanged -= OnDataContextChanged;
                Regions.CollectionChanged -= OnRegions_CollectionChanged;
                // Clearing the criteria first means the list changes caused by the following steps
                // no longer reach a value.
                m_criteria = null;
                UnsubscribeFromReportPage();
                UnsubscribeMapEngineEvents();

                if (m_mapEngine != null)
                {
                    m_mapEngine.ClearSelectedRegions();
                    m_mapEngine = null;
                }

                if (m_monitor != null)
                {
                    m_monitor.ActivePageChanged -= OnActivePageChanged;
                }
            }
        }

        /// <summary>
        /// Called when editing mode has changed.
        /// </summary>
        private static void OnPropertyIsEditingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both IsEditing transitions end with regions shown, whatever the new value is.
            var regionFilter = d as RegionFilter;
            if (regionFilter != null)
            {
                regionFilter.IsEditingChanged();
                regionFilter.SetRegionVisibility(true);
            }
        }

        /// <summary>
        /// Called when usability state has changed.
        /// </summary>
        private static void OnPropertyIsUsableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var regionFilter = d as RegionFilter;
            if (regionFilter != null)
            {
                regionFilter.OnIsUsableChanged();
            }
        }

        /// <summary>
        /// Called when the active page has changed on the workspace.
        /// Will add/remove regions based on the page.
        /// </summary>
        private void OnActivePageChanged(object sender, ActivePageChangedEventArgs e)
        {
            // Regions are kept per page: leaving the page takes its regions off the shared map,
            // returning puts them back. If the engine raises RegionRemoved for these, the handler
            // returns early because the page is inactive, so the list and criteria keep the
            // regions.
            if (m_mapEngine != null)
            {
                if (m_page != null && m_page.IsActive)
                {
                    m_mapEngine.ClearSelectedRegions();
                    foreach (RegionItem item in Regions)
                    {
                        // A returning region whose ID is already in m_regions is skipped by
                        // OnMapEngineRegionAdded, so the list gets no duplicate.
                        m_mapEngine.AddRegion(item.ID, item.Region);
                    }
                }
                else
                {
                    foreach (RegionItem item in Regions)
                    {
                        m_mapEngine.RemoveRegion(item.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Called when display button is clicked.
        /// </summary>
        private void OnButtonDisplayRegionClicked(object sender, RoutedEventArgs e)
        {
            SwitchRegionVisibility();
        }

        private void OnButtonFitIntoViewClicked(object sender, RoutedEventArgs e)
        {
            // Called with no coordinates here, unlike the Find command, which passes one region's
            // points.
            m_mapEngine.OptimizeMap();
            SetRegionVisibility(true);
        }

        /// <summary>
        /// Called when the canvas mode has changed on the report page.
        /// </summary>
        private void OnCanvasModeChanged(object sender, EventArgs e)
        {
            var page = Workspace.ActiveMonitor.ActivePage as IMappingPage;
            if (page != null)
            {
                // Drawing is only possible in Pin canvas mode; other modes make the filter
                // unusable.
                IsUsable = page.CanvasMode == Lantedor.Synergis.Common.Enumerations.CanvasMode.Pin;
            }
        }

        /// <summary>
        /// Called when Delete command is executed.
        /// </summary>
        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as RegionItem;
            if (item != null && m_mapEngine != null)
            {
                // Only asks the engine; the list and criteria change when the engine raises
                // RegionRemoved and OnMapEngineRegionRemoved removes the item.
                m_mapEngine.RemoveRegion(item.ID);
            }
        }

        /// <summary>
        /// Called when Find command is executed.
        /// </summary>
        private void OnCommandFindExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as RegionItem;
            if (item != null && item.Region != null && m_mapEngine != null)
            {
                var coordinates = new List<Coordinate>();
                // Each polygon point is cast to XmlCoordinate and collected as a Coordinate, so
                // the map can zoom to fit this single region.
                foreach (XmlCoordinate coordinate in item.Region)
                {
                    coordinates.Add(coordinate);
                }
                m_mapEngine.OptimizeMap(coordinates);
                SetRegionVisibility(true);
            }
        }

        /// <summary>
        /// Called when data context has changed.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Leaving a monitor context detaches the old engine before anything else, so after
            // this step m_mapEngine is null and any engine found below counts as new.
            if (e.OldValue is IMonitorContext)
            {
                m_mapEngine?.ClearSelectedRegions();
                UnsubscribeMapEngineEvents();
                m_mapEngine = null;
            }

            if (DataContext != null)
            {
                var monitorContext = DataContext as Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitorContext;
                if (monitorContext != null)
                {
                    // The highest-priority engine of the monitor, or null when it has none.
                    IMappingEngine mappingEngine = GetMappingEngine(monitorContext.Monitor);

                    // Subscriptions and state are only swapped when the engine really changes, so
                    // repeated context changes do not subscribe handlers twice.
                    if(mappingEngine != m_mapEngine)
                    {
                        UnsubscribeMapEngineEvents();
                        m_mapEngine = mappingEngine;
                        SubscribeMapEngineEvents();
                        // An engine that is not yet created is only subscribed; its MapLoaded
                        // event later runs Restore.
                        if(m_mapEngine != null && m_mapEngine.IsCreated)
                        {
                            IsMapLoaded = m_mapEngine.IsMapLoaded;
                            IsUsable = MapEngineComponent.IsInUse;
                            m_mapEngine.IsEditing = IsEditing;
                            SetRegionVisibility(true);
                        }

                        // Reloads the criteria from the filter value, which also rebuilds the list
                        // and re-adds regions to the new engine.
                        InitializeValue();
                    }

                    // With the map already loaded no MapLoaded event will come, so regions are
                    // restored right away.
                    if (mappingEngine != null && mappingEngine.IsMapLoaded)
                    {
                        mappingEngine.ClearSelectedRegions();
                        Restore();
                    }
                        
                }
                else
                {
                    // Any other non-null DataContext leaves the filter with no engine; a null one
                    // leaves the current engine attached.
                    UnsubscribeMapEngineEvents();
                    m_mapEngine = null;
                }
            }
        }

        /// <summary>
        /// Called when usability state has changed.
        /// </summary>
        private void OnIsUsableChanged()
        {
            
        }

        private void OnMapEngineIsInUseChanged(object sender, EventArgs e)
        {
            if (MapEngineComponent != null)
            {
                // Mirrors the engine component's in-use state into IsUsable.
                IsUsable = MapEngineComponent.IsInUse;
            }
        }

        /// <summary>
        /// Called when map has loaded in the mapping engine.
        /// </summary>
        private void OnMapEngineMapLoaded(object sender, EventArgs e)
        {
            // Regions can only be placed once the map exists, so the criteria are replayed here.
            IsMapLoaded = true;
            Restore();
        }

        /// <summary>
        /// Called when a region is added.
        /// </summary>
        private void OnMapEngineRegionAdded(object sender, RegionEventArgs e)
        {
            // Regions with no polygon or an empty ID are ignored, as are those drawn while this
            // filter's page is inactive.
            if (e.Region == null)
            {
                return;
            }

            if (e.Id == Guid.Empty)
            {
                return;
            }

            //if page is not active, the regions drawn on the map should not be added as they do not belong him
            if (!m_page.IsActive)
            {
                return;
            }

            // Known IDs are skipped; this covers regions the filter itself re-added to the engine.
            // The name comes from a localized format string filled with the polygon name.
            if (!m_regions.ContainsKey(e.Id))
            {
                var item = new RegionItem(e.Id, e.Region, string.Format(TLanguage.GetString(9667), e.Region.Name));
                // Adding to the list triggers OnRegions_CollectionChanged, which stores the
                // polygon and, outside initialization, adds it to the criteria and raises
                // OnValueChanged.
                Regions.Add(item);
                SetRegionVisibility(true);
            }
        }

        /// <summary>
        /// Called when a region has changed.
        /// </summary>
        private void OnMapEngineRegionModified(object sender, RegionEventArgs e)
        {
            // Wired to the engine's RegionSelected event; it carries the region's current polygon,
            // which replaces the stored one when the ID is known.
            IPolygon region = e.Region;
            if (region == null)
            {
                return;
            }

            if (e.Id == Guid.Empty)
            {
                return;
            }

            if (!m_page.IsActive)
            {
                return;
            }
            // When the ID is known, IsEditing goes true and then false. Each real change runs the
            // IsEditing callback, which pushes the flag to the engine and shows regions. An
            // unknown ID only sets it false.
            if (m_regions.ContainsKey(e.Id))
            {
                UpdateRegion(e.Id, region);
                IsEditing = true;
            }
            IsEditing = false;
        }

        /// <summary>
        /// Called when a region has been removed.
        /// </summary>
        private void OnMapEngineRegionRemoved(object sender, RegionEventArgs e)
        {
            //if page is not active, we should not manage those regions
            if (!m_page.IsActive)
            {
                return;
            }

            // Removal of an unknown ID, such as a shape the user was still drawing, just ends edit
            // mode.
            if (!m_regions.ContainsKey(e.Id))
            {
                IsEditing = false;
                return;
            }

            if (Regions != null && Regions.Count > 0)
            {
                // The ContainsKey check above means the list holds this ID; removing the item
                // clears it from m_regions and, outside initialization, from the criteria.
                RegionItem region = Regions.Single(item => item.ID == e.Id);
                if (region != null)
                {
                    Regions.Remove(region);
                }
            }
        }

        /// <summary>
        /// Called when a key has been pressed.
        /// </summary>
        private void OnRegionFilterKeyDown(object sender, KeyEventArgs e)
        {
            // Escape only cancels edit mode; marking it handled stops the key from routing
            // further.
            if (e.Key == Key.Escape && IsEditing)
            {
                IsEditing = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when selection has changed on the list.
        /// </summary>
        private void OnRegionListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With nothing selected, Guid.Empty is passed to the engine's SelectRegion.
            Guid selection = Guid.Empty;
            var item = regionListview.SelectedItem as RegionItem;
            if (item != null)
            {
                selection = item.ID;
            }
            m_mapEngine.SelectRegion(selection);
            SetRegionVisibility(true);
        }

        /// <summary>
        /// Called when there is a change to the regions collection.
        /// </summary>
        private void OnRegions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (m_criteria == null)
            {
                return;
            }

            // Only Add, Remove and Reset are handled; Replace and Move change neither the
            // dictionary nor the criteria.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (RegionItem item in e.NewItems)
                {
                    m_regions.Add(item.ID, item.Region);
                    if (!m_isInitializing)
                    {
                        // Criteria are only touched outside initialization, so rebuilding the list
                        // from the criteria does not add each polygon a second time.
                        m_criteria.Regions.Add(item.Region);
                        OnValueChanged();
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (RegionItem item in e.OldItems)
                {
                    m_regions.Remove(item.ID);
                    if (!m_isInitializing)
                    {
                        // Removal from the criteria goes through the polygon, so it relies on the
                        // same object (or an equal one) that was added.
                        m_criteria.Regions.Remove(item.Region);
                        OnValueChanged();
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Clear raises Reset without old items, so the whole dictionary is emptied rather
                // than item by item.
                m_regions.Clear();
                if (!m_isInitializing)
                {
                    m_criteria.Regions.Clear();
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// Called when the mode should be map to enable region drawing.
        /// </summary>
        private void OnSwitchToMapModeClick(object sender, RoutedEventArgs e)
        {
            SwitchToMapMode();
        }

        public override void Initialize(IWorkspace workspace)
        {
            // A null workspace leaves the filter unsubscribed and without a page, so the map event
            // handlers must not fire before a real Initialize.
            base.Initialize(workspace);

            if (workspace == null)
            {
                return;
            }

            DataContextChanged += OnDataContextChanged;
            // Monitor and page are captured once; the filter stays bound to this page even when
            // another one becomes active.
            m_monitor = Workspace.ActiveMonitor;
            m_page = Workspace.ActiveMonitor.ActivePage;
            Workspace.ActiveMonitor.ActivePageChanged += OnActivePageChanged;
            SubscribeToReportPage();
        }

        /// <summary>
        /// Resets the property value of the filter to its default value.
        /// </summary>
        public override void Reset()
        {
            // Outside initialization this empties the criteria too and raises OnValueChanged;
            // Restore wraps it in m_isInitializing to keep the criteria.
            Regions.Clear();
        }

        /// <summary>
        /// Sets the visibility state of the regions on the map.
        /// <param name="isVisible">True to show regions.</param>
        /// </summary>
        public void SetRegionVisibility(bool isVisible)
        {
            // The flag is stored before the null check so the choice survives until an engine is
            // attached.
            m_areRegionsVisible = isVisible;
            if (m_mapEngine == null)
            {
                return;
            }
            if (m_areRegionsVisible)
            {
                m_mapEngine.ShowRegions();
            }
            else
            {
                m_mapEngine.HideRegions();
            }
        }

        /// <summary>
        /// Sets/Switch the visibility state of the regions on the map.
        /// </summary>
        public void SwitchRegionVisibility()
        {
            // Unlike SetRegionVisibility, this calls the engine without a null check, so it needs
            // an attached engine.
            m_areRegionsVisible = !m_areRegionsVisible;
            if (m_areRegionsVisible)
            {
                m_mapEngine.ShowRegions();
            }
            else
            {
                m_mapEngine.HideRegions();
            }
        }

        protected override void InitializeValue()
        { 
           

            // Only a RegionCriteria value replaces m_criteria; any other value keeps the current
            // one, and the list is then only validated.
            if ((base.Value is RegionCriteria))
            {
                m_criteria = (RegionCriteria)base.Value;
                InternalInitialize();
            }
            ValidateState();

            // A mandatory ctl switches the page to Pin mode at once, so the user can draw straight
            // away.
            if (ctl.IsMandatory)
            {
                SwitchToMapMode();
            }
        }

        /// <summary>
        /// Called when the value must be refreshed.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();
            // Publishes the criteria as the filter value before the list is refreshed from it.
            base.Value = m_criteria;

            // When not applied, regions only leave the engine; the list is refreshed from the
            // engine's removal events while the criteria are kept for a later apply.
            if (IsApplied)
            {
                InternalInitialize();
            }
            else
            {
                InternalClearRegions();
            }
        }

        /// <summary>
        /// Updates the summary text describing the current state of the filter.
        /// </summary>
        protected override void UpdateSummary()
        {
            CriteriaSummary summary = m_criteria.GetSummary(Proxy);
            // With the filter not applied, or no summary available, the localized "any" text is
            // shown instead.
            Summary = IsApplied && summary != null ? summary.ToString() : TLanguage.GetString(TKeyForDataModel.Any);
        }

        /// <summary>
        /// Validates the state and sets IsStateValid accordingly.
        /// </summary>
        protected sealed override void ValidateState()
        {
            base.ValidateState();
            // The filter is valid only with at least one region; an empty list is invalid.
            IsStateValid = Regions.Count > 0;
        }

        /// <summary>
        /// Gets the mapping engine from the monitor.
        /// </summary>
        private static IMappingEngine GetMappingEngine(IMonitor monitor)
        {
            // Items that are not IMappingEngine become null entries after the cast below.
            var mappingEngineComponents = monitor.SharedComponents[Lantedor.Epsilon.Common.Interfaces.SharedComponents.SharedComponents.MappingEngine];
            var mappingEngines = new List<IMappingEngine>();

            foreach (ISharedComponent component in mappingEngineComponents)
            {
                mappingEngines.Add(component as IMappingEngine);
            }

            // Sorting ascends by Priority and the last item is returned, so the highest priority
            // wins: priorities 1, 5 and 3 sort to 1, 3, 5 and the engine with 5 is chosen. An
            // empty list gives null.
            mappingEngines.Sort((IMappingEngine first, IMappingEngine second) => { return first.Priority.CompareTo(second.Priority); });

            return mappingEngines.LastOrDefault();
        }

        /// <summary>
        /// Shows the regions of the criteria in the list and in the mapping engine.
        /// </summary>
        private void InternalInitialize()
        {
            // The criteria are the source here: the list is rebuilt from them with the guard set,
            // so they are not changed. Each polygon's UniqueId becomes the item ID.
            m_isInitializing = true;

            Regions.Clear();
            foreach (IPolygon region in m_criteria.Regions)
            {
                var item = new RegionItem(region.UniqueId, region);
                Regions.Add(item);
                // With no engine attached, only the list is rebuilt.
                m_mapEngine?.AddRegion(item.ID, item.Region);
            }

            m_isInitializing = false;
        }

        /// <summary>
        /// Clear all regions in the mapping engine.
        /// </summary>
        private void InternalClearRegions()
        {
            m_isInitializing = true;

            // Keys are copied first because each removal can raise RegionRemoved, whose handler
            // removes the item and thus changes m_regions during the loop.
            foreach (Guid regionGuid in m_regions.Keys.ToList())
            {
                m_mapEngine.RemoveRegion(regionGuid);
            }

            // Leaving edit mode here pushes IsEditing false to the engine when the value changes.
            IsEditing = false;
            m_isInitializing = false;
        }

        /// <summary>
        /// Changes related to <see cref="IsEditing"/>.
        /// </summary>
        private void IsEditingChanged()
        {
            if (m_mapEngine == null)
            {
                return;
            }
            m_mapEngine.IsEditing = IsEditing;
        }

        /// <summary>
        /// Restores the regions in the mapping engine.
        /// </summary>
        private void Restore()
        {
            // First every region is cleared from the engine and from the list, keeping the
            // criteria, then regions are only rebuilt when the page is active and the filter
            // applied.
            InternalClearRegions();
            m_isInitializing = true;
            Reset();
            m_isInitializing = false;
            if (!m_page.IsActive)
            {
                return;
            }
            if (!IsApplied)
            {
                return;
            }

            InternalInitialize();
            // Reapplies the last visibility choice rather than forcing regions visible.
            SetRegionVisibility(m_areRegionsVisible);
        }

        /// <summary>
        /// Subscribes to the Map engine events.
        /// </summary>
        private void SubscribeMapEngineEvents()
        {
            if(m_mapEngine != null)
            {
                m_mapEngine.MapLoaded += OnMapEngineMapLoaded;
                m_mapEngine.RegionAdded += OnMapEngineRegionAdded;
                // Modifications arrive through RegionSelected, which is why the modified handler
                // is hooked to it.
                m_mapEngine.RegionSelected += OnMapEngineRegionModified;
                m_mapEngine.RegionRemoved += OnMapEngineRegionRemoved;
            }
            if (MapEngineComponent != null)
            {
                MapEngineComponent.IsInUseChanged += OnMapEngineIsInUseChanged;
            }
        }

        private void SubscribeToReportPage()
        {
            // Only the page active at this call is hooked; UnsubscribeFromReportPage unhooks
            // through m_page, the page captured in Initialize.
            var mappingPage = Workspace.ActiveMonitor.ActivePage as IMappingPage;
            if (mappingPage != null)
            {
                mappingPage.CanvasModeChanged += OnCanvasModeChanged;
            }
        }

        /// <summary>
        /// Sets the mode to map.
        /// </summary>
        private void SwitchToMapMode()
        {
            var mappingPage = Workspace.ActiveMonitor.ActivePage as IMappingPage;
            if (mappingPage != null)
            {
                // Pin canvas mode enables drawing and, through OnCanvasModeChanged, makes the
                // filter usable.
                mappingPage.CanvasMode = Lantedor.Synergis.Common.Enumerations.CanvasMode.Pin;
            }
        }

        private void UnsubscribeFromReportPage()
        {
            var mappingPage = m_page as IMappingPage;
            if (mappingPage != null)
            {
                mappingPage.CanvasModeChanged -= OnCanvasModeChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from the Map engine events.
        /// </summary>
        private void UnsubscribeMapEngineEvents()
        {
            if(m_mapEngine != null)
            {
                m_mapEngine.MapLoaded -= OnMapEngineMapLoaded;
                m_mapEngine.RegionAdded -= OnMapEngineRegionAdded;
                m_mapEngine.RegionSelected -= OnMapEngineRegionModified;
                m_mapEngine.RegionRemoved -= OnMapEngineRegionRemoved;
            }
            // MapEngineComponent reads m_mapEngine, so this must run before the field is replaced
            // or cleared.
            if (MapEngineComponent != null)
            {
                MapEngineComponent.IsInUseChanged -= OnMapEngineIsInUseChanged;
            }
        }

        /// <summary>
        /// Updates modified region.
        /// </summary>
        /// <param name="regionGuid">Guid of the region</param>
        /// <param name="region">Region to update from</param>
        private void UpdateRegion(Guid regionGuid, IPolygon region)
        {
            IPolygon oldRegion = m_regions[regionGuid];
            // The criteria position is found before the dictionary entry changes, so order is
            // kept: criteria A, B, C with B modified becomes A, B', C. A polygon absent from the
            // criteria (index -1) is only updated in the dictionary and list.
            int index = m_criteria.Regions.IndexOf(oldRegion);

            m_regions[regionGuid] = region;

            if (index != -1)
            {
                m_criteria.Regions[index] = region;
            }

            // Setting the item's Region does not raise CollectionChanged, so no OnValueChanged is
            // raised by this update.
            Regions.Single(item => item.ID == regionGuid).Region = region;
        }
        #endregion
    }

    #region Helper Classes

    /// <summary>
    /// A DependencyObject so the list view can bind to Name and Region; the ID is fixed at
    /// construction and links the item to the engine and to m_regions.
    /// </summary>
    public class RegionItem : DependencyObject
    {
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string), typeof(RegionItem));
        public static readonly DependencyProperty RegionProperty = 
            DependencyProperty.Register(nameof(Region), typeof(IPolygon), typeof(RegionItem));

        public Guid ID { get; private set; }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public IPolygon Region
        {
            get { return (IPolygon)GetValue(RegionProperty); }
            set { SetValue(RegionProperty, value); }
        }

        /// <summary>
        /// Takes the display name from the polygon, so region must not be null.
        /// </summary>
        public RegionItem(Guid id, IPolygon region)
        {
            ID = id;
            Region = region;
            Name = region.Name;
        }

        /// <summary>
        /// Used when the caller supplies the display name, such as the localized label built for
        /// newly drawn regions.
        /// </summary>
        public RegionItem(Guid id, IPolygon region, string name)
        {
            ID = id;
            Region = region;
            Name = name;
        }
    }
    #endregion
}
