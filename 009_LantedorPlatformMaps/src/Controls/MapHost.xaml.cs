/*
 * Hosts a geographic map canvas and keeps its map object views, layers, selection and tile states
 * in step with the datastore proxy and the map engine. Proxy events are handled by collecting the
 * affected views, then posting the real work to the Dispatcher: updating views, reopening the
 * current map, or refreshing fields of view and bubbles. Static dependency property callbacks
 * forward each change to an instance method, such as OnMapIdChanged or OnViewAreaChanged. Mouse
 * handling records click counts, positions and the original source; the single-click and
 * right-click handlers use them to show layer details or build a context menu. Dispose
 * unsubscribes from everything before releasing and dropping each collaborator.
 */
using GMap.NET;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Directory.Proxy;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Interop.PInvoke;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Maps;
using Lantedor.Platform.Maps.ContextualActions;
using Lantedor.Platform.Maps.Editor;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Logic.Cluster;
using Lantedor.Platform.Monitoring;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
using Lantedor.Mapping.Layers;
using IMapLayer = Lantedor.Mapping.Interface.Layers.IMapLayer;
using MapControl = Lantedor.Mapping.Interface.MapControl;
using Lantedor.Platform.Interfaces.ContextualActions;
using Polygon = System.Windows.Shapes.Polygon;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// The map control based in GMAP.Net + vector overlay
    /// </summary>
    public partial class MapHost : UserControl, IMapHost, IMapInstance, Lantedor.Workspace.IWorkspaceExtension, IDisposable, IEventLauncherSynchronize
    {
        #region Constants

        private readonly TimeSpan m_invalidateDelay = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// Fifteen seconds by default; DelayClusteringOnAdd switches this between 15 seconds and
        /// zero, so the delay is only ever one of those two values unless it is assigned elsewhere.
        /// </summary>
        private TimeSpan m_invalidateClusteredItemsDelay = TimeSpan.FromSeconds(15);

        #endregion

        #region Private collections

        readonly Stopwatch m_calculateItemTime = new Stopwatch();

        readonly Dictionary<Guid, ITileState> m_currentlyMonitoring = new Dictionary<Guid, ITileState>();
        readonly Dictionary<Guid, IList<IMapLayer>> m_layers = new Dictionary<Guid, IList<IMapLayer>>();
        /// <summary>
        /// Views keyed by Guid; this same dictionary instance is passed to the display optimizer in
        /// the constructor, together with m_staticMapObjects.
        /// </summary>
        readonly Dictionary<Guid, IMapObjectView> m_views = new Dictionary<Guid, IMapObjectView>();
        /// <summary>
        /// Read by HandleSingleRightClick, which turns each selected view's map object link into a
        /// selection id for the contextual actions.
        /// </summary>
        readonly List<IMapObjectView> m_currentlySelected = new List<IMapObjectView>();
        readonly List<IMapObjectView> m_hiddenEventsItems = new List<IMapObjectView>();
        readonly List<IMapObject> m_staticMapObjects = new List<IMapObject>();
        readonly Dictionary<Guid, IMapObject> m_mapObjects = new Dictionary<Guid, IMapObject>();
        private readonly List<IMapObjectView> m_currentlyDisplayingNameNotifications = new List<IMapObjectView>();
        /// <summary>
        /// Holds at most the two most recent updates, newest first, and also serves as the lock
        /// object in OnProxyEntityInvalidated.
        /// </summary>
        private List<EventUpdateData> m_lastUpdates = new List<EventUpdateData>();

        #endregion

        #region Fields

        ILogger m_logger;
        private bool m_disposed;
        private DateTime m_lastDrag = DateTime.MinValue;
        private IWorkspace m_workspace;
        private IDatastoreProxy m_proxy;
        private BubbleManager m_bubbleManager;
        public bool IsMapEngineReady = false;
        private int m_milliseconds;
        private IMapEngine m_mapEngine;
        /// <summary>
        /// Starts at -1 and is replaced in the constructor only when a UI application configuration
        /// is available.
        /// </summary>
        private readonly int m_maxEntitiesForEventMonitoringUnderClusters = -1;
        private DispatcherTimer m_timer;
        /// <summary>
        /// Defaults to 0.2; the constructor keeps 0.2 whenever the configured ratio is zero or
        /// negative.
        /// </summary>
        private readonly double m_viewAreaZoomRatio = 0.2;
        private int m_rightClickCount = 0;
        /// <summary>
        /// Incremented only for left-button presses in OnMouseDown.
        /// </summary>
        private int m_clickCount = 0;
        /// <summary>
        /// Screen point of the right-button press; HandleSingleRightClick converts it to a map
        /// coordinate for the menu context.
        /// </summary>
        private Point m_mouseDownRightClickPosition = new Point();
        private Point m_mouseDownLeftClickPosition = new Point();
        /// <summary>
        /// Element under the left-button press; HandleSingleClick uses its type to decide whether
        /// the click landed on bare map.
        /// </summary>
        private object m_mouseDownLeftClickOriginalSource = null;
        private MouseButton m_mouseDownLeftClickChangedButton = new MouseButton();
        private Guid m_mapId = Guid.Empty;
        private LatLngRectangle m_viewArea;
        private double m_zoomLevel;
        private double m_maxZoomLevel;
        private bool m_isReady;
        private IMapMonitoring m_mapMonitoring;
        private IMapService m_mapService;
        private IMapObjectBuilderService m_mapObjectBuilderService;
        private MapItemsDisplayOptimizer m_mapItemsDisplayOptimizer;
        private bool m_ignoreEvents;
        private int m_lastInvalidateTick;
        private DispatcherTimer m_invalidateTimer;
        private bool m_applyPreviousViewOnLoaded;
        private MapViewXml m_previousView;
        private Guid m_previousMapId;
        private LatLngRectangle? m_pendingViewArea;
        private bool m_lassoMode;
        private Point m_lassoInitialPosition;
        private bool m_isApplyingSelection;
        private bool m_isStandardLicense;
        private bool m_isMapEngineLoaded;
        private DispatcherTimer m_layerIsDislayedChangedTimer;
        private bool m_refreshCurrentMap;

        #region FoV Cache

        bool RequestMonitoringUpdate { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Allow layers modification
        /// </summary>
        public bool AllowLayersModification
        {
            // Combined with the MapEditLayers privilege to decide whether the right-click menu
            // offers layer selection.
            get { return (bool) GetValue(AllowLayersModificationProperty); }
            set { SetValue(AllowLayersModificationProperty, value); }
        }

        /// <summary>
        /// Center of the map
        /// </summary>
        public Lantedor.Geometry.Coordinate Center
        {
            // Reads and writes the canvas center directly, with no dependency property, so no
            // change callback runs here.
            get { return m_geographicMapCanvas.CenterPoint; }
            set { m_geographicMapCanvas.CenterPoint = value; }
        }

        /// <summary>
        /// SmartClickToggleEnabled activates or disactivates smart click functionality on the MapHost control
        /// </summary>
        public bool SmartClickToggleEnabled
        {
            // While true, HandleSingleClick shows no additional layer information; changes are
            // routed through OnPropertySmartClickEnabledChanged.
            get { return (bool) GetValue(SmartClickToggleEnabledProperty); }
            set { SetValue(SmartClickToggleEnabledProperty, value); }
        }

        /// <summary>
        /// A flag that indicates whether in the smart click mode.
        /// </summary>
        public bool IsInSmartClickMode
        {
            // No separate flag exists: the mode is derived from the cursor being Cross under a
            // standard license, so any other code that sets Cursor also changes this value.
            get { return (Cursor == Cursors.Cross) && m_isStandardLicense; }
            // On a non-standard license the setter returns at once, so the getter stays false
            // whatever is assigned.
            set
            {
                // IsHitTest and Cursor settings apply only if in standard licensed mode
                if (!m_isStandardLicense) return;

                // check whether nothing to change
                if (IsInSmartClickMode == value) return;

                // bubbles are not hit testable in smart click mode
                foreach (var item in m_bubbleManager.TileBubbles) item.Value.TileBox.IsHitTestVisible = !value;

                // update the cursor
                Cursor = value ? Cursors.Cross : null;

                // when leaving smart click mode, collapse the cross and the lasso
                if (!value) {
                    Cross.Visibility = Visibility.Collapsed;
                    LassoRectangle.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// SmartClickAvailable enables the smart click available flag on the MapHost control
        /// </summary>
        public bool SmartClickAvailable
        {
            get { return (bool) GetValue(SmartClickAvailableProperty); }
            set { SetValue(SmartClickAvailableProperty, value); }
        }

        /// <summary>
        /// Displayed tile state dependency property
        /// </summary>
        public ITileState DisplayedTileState
        {
            // Read-only dependency property set through its key, so only this class can set it;
            // changes reach OnDisplayedTileStateChanged.
            get { return (ITileState) GetValue(DisplayedTileStatePropertyKey.DependencyProperty); }
            private set { SetValue(DisplayedTileStatePropertyKey, value); }
        }

        /// <summary>
        /// Get or sets whether we can enable clustering or not.
        /// </summary>
        public bool EnableClustering { get; set; }

        /// <summary>
        /// Information about current requested entity from a routable
        /// </summary>
        public KeyValuePair<Guid, FieldsCollection> RequestedEntity { get; set; }

        /// <summary>
        /// Information about current requested center from a routable
        /// </summary>
        public Coordinate RequestedMapCenter { get; set; }

        /// <summary>
        /// Information to know if navigation from a mapitem is requested
        /// </summary>
        public bool RequestedNavigationFromMapItem { get; set; }

        /// <summary>
        /// Determines whether or not the hostmap is in locate me mode
        /// </summary>
        public bool IsLocateMeMode { get; set; }

        /// <summary>
        /// IsCalculatingItems dependency property
        /// </summary>
        public bool IsCalculatingItems
        {
            get { return (bool) GetValue(IsCalculatingItemsProperty); }
            private set { SetValue(IsCalculatingItemsProperty, value); }
        }

        /// <summary>
        /// IsLoading dependency property
        /// </summary>
        public bool IsLoading
        {
            get { return (bool) GetValue(IsLoadingPropertyKey.DependencyProperty); }
            private set { SetValue(IsLoadingPropertyKey, value); }
        }

        /// <summary>
        /// IsMonitoring dependency property
        /// </summary>
        public bool IsMonitoring
        {
            get { return (bool) GetValue(IsMonitoringProperty); }
            set { SetValue(IsMonitoringProperty, value); }
        }

        /// <summary>
        /// Can the user change the view of the map host
        /// </summary>
        public bool IsNavigationEnabled { get; set; }

        /// <summary>
        /// double.Epsilon is the smallest positive double, so this is in effect an exact match:
        /// 19.0 against 19.0 is true, while 18.9999 against 19.0 is false.
        /// </summary>
        bool IsAtMaxZoomLevel => Math.Abs(m_zoomLevel - m_maxZoomLevel) < double.Epsilon;


        /// <summary>
        /// Gets the layer manager of the geographic map canvas
        /// </summary>
        public Lantedor.Mapping.Layers.LayerManager LayerManager
        {
            get
            {
                // Returns null once the canvas is gone, for example after Dispose has set
                // m_geographicMapCanvas to null.
                var local_LayerManager = default(Lantedor.Mapping.Layers.LayerManager);
                if (m_geographicMapCanvas != null)
                {
                    local_LayerManager = m_geographicMapCanvas.LayersManager;
                }
                return local_LayerManager;
            }
        }

        /// <summary>
        /// Getter for the MapControl property
        /// </summary>
        public MapControl MapControl { get; private set; }

        /// <summary>
        /// Gets or sets the control context
        /// </summary>
        public IMapControlContext MapControlContext { get; set; }

        /// <summary>
        /// Gets or sets the id for the current map
        /// </summary>
        public Guid MapId
        {
            // SetCurrentValue keeps any binding on MapIdProperty in place; the value first passes
            // through OnMapIdCoerceValue, so it may end up unchanged.
            get { return (Guid) GetValue(MapIdProperty); }
            set { SetCurrentValue(MapIdProperty, value); }
        }

        /// <summary>
        /// Gets the monitoring of the map
        /// </summary>
        public IMapMonitoring Monitoring => m_mapMonitoring;

        /// <summary>
        /// Gets the map engine of the map
        /// </summary>
        public IMapEngine MapEngine
        {
            get { return m_mapEngine; }
            private set
            {
                // Handlers are detached from the old engine before the field changes and attached
                // to the new one afterwards, so a single engine carries the subscriptions at any
                // time.
                UnsubscribeMapEngine();

                m_mapEngine = value;

                SubscribeMapEngine();
            }
        }

        /// <summary>
        /// Gets or sets the maximum zoom level allowed for this map
        /// </summary>
        public double MaxZoomFactor
        {
            get { return (double) GetValue(MaxZoomFactorProperty); }
            set { SetValue(MaxZoomFactorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum zoom level allowed for this map
        /// </summary>
        public double MinZoomFactor
        {
            get { return (double) GetValue(MinZoomFactorProperty); }
            set { SetValue(MinZoomFactorProperty, value); }
        }

        public bool DelayClusteringOnAdd
        {
            // True whenever the clustering delay is positive; setting false makes the delay zero.
            get { return m_invalidateClusteredItemsDelay > TimeSpan.Zero; }
            set { m_invalidateClusteredItemsDelay = value ? TimeSpan.FromSeconds(15) : TimeSpan.Zero; }
        }

        public double ScaleFactor
        {
            get
            {
                // Recomputed on every read from the current center latitude, so the result follows
                // the latitude of the view.
                return this.GetScaleFactor(this.Center.Latitude);
            }
        }

        /// <summary>
        /// Getter for the SelectedItems property
        /// </summary>
        public List<Guid> SelectedItems
        {
            get { return (List<Guid>) GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public bool Synchronize { get; }

        /// <summary>
        /// ViewAreaProperty Dependency Property
        /// </summary>
        public LatLngRectangle ViewArea
        {
            get { return (LatLngRectangle) GetValue(ViewAreaProperty); }
            // Uses SetCurrentValue so bindings remain; the change callback forwards to
            // OnViewAreaChanged.
            set { SetCurrentValue(ViewAreaProperty, value); }
        }

        /// <summary>
        /// ZoomProperty Dependency Property
        /// </summary>
        public double Zoom => m_zoomLevel;

        /// <summary>
        /// Gets or sets a value to enable Platform incidents options in MapHost.
        /// </summary>
        public static bool IsPlatformIncidentsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the specific providers for the tiles.
        /// </summary>
        public List<Guid> SpecificProviders { get; set; }

        /// <summary>
        /// Getter for the LayerSelection property
        /// </summary>
        public Interfaces.ILayerSelection LayerSelection => m_geographicMapCanvas;

        #region Events

        /// <summary>
        /// Invoked when the user try to drag the map
        /// </summary>
        public event CancelEventHandler BeginDrag;

        /// <summary>
        /// Invoked when a map drag sequence has ended
        /// </summary>
        public event EventHandler EndDrag;

        /// <summary>
        /// Raised when the displayed tile state has changed
        /// </summary>
        public event EventHandler DisplayedTileStateChanged;

        /// <summary>
        /// Raised when the map is changed
        /// </summary>
        public event EventHandler<bool> MapChanged;

        /// <summary>
        /// Raised when the map engine initialization is completed
        /// </summary>
        public event EventHandler MapEngineReady;

        /// <summary>
        /// Raised when we need to refresh the entity filter
        /// </summary>
        public event EventHandler RefreshEntityFilter;

        /// <summary>
        /// Raised when the selection of entities changed
        /// </summary>
        public event EventHandler<GuidsEventArgs> SelectionChanged;

        /// <summary>
        /// Raised when then view of the map changed
        /// </summary>
        public event EventHandler ViewChanged;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MapHost()
        {
            // Must run first, because m_geographicMapCanvas is created by the markup and the
            // display optimizer below needs it.
            InitializeComponent();

            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            EnableClustering = true;
            SpecificProviders = new List<Guid>();
            RequestedEntity = default(KeyValuePair<Guid, FieldsCollection>);
            RequestedMapCenter = Lantedor.Geometry.Coordinate.Empty;
            IsNavigationEnabled = true;

            // Registered with the memory profiler here; the finalizer removes the instance again.
            MemoryProfiler.AddInstance(this);

            // set-up map object optimizer with various elements of interest
            m_mapItemsDisplayOptimizer = new MapItemsDisplayOptimizer(m_geographicMapCanvas, m_views, m_staticMapObjects);

            //m_maxEntitiesForEventMonitoringUnderClusters and m_viewAreaZoomRatio
            var uiConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            // When no UI configuration is available, or it is of another type, the readonly
            // defaults of -1 and 0.2 stay.
            if (uiConfig != null)
            {
                m_maxEntitiesForEventMonitoringUnderClusters = uiConfig.Maps.MaxEntitiesForEventMonitoringUnderClusters;
                // For example, a configured ratio of 0 or -1 gives 0.2, while 0.35 is kept as
                // 0.35.
                m_viewAreaZoomRatio = (uiConfig.Maps.ViewAreaZoomRatio <= 0) ? 0.2 : uiConfig.Maps.ViewAreaZoomRatio;
            }
        }

        /// <summary>
        /// Acts only when called with disposing true and only the first time; m_disposed is set
        /// before any teardown, so a repeated call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!m_disposed)
                {
                    m_disposed = true;

                    // Engine and proxy subscriptions are removed before the current map is closed,
                    // so their events cannot reach the control while it is being torn down.
                    UnsubscribeMapEngine();
                    UnsubscribeProxy();

                    CloseCurrentMap();

                    if (m_invalidateTimer != null)
                    {
                        // The tick handler is detached before the reference is dropped; the same
                        // pattern repeats for the other two timers.
                        m_invalidateTimer.Tick -= OnTimerInvalidateTick;
                        m_invalidateTimer = null;
                    }

                    if (m_layerIsDislayedChangedTimer != null)
                    {
                        m_layerIsDislayedChangedTimer.Tick -= OnLayerIsDisplayedChangedTimerTick;
                        m_layerIsDislayedChangedTimer = null;
                    }

                    if (m_timer != null)
                    {
                        m_timer.Tick -= OnTimerTick;
                        m_timer = null;
                    }

                    if (m_bubbleManager != null)
                    {

                        // The bubble manager is unsubscribed before it is disposed, and its boxes
                        // are then cleared from the viewbox container.
                        UnsubscribeBubbleManager();

                        m_bubbleManager.Dispose();
                        m_bubbleManager = null;

                        // Remove from canvas
                        m_viewboxContainer.Children.Clear();
                    }

                    // Clear layers
                    UnsubscribeLayersManager();
                    // Layer manager events are detached before the per-map layer lists are
                    // cleared.
                    m_layers.Clear();

                    if (m_mapMonitoring != null)
                    {
                        m_mapMonitoring.Dispose();
                        m_mapMonitoring = null;
                    }

                    if (m_mapObjectBuilderService != null)
                    {
                        m_mapObjectBuilderService.Invalidated -= OnMapObjectBuilderServiceInvalidated;
                        m_mapObjectBuilderService = null;
                    }

                    // dispose of the display optimizer
                    if (m_mapItemsDisplayOptimizer != null)
                    {
                        m_mapItemsDisplayOptimizer.Dispose();
                        m_mapItemsDisplayOptimizer = null;
                    }

                    // The map control is unsubscribed before the canvas is disposed; once the
                    // canvas is null, LayerManager returns null.
                    if (m_geographicMapCanvas != null)
                    {
                        UnsubscribeMapControl();
                        m_geographicMapCanvas.Dispose();
                        m_geographicMapCanvas = null;
                    }

                    // Remaining service, proxy, workspace and context references are dropped, so
                    // later calls find them null.
                    m_diagnostic = null;
                    m_mapService = null;
                    m_proxy = null;
                    m_workspace = null;
                    MapControlContext = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~MapHost()
        {
            // Dispose(false) takes no action, so finalization only removes this instance from the
            // memory profiler.
            Dispose(false);
            MemoryProfiler.RemoveInstance(this);
        }

        /// <summary>
        /// Changed event of DisplayedTileStateProperty
        /// </summary>
        private static void OnPropertyDisplayedTileStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each static callback checks that the sender is a MapHost and forwards the change to
            // an instance method; any other object is ignored.
            if (d is MapHost mapControl)
            {
                mapControl.OnDisplayedTileStateChanged();
            }
        }

        /// <summary>
        /// Changed event of SmartClickToggleEnabledProperty
        /// </summary>
        private static void OnPropertySmartClickEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MapHost)?.OnSmartClickEnabledChanged();
        }

        /// <summary>
        /// Changed event of MapIdProperty
        /// </summary>
        private static void OnPropertyMapIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapHost mapControl)
            {
                mapControl.OnMapIdChanged();
            }
        }

        /// <summary>
        /// Coerce event of MapIdProperty
        /// </summary>
        private static object OnPropertyMapIdCoerceValue(DependencyObject d, object basevalue)
        {
            // When the object is not a MapHost, the coerced value is Guid.Empty.
            return  (d is MapHost mapControl) ? mapControl.OnMapIdCoerceValue((Guid)basevalue) : Guid.Empty;
        }

        /// <summary>
        /// Coerce event of MapIdProperty
        /// </summary>
        private Guid OnMapIdCoerceValue(Guid basevalue)
        {
            // While navigation is disabled and a map is already shown, any new value is coerced
            // back to the current MapId; for example, assigning B while showing A keeps A. With
            // navigation enabled, or with no map yet, the requested value passes through.
            if ((!IsNavigationEnabled) && (!MapId.Equals(Guid.Empty)))
            {
                return MapId;
            }
            else
            {
                return basevalue;
            }
        }

        /// <summary>
        /// Changed event of SelectedItemsProperty
        /// </summary>
        private static void OnPropertySelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapHost mapControl)
            {
                mapControl.OnSelectedItemsChanged();
            }
        }

        /// <summary>
        /// Changed event of ViewAreaProperty
        /// </summary>
        private static void OnPropertyViewAreaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapHost mapControl)
            {
                mapControl.OnViewAreaChanged();
            }
        }

        /// <summary>
        /// Changed event of IsMonitoringProperty
        /// </summary>
        private static void OnPropertyIsMonitoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MapHost mapControl)
            {
                mapControl.OnIsMonitoringChanged();
            }
        }

        #region Proxy Events

        /// <summary>
        /// Proxy LoggedOn event handler
        /// </summary>
        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            // Ignored until a workspace is set; otherwise the current map is reloaded through
            // OnMapIdChanged on the Dispatcher thread.
            if (m_workspace == null)
            {
                return;
            }

            var action = new Action(() =>
            {
                //Refresh the current map
                OnMapIdChanged();
            });

            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Proxy LoggedOff event handler
        /// </summary>
        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            // Closing the map is posted to the Dispatcher, so CloseCurrentMap runs on the UI
            // thread.
            var action = new Action(() =>
            {
                CloseCurrentMap();
            });

            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Proxy EntityInvalidated event handler
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // One snapshot of the views is taken, and every update in the batch is checked against
            // that same snapshot.
            var currentMapObjectView = GetViews();

            var updates = new Dictionary<EventUpdateData, IList<IMapObjectView>>();
            bool refreshZonesCounts = false;

            // For each update, the views that report IsUpdateRequired are collected, and only
            // non-empty lists are kept; Dictionary.Add throws if two updates in one batch are
            // equal as keys.
            foreach (var update in e.Updates)
            {
                var updatedItems = new List<IMapObjectView>();
                foreach (var mapObjectView in currentMapObjectView)
                {
                    if (mapObjectView.IsUpdateRequired(update))
                    {
                        updatedItems.Add(mapObjectView);
                    }
                }
                if (updatedItems.Count > 0)
                {
                    updates.Add(update, updatedItems);
                }

                // Access to the two-entry history is serialized on m_lastUpdates itself.
                lock (m_lastUpdates)
                {
                    // Refresh Isc Zone Counts on Presence event
                    if ((update.EntityType == EntityType.Event) && update.IsFlagSet(ValidFlags.Stateful))
                    {
                        refreshZonesCounts = true;
                    }
                    else if (m_lastUpdates.All(u => u.EntityType != EntityType.Unknown))
                    {
                        //
                        // Duplicate Event 84 after resetting Zone Count Monitoring
                        //
                        // There is a bug on the server that dupplicates the first event event index.
                        if (e.Updates.Any(u => u.EntityType == EntityType.Event && u.IsFlagSet(ValidFlags.Insert) && !u.IsFlagSet(ValidFlags.Stateful)))
                        {
                            Action action = () =>
                            {
                                var map = GetMap();
                                if (map != null)
                                {
                                    Guid mapId = map.EntityGuid;
                                    // The reload happens only when the current map entity itself
                                    // is among the updates of this batch.
                                    if (e.Updates.Any(u => u.EntityGuid == mapId))
                                    {
                                        m_refreshCurrentMap = true;
                                        // The default view is captured before the map is reset, so
                                        // it can be reapplied afterwards.
                                        var defaultView = m_geographicMapCanvas.GetDefaultView();

                                        bool initialCanvasNavigation = IsNavigationEnabled;

                                        // Navigation is enabled for a moment because
                                        // OnMapIdCoerceValue would otherwise keep the current
                                        // MapId and ignore both assignments below.
                                        IsNavigationEnabled = true;

                                        // Setting Empty and then the same id forces two real
                                        // changes, so the MapId change callback reopens the map;
                                        // assigning the same id alone would not raise a change.
                                        MapId = Guid.Empty;
                                        MapId = mapId;

                                        m_previousView = defaultView;
                                        ApplyPreviousView(map);

                                        // The navigation setting is put back only when it was off
                                        // before, leaving an enabled state unchanged.
                                        if (!initialCanvasNavigation)
                                        {
                                            IsNavigationEnabled = false;
                                        }
                                    }
                                }
                            };

                            Dispatcher.BeginInvoke(action);
                        }
                    }

                    // Newest first, trimmed to two entries: after updates A, B and C the list
                    // holds C, then B.
                    m_lastUpdates.Insert(0, update);

                    if (m_lastUpdates.Count > 2)
                    {
                        m_lastUpdates.RemoveAt(m_lastUpdates.Count - 1);
                    }
                }

            }

            if (refreshZonesCounts)
            {
                Action refreshCounts = () =>
                {
                    // Refresh FoV for active event objects in monitoring
                    InvalidateFieldOfViews();
                    RefreshBubbles();
                };

                // Posted at Loaded priority, which is below the Normal default used for
                // UpdateViews, so pending view updates from this batch run before this refresh
                // even though they are posted later.
                Dispatcher.BeginInvoke(refreshCounts, DispatcherPriority.Loaded);
            }

            if (updates.Count > 0)
            {
                // UpdateViews receives the map of updates to views and runs on the Dispatcher
                // thread.
                Action action = () => { UpdateViews(updates); };
                Dispatcher.BeginInvoke(action);
            }
        }

        #endregion

        /// <summary>
        /// Handle a single right click
        /// </summary>
        protected virtual void HandleSingleRightClick()
        {
            // Ignore if there is no map engine
            if (m_geographicMapCanvas.MapEngine == null)
            {
                // Without a map engine there is no coordinate conversion, so no menu opens.
                return;
            }

            Point screenPosition = m_mouseDownRightClickPosition;

            // The stored right-button press position, not the current mouse position, gives the
            // coordinate passed to the menu items.
            var coordinate = PixelToCoordinate(screenPosition);
            Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOMap currentMap = GetMap();
            // The map id is Guid.Empty when no map is shown.
            var mapId = currentMap?.EntityGuid ?? Guid.Empty;
            Guid systemIdentity = MappingHelper.GetMappingIdentifier(MapEngine);
            var contextualActionsService = m_workspace.Services.Get<IContextualActionsService>();
            // Each selected view contributes the Link of its map object; a null map object or null
            // link yields Guid.Empty, which is then filtered out.
            var selectionIds =
                m_currentlySelected
                    .Select(i => ((Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapObject)i.MapObject)?.Link ?? Guid.Empty)
                    .Where(g => g != Guid.Empty)
                    .ToList();

            var context = new MapContextualActionContext(this, mapId, coordinate, ViewArea, selectionIds, systemIdentity: systemIdentity);

            var menu = new ContextMenu();
            // The contextual actions service builds the items from the context, and they are added
            // to the menu in the order returned.
            IList<MenuItem> contextualActions = contextualActionsService.BuildMenuItems(context);

            if (contextualActions.Count > 0)
            {
                foreach (var action in contextualActions)
                {
                    menu.Items.Add(action);
                }
            }

            // The incident item depends on a static flag, so it is shared by every MapHost
            // instance.
            if (IsPlatformIncidentsEnabled)
            {
                menu.Items.Add(new Menu.CreateIncidentMenuItem(m_workspace, coordinate));
            }


            var page = m_workspace.ActiveMonitor.ActivePage as IPage;
            var mapPage = page as IMapPage;

            // On a map page outside locate-me mode, the only extra item is the multi-monitor one,
            // and only when more than one monitor is present. Any other page, including a map page
            // in locate-me mode, may get layer selection instead.
            if (mapPage != null && !IsLocateMeMode)
            {
                if (WindowsAPI.GetMonitorCount() > 1)
                {
                    menu.Items.Add(new Menu.MultiMonitorMenuItem(mapPage));
                }
            }
            else if (page != null)
            {
                // Layer selection needs both the MapEditLayers privilege and
                // AllowLayersModification.
                if (m_workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.MapEditLayers) && AllowLayersModification)
                {
                    menu.Items.Add(new Menu.SelectLayersMenuItem(this));
                }
            }

            if (m_geographicMapCanvas.DebugMode)
            {
                menu.Items.Add(new Menu.AdvancedSettingsMenuItem(this));
            }

            // The menu opens at the mouse only if at least one item was added, so an empty menu is
            // never shown.
            if (menu.Items.Count > 0)
            {
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                menu.IsOpen = true;
            }
        }

        /// <summary>
        /// Handle a double right click
        /// </summary>
        protected virtual void HandleDoubleRightClick()
        {

        }


        /// <summary>
        /// Handle a single click
        /// </summary>
        protected void HandleSingleClick()
        {
            // Nothing happens unless a press recorded an original source.
            if (m_mouseDownLeftClickOriginalSource != null)
            {
                bool isPolygonOrRectangle = false;

                // Only engines that support additional UI layers can show layer information.
                var supportAdditionalUiMapLayer = MapEngine as IMapEngineAdditionalLayersSupport;

                if (supportAdditionalUiMapLayer != null)
                {
                    if (!SmartClickToggleEnabled && !IsInSmartClickMode)
                    {
                        // Polygon and Rectangle Smartclick
                        if (m_mouseDownLeftClickOriginalSource is Polygon)
                        {
                            // A polygon counts as an entity shape only when its parent is a
                            // PolygonShapeItem with a non-empty EntityId; the rectangle branch
                            // below applies the same test.
                            PolygonShapeItem parent = (m_mouseDownLeftClickOriginalSource as Polygon).Parent as PolygonShapeItem;
                            if (parent != null)
                            {
                                if (parent.EntityId != Guid.Empty)
                                {
                                    isPolygonOrRectangle = true;
                                }
                            }
                        }
                        else if (m_mouseDownLeftClickOriginalSource is Rectangle)
                        {
                            RectangleShapeItem parent = (m_mouseDownLeftClickOriginalSource as Rectangle).Parent as RectangleShapeItem;
                            if (parent != null)
                            {
                                if (parent.EntityId != Guid.Empty)
                                {
                                    isPolygonOrRectangle = true;
                                }
                            }
                        }

                        // Layer information is shown only for a click on bare map: not on a
                        // button, map item, entity shape, image, text, ellipse or toggle button,
                        // with no field-of-view adorner under the mouse and neither Shift key
                        // held.
                        if (!(m_mouseDownLeftClickOriginalSource is Button)
                           && !(m_mouseDownLeftClickOriginalSource is Items.MapItem)
                           && !isPolygonOrRectangle
                           && !(m_mouseDownLeftClickOriginalSource is Image)
                           && !(m_mouseDownLeftClickOriginalSource is TextBlock)
                           && !(m_mouseDownLeftClickOriginalSource is Ellipse)
                           && GetViews().OfType<FieldOfViewMapItem>().All(i => !i.IsMouseOverAdorner)
                           && !Keyboard.IsKeyDown(Key.LeftShift)
                           && !Keyboard.IsKeyDown(Key.RightShift)
                            && !(m_mouseDownLeftClickOriginalSource is IconToggleButton))
                        {
                            // The recorded press position, not the current mouse position, is
                            // passed to the engine.
                            supportAdditionalUiMapLayer.ShowAditionnalLayerInformation(m_mouseDownLeftClickPosition);
                        }
                    }
                }
            }
        }

        #region Mouse Events

        /// <summary>
        /// Mouse Down
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Ignore anything but left Mouse Down
            if (e.ChangedButton == MouseButton.Left)
            {
                // Only left presses are counted, and the base OnMouseDown is not called from this
                // override.
                m_clickCount++;
            }
        }
        #endregion
    }
}
