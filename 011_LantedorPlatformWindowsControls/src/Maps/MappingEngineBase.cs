/*
 * A WPF map component that binds its Layout to the data context's ActivePage and keeps the map
 * view and the page in step. It also turns the page's event rows into map objects. Create sets up
 * that binding and hooks region events on m_map. Each Layout change detaches from the old page,
 * rebuilds the map objects from the new page's events, restores the saved center and zoom, then
 * attaches to the new page's collections. m_items links each DataRow to the objects built from it,
 * so rows can be removed or framed later. Most members do nothing when m_map is null.
 */
namespace Lantedor.Platform.Windows.Controls.Maps
{
    public class MappingEngineBase : SharedComponent, Lantedor.Synergis.Common.Interfaces.MappingEngine.IMappingEngine, Lantedor.Epsilon.Common.Interfaces.SharedComponents.ISharedComponent, Lantedor.Workspace.SharedComponents.ISharedComponent, Lantedor.Workspace.IWorkspaceExtension, System.IDisposable
    {
        /// <summary>
        /// The hosted map control; most members check it for null first, and Dispose detaches the
        /// region handlers before disposing it.
        /// </summary>
        protected Lantedor.Platform.Windows.Controls.MapControl m_map;
        
        /// <summary>
        /// Set to true by OnMapLoaded; OnMapViewChanged ignores view changes until then.
        /// </summary>
        private bool m_isMapReady;
        
        /// <summary>
        /// True only inside RestoreLocation's try block, so map view changes caused by restoring
        /// are not copied back into Center and Zoom.
        /// </summary>
        private bool m_isRestoringLocation;
        
        private bool m_isMonitoring;
        
        /// <summary>
        /// Defaults to Coordinate.Empty; the change callback copies each new value to
        /// Layout.Center.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CenterProperty = System.Windows.DependencyProperty.Register("Center", typeof(Lantedor.Geometry.Coordinate), typeof(MappingEngineBase), new System.Windows.PropertyMetadata(Lantedor.Geometry.Coordinate.Empty, OnPropertyCenterChanged));
        
        /// <summary>
        /// Bound to ActivePage in Create; the change callback moves the collection subscriptions
        /// from the old page to the new one.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LayoutProperty = System.Windows.DependencyProperty.Register("Layout", typeof(Lantedor.Epsilon.Common.Interfaces.Pages.IMappingPage), typeof(MappingEngineBase), new System.Windows.PropertyMetadata(null, OnPropertyLayoutChanged));
        
        /// <summary>
        /// Defaults to 1; the change callback copies each new value to Layout.Zoom.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ZoomProperty = System.Windows.DependencyProperty.Register("Zoom", typeof(double), typeof(MappingEngineBase), new System.Windows.PropertyMetadata(1d, OnPropertyZoomChanged));
        
        public Lantedor.Geometry.Coordinate Center
        {
            get
            {
                return (Lantedor.Geometry.Coordinate)GetValue(CenterProperty);
            }
            set
            {
                SetValue(CenterProperty, value);
            }
        }
        
        public bool IsEditing
        {
            get
            {
                // Reports false when no map control exists; the setter is then silently ignored.
                bool isEditing = false;
                if (m_map != null)
                {
                    isEditing = m_map.IsInEditMode;
                }
                return isEditing;
            }
            set
            {
                if (m_map != null)
                {
                    m_map.IsInEditMode = value;
                }
            }
        }
        
        public bool IsMonitoring
        {
            get
            {
                return m_isMonitoring;
            }
            set
            {
                // The hook runs only on a real change, so setting the same value twice raises
                // IsMonitoringChanged once.
                if (value != m_isMonitoring)
                {
                    m_isMonitoring = value;
                    IsMonitoringChanged();
                }
            }
        }
        
        public bool IsMapLoaded
        {
            get
            {
                return m_isMapReady;
            }
        }
        
        public virtual Lantedor.Mapping.Interface.IMapEngine MapEngine
        {
            get
            {
                // Reads m_map with no null check, so a map control must exist before this is used.
                return m_map.MapEngine;
            }
        }
        
        public Lantedor.Epsilon.Common.Interfaces.Pages.IMappingPage Layout
        {
            get
            {
                return (Lantedor.Epsilon.Common.Interfaces.Pages.IMappingPage)GetValue(LayoutProperty);
            }
            set
            {
                SetValue(LayoutProperty, value);
            }
        }

        public sealed override System.Guid Type
        {
            get
            {
                // A fixed identifier for the mapping-engine kind of shared component; the override
                // is sealed, so subclasses cannot change it.
                return Lantedor.Epsilon.Common.Interfaces.SharedComponents.SharedComponents.MappingEngine;
            }
        }
        
        public double Zoom
        {
            get
            {
                return (double)GetValue(ZoomProperty);
            }
            set
            {
                SetValue(ZoomProperty, value);
            }
        }

        public virtual bool ClusteringEnabled
        {
            get;
            set;
        }
        
        public event System.EventHandler<System.EventArgs> MapLoaded;
        
        public event System.EventHandler<Lantedor.Synergis.Common.Interfaces.MappingEngine.RegionEventArgs> RegionAdded;
        
        public event System.EventHandler<Lantedor.Synergis.Common.Interfaces.MappingEngine.RegionEventArgs> RegionRemoved;
        
        public event System.EventHandler<Lantedor.Synergis.Common.Interfaces.MappingEngine.RegionEventArgs> RegionSelected;
        
        /// <summary>
        /// Keys are event rows from the page; each value lists every map object built from that
        /// row, so one row can map to several markers.
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<System.Data.DataRow, System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject>> m_items = new System.Collections.Generic.Dictionary<System.Data.DataRow, System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject>>();
        
        public MappingEngineBase(Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor monitor) : 
                base(monitor)
        {
        }
        
        protected override void Dispose(bool disposing)
        {
            // Region handlers are removed before the map is disposed, so a disposed map never
            // calls back into this engine.
            if (disposing && m_map != null)
            {
                UnsubscribeMapEvents();
                m_map.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private static void OnPropertyCenterChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The as-cast lets any other owner of the property pass through without effect.
            MappingEngineBase engine = d as MappingEngineBase;
            if (engine != null)
            {
                engine.OnCenterChanged();
            }
        }
        
        /// <summary>
        /// The callback runs after the new value is stored, so OnLayoutChanged already sees the new
        /// Layout.
        /// </summary>
        private static void OnPropertyLayoutChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            MappingEngineBase engine = d as MappingEngineBase;
            if (engine != null)
            {
                // Detaching first keeps collection events from the old page from reaching the
                // engine during the rebuild; pages that are not event pages cast to null, which
                // both helpers ignore.
                engine.UnsubscribeLayout(e.OldValue as Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage);
                engine.OnLayoutChanged();
                engine.SubscribeLayout(e.NewValue as Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage);
            }
        }
        
        private static void OnPropertyZoomChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            MappingEngineBase engine = d as MappingEngineBase;
            if (engine != null)
            {
                engine.OnZoomChanged();
            }
        }
        
        /// <summary>
        /// Clears the row bookkeeping, rebuilds items from the new page's events and reapplies the
        /// page's saved center and zoom, in that order.
        /// </summary>
        protected virtual void OnLayoutChanged()
        {
            ClearItems();
            RestoreEvents();
            RestoreLocation();
        }
        
        private void OnCenterChanged()
        {
            // Pushes the map center into the page so it can be restored when the page becomes the
            // Layout again.
            if (Layout != null)
            {
                Layout.Center = Center;
            }
        }
        
        /// <summary>
        /// Replaces any list already stored for the row; the earlier objects are only dropped from
        /// the dictionary here, not from the map.
        /// </summary>
        protected void MapItemsToRow(System.Data.DataRow row, System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> items)
        {
            if (!m_items.ContainsKey(row))
            {
                m_items.Add(row, items);
                return;
            }
            m_items[row] = items;
        }
        
        private void OnLayoutEventsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Report pages that declare they need no mapping engine are ignored entirely; all
            // other layouts go on to the action switch.
            Lantedor.Epsilon.Common.Interfaces.Pages.IReportPage reportPage = Layout as Lantedor.Epsilon.Common.Interfaces.Pages.IReportPage;
            if (reportPage != null && !reportPage.RequiresMappingEngine)
            {
                return;
            }
            // Add, Remove and Reset are handled; Move and Replace notifications fall through with
            // no effect.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Capacity is only a hint from the row count, since BuildItems may return
                    // several objects per row.
                    System.Collections.Generic.List<Lantedor.Platform.Interfaces.Maps.IMapObject> mapObjects = new System.Collections.Generic.List<Lantedor.Platform.Interfaces.Maps.IMapObject>(e.NewItems.Count);
                    foreach (System.Data.DataRow row in e.NewItems)
                    {
                        Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields = new Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection(row);
                        System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> items = BuildItems(fields);
                        // A null result from BuildItems leaves the row untracked; an empty list
                        // still records the row with nothing on the map.
                        if (items != null)
                        {
                            MapItemsToRow(row, items);
                            mapObjects.AddRange(items);
                        }
                    }
                    // All rows of one notification go to the map in a single batch.
                    AddItemsOnMap(mapObjects);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // OldItems is copied into a typed list so the row-based RemoveItemsFromMap
                    // overload can be used.
                    System.Collections.Generic.IList<System.Data.DataRow> rows = new System.Collections.Generic.List<System.Data.DataRow>();
                    foreach (System.Data.DataRow row in e.OldItems)
                    {
                        rows.Add(row);
                    }
                    RemoveItemsFromMap(rows);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // Reset removes only the objects whose IsEvent flag is true.
                    RemoveAllItems(true);
                    break;
            }
        }
        
        /// <summary>
        /// Marks the map ready and raises MapLoaded. It then frames the selected events: one
        /// coordinate centers on it, while several fit the view around them all. For example, three
        /// selected rows with two objects each give six coordinates and a call to OptimizeMapView.
        /// The resulting center and zoom are written to Layout before RestoreLocation reads them
        /// back, so the framing survives the restore.
        /// </summary>
        protected virtual void OnMapLoaded()
        {
            m_isMapReady = true;
            if (MapLoaded != null)
            {
                MapLoaded(this, System.EventArgs.Empty);
            }
            System.Collections.Generic.List<Lantedor.Geometry.Coordinate> coordinates = GetSelectedEventCoordinates();
            if (coordinates != null && m_map != null && coordinates.Count > 0)
            {
                if (coordinates.Count == 1)
                {
                    m_map.ForceCenter(coordinates[0]);
                }
                else
                {
                    m_map.OptimizeMapView(coordinates);
                }
                if (Layout != null)
                {
                    Layout.Center = m_map.MapEngine.GetCenter();
                    Layout.Zoom = m_map.MapEngine.GetZoomLevel();
                }
            }
            // Runs even when nothing was selected, so the page's saved view or the map's initial
            // view is applied.
            RestoreLocation();
            InvalidateVisual();
        }
        
        private void OnMapRegionAdded(object sender, Lantedor.Synergis.Common.Interfaces.MappingEngine.RegionEventArgs e)
        {
            // The virtual hook runs before outside subscribers see RegionAdded.
            OnMapRegionAdded(e);
            if (RegionAdded != null)
            {
                RegionAdded(this, e);
            }
        }
        
        protected virtual void OnMapRegionAdded(Lantedor.Synergis.Common.Interfaces.MappingEngine.RegionEventArgs sender)
        {
        }
        
        private void OnMapRegionModified(object sender, Lantedor.Synergis.Common.Interfaces.MappingEngine.RegionEventArgs e)
        {
            // A region modification on the map is surfaced to subscribers as RegionSelected.
            if (RegionSelected != null)
            {
                RegionSelected(this, e);
            }
        }
        
        private void OnMapRegionRemoved(object sender, Lantedor.Synergis.Common.Interfaces.MappingEngine.RegionEventArgs e)
        {
            if (RegionRemoved != null)
            {
                RegionRemoved(this, e);
            }
        }
        
        protected virtual void OnMapViewChanged()
        {
            // View changes before the map finishes loading are dropped, so they cannot overwrite
            // the page's saved location.
            if (!m_isMapReady)
            {
                return;
            }
            if (m_map != null && !m_isRestoringLocation)
            {
                Center = m_map.MapEngine.GetCenter();
                // The engine's zoom is cut to a whole number before storing, so 12.7 becomes 12.
                Zoom = (int)m_map.MapEngine.GetZoomLevel();
            }
        }
        
        protected virtual void OnSelectedEventsCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
        
        private void OnSelectedEventsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Forwards the collection change to the overridable hook, which does nothing in this
            // class.
            OnSelectedEventsCollectionChanged(e);
        }
        
        private void OnSelectedEventsModified(object sender, System.EventArgs e)
        {
            // Rows missing from m_items add no coordinates, so selecting an untracked event
            // changes nothing here.
            System.Collections.Generic.List<Lantedor.Geometry.Coordinate> coordinates = GetSelectedEventCoordinates();
            if (coordinates != null)
            {
                // One coordinate recenters the map without zooming; any other count, zero
                // included, goes to OptimizeMap with the list.
                if (coordinates.Count == 1)
                {
                    SetCenter(coordinates[0]);
                    return;
                }
                OptimizeMap(coordinates);
            }
        }
        
        private void OnZoomChanged()
        {
            if (Layout != null)
            {
                Layout.Zoom = Zoom;
            }
        }
        
        public override void Disconnect()
        {
            // Monitoring is switched off first, so the IsMonitoringChanged hook runs before
            // base.Disconnect.
            IsMonitoring = false;
            base.Disconnect();
        }
        
        public virtual void AddLayer(Lantedor.Mapping.Interface.Layers.IMapLayer layer)
        {
            // LayersManager is cast to the concrete LayerManager; any other implementation throws
            // InvalidCastException.
            if (m_map != null)
            {
                ((Lantedor.Mapping.Layers.LayerManager)m_map.LayersManager).AddLayer(layer, layer.Id, layer.DisplayName);
            }
        }
        
        public virtual void RemoveLayer(Lantedor.Mapping.Interface.Layers.IMapLayer layer)
        {
            // Layers are removed by Id, so the instance passed only needs a matching Id.
            if (m_map != null)
            {
                ((Lantedor.Mapping.Layers.LayerManager)m_map.LayersManager).RemoveLayer(layer.Id);
            }
        }
        
        public void AddRegion(System.Guid regionGuid, Lantedor.Platform.Interfaces.LicensePlateManagement.IPolygon polygon)
        {
            if (m_map != null)
            {
                m_map.AddRegion(regionGuid, polygon);
            }
        }
        
        public void ClearSelectedRegions()
        {
            if (m_map != null)
            {
                m_map.ClearSelectedRegions();
            }
        }
        
        public void HideRegions()
        {
            if (m_map != null)
            {
                m_map.HideRegions();
            }
        }
        
        public void HideLegend()
        {
            if (m_map != null)
            {
                m_map.HideLegend();
            }
        }
        
        public void ShowLegend()
        {
            if (m_map != null)
            {
                m_map.ShowLegend();
            }
        }
        
        public void OptimizeMap()
        {
            if (m_map != null)
            {
                m_map.OptimizeMap();
            }
        }
        
        public void OptimizeMap(System.Collections.Generic.List<Lantedor.Geometry.Coordinate> coordinates)
        {
            if (m_map != null)
            {
                m_map.OptimizeMap(coordinates);
            }
        }
        
        /// <summary>
        /// Keys are copied to an array first because entries are removed from m_items inside the
        /// loop. Only objects that implement the Synergis IMapObject and whose IsEvent equals
        /// isEvent are taken off the map. A row leaves m_items once at least one of its objects
        /// matched. For example, a row with one event object and one non-event object, passed true,
        /// loses its entry while the non-event object stays on the map.
        /// </summary>
        public virtual void RemoveAllItems(bool isEvent)
        {
            System.Data.DataRow[] rows = new System.Data.DataRow[m_items.Count];
            m_items.Keys.CopyTo(rows, 0);
            foreach (System.Data.DataRow row in rows)
            {
                System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> items;
                if (m_items.TryGetValue(row, out items))
                {
                    bool removed = false;
                    // Without a map control nothing is marked removed, so every row stays tracked.
                    if (m_map != null)
                    {
                        foreach (Lantedor.Platform.Interfaces.Maps.IMapObject item in items)
                        {
                            Lantedor.Synergis.Common.Interfaces.Mapping.IMapObject mapObject = item as Lantedor.Synergis.Common.Interfaces.Mapping.IMapObject;
                            if (mapObject != null && ((Lantedor.Mapping.Interface.IMapObjectView)mapObject).IsEvent == isEvent)
                            {
                                removed = true;
                                m_map.Remove((Lantedor.Mapping.Interface.IMapObjectView)mapObject);
                            }
                        }
                    }
                    if (removed)
                    {
                        m_items.Remove(row);
                    }
                }
            }
        }
        
        /// <summary>
        /// Rows not present in m_items are skipped. Each tracked row's entry is removed before its
        /// objects go to the overridable object-list overload.
        /// </summary>
        public void RemoveItemsFromMap(System.Collections.Generic.IList<System.Data.DataRow> list)
        {
            foreach (System.Data.DataRow row in list)
            {
                System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> items;
                if (m_items.TryGetValue(row, out items))
                {
                    m_items.Remove(row);
                    RemoveItemsFromMap(items);
                }
            }
        }
        
        public void RemoveRegion(System.Guid regionGuid)
        {
            if (m_map != null)
            {
                m_map.RemoveRegion(regionGuid);
            }
        }
        
        public void SelectRegion(System.Guid regionGuid)
        {
            if (m_map != null)
            {
                m_map.SelectRegion(regionGuid);
            }
        }
        
        /// <summary>
        /// Empty coordinates are ignored, so a selection with no location does not move the map.
        /// </summary>
        public void SetCenter(Lantedor.Geometry.Coordinate coordinate)
        {
            if (m_map != null && !coordinate.IsEmpty)
            {
                m_map.SetCenter(coordinate);
            }
        }
        
        public virtual void SetMapEngine(Lantedor.Mapping.Interface.MappingType mapType)
        {
            // Always throws unless a subclass overrides it.
            throw new System.NotSupportedException();
        }
        
        public void ShowRegions()
        {
            if (m_map != null)
            {
                m_map.ShowRegions();
            }
        }
        
        /// <summary>
        /// Keeps only objects that implement IMapObjectView, in their original order; any others
        /// are dropped silently.
        /// </summary>
        protected virtual System.Collections.Generic.IList<Lantedor.Mapping.Interface.IMapObjectView> BuildViews(System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> mapObjects)
        {
            System.Collections.Generic.List<Lantedor.Mapping.Interface.IMapObjectView> views = new System.Collections.Generic.List<Lantedor.Mapping.Interface.IMapObjectView>(mapObjects.Count);
            foreach (Lantedor.Platform.Interfaces.Maps.IMapObject mapObject in mapObjects)
            {
                Lantedor.Mapping.Interface.IMapObjectView view = mapObject as Lantedor.Mapping.Interface.IMapObjectView;
                if (view != null)
                {
                    views.Add(view);
                }
            }
            return views;
        }
        
        protected virtual void ClearItems()
        {
            // Only forgets the row-to-object links; it removes nothing from the map itself.
            m_items.Clear();
        }
        
        protected override void Create()
        {
            // A binding with only a path resolves against the DataContext, so Layout follows
            // whichever page is active there.
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
            binding.Path = new System.Windows.PropertyPath("ActivePage");
            SetBinding(LayoutProperty, binding);
            // Subscribes only if m_map is already set at this point; otherwise no region events
            // are received.
            SubscribeMapEvents();
        }
        
        /// <summary>
        /// Objects that are not IMapObjectView are skipped, since the map removes only views.
        /// </summary>
        protected virtual void RemoveItemsFromMap(System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> items)
        {
            if (m_map != null)
            {
                foreach (Lantedor.Platform.Interfaces.Maps.IMapObject item in items)
                {
                    Lantedor.Mapping.Interface.IMapObjectView view = item as Lantedor.Mapping.Interface.IMapObjectView;
                    if (view != null)
                    {
                        m_map.Remove(view);
                    }
                }
            }
        }
        
        protected virtual System.Threading.Tasks.Task AddItemsOnMap(System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> mapObjects)
        {
            // An empty batch or a missing map skips the call entirely; OfType drops objects that
            // are not views.
            if (mapObjects.Count > 0 && m_map != null)
            {
                System.Collections.Generic.List<Lantedor.Mapping.Interface.IMapObjectView> views = new System.Collections.Generic.List<Lantedor.Mapping.Interface.IMapObjectView>(mapObjects.Count);
                views.AddRange(System.Linq.Enumerable.OfType<Lantedor.Mapping.Interface.IMapObjectView>(mapObjects));
                m_map.Add((System.Collections.Generic.IList<Lantedor.Mapping.Interface.IMapObjectView>)views);
            }
            // The work is synchronous, so the returned task is always already completed.
            return Lantedor.Threading.Tasks.TaskEx.CompletedTask;
        }
        
        public virtual System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> BuildItems(Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields)
        {
            // The base version returns an empty list, so rows are tracked but nothing appears on
            // the map until a subclass overrides this.
            return new System.Collections.Generic.List<Lantedor.Platform.Interfaces.Maps.IMapObject>();
        }
        
        /// <summary>
        /// Returns null when Layout is not an event page and an empty list when no tracked rows are
        /// selected. Otherwise it gives one coordinate, built from latitude and longitude, per map
        /// object of each selected row. Every such object must implement the datastore IMapObject,
        /// or the cast throws.
        /// </summary>
        private System.Collections.Generic.List<Lantedor.Geometry.Coordinate> GetSelectedEventCoordinates()
        {
            Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage page = Layout as Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage;
            if (page != null)
            {
                System.Collections.Generic.List<Lantedor.Geometry.Coordinate> coordinates = new System.Collections.Generic.List<Lantedor.Geometry.Coordinate>();
                foreach (System.Data.DataRow row in page.SelectedEvents)
                {
                    System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> items;
                    if (m_items.TryGetValue(row, out items))
                    {
                        foreach (Lantedor.Platform.Interfaces.Maps.IMapObject item in items)
                        {
                            Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject entity = (Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject)item;
                            coordinates.Add(new Lantedor.Geometry.Coordinate(entity.Latitude, entity.Longitude));
                        }
                    }
                }
                return coordinates;
            }
            return null;
        }
        
        protected virtual void IsMonitoringChanged()
        {
        }
        
        protected void RestoreEvents()
        {
            Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage page = Layout as Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage;
            // Only an active event page is rebuilt; inactive pages keep whatever the map currently
            // shows.
            if (page != null && ((Lantedor.Workspace.Pages.IPage)page).IsActive)
            {
                // Clears non-event objects, the opposite flag from the Reset case.
                RemoveAllItems(false);
                System.Collections.Generic.List<Lantedor.Platform.Interfaces.Maps.IMapObject> mapObjects = new System.Collections.Generic.List<Lantedor.Platform.Interfaces.Maps.IMapObject>(page.Events.Count);
                foreach (System.Data.DataRow row in page.Events)
                {
                    System.Data.DataRowState state = row.RowState;
                    // Deleted and Detached rows are skipped, since the values of a deleted row
                    // cannot be read in their current version.
                    if (state != System.Data.DataRowState.Deleted && state != System.Data.DataRowState.Detached)
                    {
                        Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields = new Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection(row);
                        System.Collections.Generic.IList<Lantedor.Platform.Interfaces.Maps.IMapObject> items = BuildItems(fields);
                        if (items != null)
                        {
                            MapItemsToRow(row, items);
                            mapObjects.AddRange(items);
                        }
                    }
                }
                AddItemsOnMap(mapObjects);
            }
        }
        
        /// <summary>
        /// Copies the page's saved center and zoom into the engine, then applies them to the map.
        /// When the page has no center, the map's initial view supplies one, and that view is
        /// written back to the page through the property callbacks. The finally block clears the
        /// restoring flag even if the map throws, so later view changes are not suppressed for
        /// good.
        /// </summary>
        protected virtual void RestoreLocation()
        {
            if (Layout != null)
            {
                try
                {
                    m_isRestoringLocation = true;
                    Center = Layout.Center;
                    Zoom = Layout.Zoom;
                    if (m_map != null)
                    {
                        if (Center == null)
                        {
                            Lantedor.Mapping.MapElevation elevation = m_map.InitializeView();
                            Center = elevation.Center;
                            Zoom = elevation.ZoomLevel;
                        }
                        if (m_map.MapEngine != null && Center != null)
                        {
                            m_map.MapEngine.SetCenter(Center);
                            m_map.MapEngine.SetZoomLevel(Zoom);
                        }
                    }
                }
                finally
                {
                    m_isRestoringLocation = false;
                }
            }
        }
        
        protected virtual void SubscribeLayout(Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage page)
        {
            // Pages that are not event pages arrive as null and are not subscribed.
            if (page != null)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)page.Events).CollectionChanged += OnLayoutEventsCollectionChanged;
                ((System.Collections.Specialized.INotifyCollectionChanged)page.SelectedEvents).CollectionChanged += OnSelectedEventsCollectionChanged;
                // Three handlers are attached here; UnsubscribeLayout removes the same three.
                page.SelectedEvents.Modified += OnSelectedEventsModified;
            }
        }
        
        protected void SubscribeMapEvents()
        {
            // Has no effect until m_map is assigned, so it must run after the map control exists.
            if (m_map != null)
            {
                m_map.RegionAdded += OnMapRegionAdded;
                m_map.RegionModified += OnMapRegionModified;
                m_map.RegionRemoved += OnMapRegionRemoved;
            }
        }
        
        protected virtual void UnsubscribeLayout(Lantedor.Epsilon.Common.Interfaces.Pages.IEventPage page)
        {
            // A disposed page is left alone and its handlers are not detached.
            if (page != null && !((Lantedor.Workspace.Pages.IPage)page).IsDisposed)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)page.Events).CollectionChanged -= OnLayoutEventsCollectionChanged;
                ((System.Collections.Specialized.INotifyCollectionChanged)page.SelectedEvents).CollectionChanged -= OnSelectedEventsCollectionChanged;
                page.SelectedEvents.Modified -= OnSelectedEventsModified;
            }
        }
        
        protected void UnsubscribeMapEvents()
        {
            // Mirrors SubscribeMapEvents so that Dispose leaves no region handlers on the map.
            if (m_map != null)
            {
                m_map.RegionAdded -= OnMapRegionAdded;
                m_map.RegionModified -= OnMapRegionModified;
                m_map.RegionRemoved -= OnMapRegionRemoved;
            }
        }
    }
}
