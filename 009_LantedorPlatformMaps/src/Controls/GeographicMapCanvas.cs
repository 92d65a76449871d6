/*
 * The map canvas of the map host. Load asks the mapping helper for the map engine of the map's provider (the engines
 * come from their own assemblies), hands a tiles map its tiles provider, adds the layers of the map service and shows
 * the engine under them; Close takes it all down again. The canvas places the views of map objects on the layers of
 * their ids, keeps the selection, forwards the view area, zoom and centre to the engine and tells its host when the
 * engine is loaded and when the view changes. It also keeps the layers the user chose per map, moves the map with the
 * keyboard and offers the layers and advanced settings dialogs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Diagnostics.Logging;
using Lantedor.Geometry;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Mapping.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Editor;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Layers.Controls;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using IMapObjectView = Lantedor.Mapping.Interface.IMapObjectView;

namespace Lantedor.Platform.Maps.Controls
{
    public class GeographicMapCanvas : Grid, ILayerSelection, IDisposable
    {
        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(GeographicMapCanvas));

        /// <summary>
        /// The engine's control, with the layers over the map.
        /// </summary>
        internal readonly MapControl m_mapCtl = new MapControl();

        private readonly StackPanel m_navigation = new StackPanel { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
        private readonly ObservableCollection<IMapObjectView> m_selectedItems = new ObservableCollection<IMapObjectView>();
        private readonly Dictionary<Guid, List<Guid>> m_savedLayers = new Dictionary<Guid, List<Guid>>();
        private IWorkspace m_workspace;
        private TilesMapProvider m_tilesProvider;
        private bool m_hideEmptyLayers;

        public GeographicMapCanvas()
        {
            Focusable = true;
            Children.Add(m_mapCtl);
            m_navigation.Children.Add(CreateNavigationButton("+", (s, e) => ZoomIn()));
            m_navigation.Children.Add(CreateNavigationButton("-", (s, e) => ZoomOut()));
            Children.Add(m_navigation);
            m_selectedItems.CollectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler LayersReset;

        public event EventHandler MapEngineLoaded;

        public event EventHandler SelectionChanged;

        public event EventHandler ViewChanged;

        /// <summary>
        /// Raised when the map objects must be queried again (the map or its layers changed).
        /// </summary>
        public event EventHandler RefreshMapObjectsRequested;

        public IDatastoreProxy Proxy => m_workspace?.Proxy;

        public IBOMap CurrentMap { get; private set; }

        public IMapEngine MapEngine => m_mapCtl.Engine;

        public LayerManager LayersManager => m_mapCtl.LayerManager;

        public IList<IMapObjectView> SelectedItems => m_selectedItems;

        /// <summary>
        /// Offers the advanced settings of the engine in the map's context menu.
        /// </summary>
        public bool DebugMode { get; set; }

        public LatLngRectangle ViewArea
        {
            get { return MapEngine?.GetViewArea(false) ?? LatLngRectangle.Empty; }
            set { MapEngine?.SetViewArea(value); }
        }

        public double ZoomLevel
        {
            get { return MapEngine?.GetZoomLevel() ?? 0; }
            set { MapEngine?.SetZoomLevel(value); }
        }

        public Coordinate CenterPoint
        {
            get
            {
                LatLngRectangle area = ViewArea;
                return new Coordinate((area.TopLeft.Latitude + area.BottomRight.Latitude) / 2, (area.TopLeft.Longitude + area.BottomRight.Longitude) / 2);
            }
            set
            {
                LatLngRectangle area = ViewArea;
                Coordinate center = CenterPoint;
                double deltaLatitude = value.Latitude - center.Latitude;
                double deltaLongitude = value.Longitude - center.Longitude;
                ViewArea = new LatLngRectangle(area.TopLeft.Latitude + deltaLatitude, area.TopLeft.Longitude + deltaLongitude,
                    area.BottomRight.Latitude + deltaLatitude, area.BottomRight.Longitude + deltaLongitude);
            }
        }

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>
        /// Shows a map: its engine, its tiles and the layers of the map service.
        /// </summary>
        public void Load(IBOMap map)
        {
            Close();
            if (map == null || m_workspace == null)
            {
                return;
            }
            IMapEngine engine = MappingHelper.Instance.Create(m_workspace, map.ProviderId);
            if (engine == null)
            {
                s_logger.TraceWarning("No map engine serves the provider {0} of the map {1}", map.ProviderId, map.Name);
                return;
            }
            MapsHelper.ConfigureMapEngine(m_workspace, engine);
            if (map.ProviderId == Guid.Empty)
            {
                // A map made from an image is shown from its tiles, which the tile servers keep under
                // <map id>/<quadkey>.png as the cruncher writes them.
                m_tilesProvider = new TilesMapProvider(string.Empty, m_workspace.Proxy, map, map.GeoLocalized, map.ScaleFactor, map.MaxZoom);
                engine.Provider = m_tilesProvider;
            }
            CurrentMap = map;
            engine.Ready += OnEngineReady;
            engine.ViewChanged += OnEngineViewChanged;
            m_mapCtl.Engine = engine;
            AddMapServiceLayers();
            InitializeLayers();
            if (engine.IsMapLoaded)
            {
                OnEngineReady(engine, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes down the map: its engine, its layers and their visuals, and the selection.
        /// </summary>
        public void Close()
        {
            IMapEngine engine = MapEngine;
            m_selectedItems.Clear();
            if (engine != null)
            {
                engine.Ready -= OnEngineReady;
                engine.ViewChanged -= OnEngineViewChanged;
                m_mapCtl.Engine = null;
                (engine as IDisposable)?.Dispose();
            }
            m_tilesProvider?.Dispose();
            m_tilesProvider = null;
            if (LayersManager.Layers.Count > 0)
            {
                foreach (IMapLayer layer in LayersManager.Layers)
                {
                    (layer as MapVisualsLayer)?.Clear();
                }
                LayersManager.Clear();
                LayersReset?.Invoke(this, EventArgs.Empty);
            }
            CurrentMap = null;
        }

        public void Add(IList<Lantedor.Platform.Interfaces.Maps.IMapObjectView> views)
        {
            foreach (var view in views)
            {
                if (view is Visual visual)
                {
                    m_mapCtl.LayerManager.AddObject(visual, view.LayerId);
                }
                view.Reposition(MapEngine);
            }
        }

        public void Remove(IMapObjectView view)
        {
            m_selectedItems.Remove(view);
            if (view is Visual visual)
            {
                m_mapCtl.LayerManager.RemoveObject(visual, view.LayerId);
            }
        }

        public void Remove(IList<IMapObjectView> views)
        {
            foreach (IMapObjectView view in views)
            {
                Remove(view);
            }
        }

        /// <summary>
        /// Places the views at the pixels of their locations (only those shown, when asked).
        /// </summary>
        public void Reposition(IEnumerable<Lantedor.Platform.Interfaces.Maps.IMapObjectView> views, bool onlyVisibleViews)
        {
            IMapEngine engine = MapEngine;
            if (engine == null)
            {
                return;
            }
            foreach (var view in views)
            {
                if (!onlyVisibleViews || view.Visibility == Visibility.Visible)
                {
                    view.Reposition(engine);
                }
            }
        }

        public void ZoomIn()
        {
            MapEngine?.ZoomIn();
        }

        public void ZoomOut()
        {
            MapEngine?.ZoomOut();
        }

        /// <summary>
        /// The view shown now, to show again later.
        /// </summary>
        public MapViewXml GetDefaultView()
        {
            return MapEngine == null ? null : new MapViewXml { Center = CenterPoint, ZoomLevel = ZoomLevel };
        }

        public void ApplyDefaultView(MapViewXml view)
        {
            if (view != null && MapEngine != null)
            {
                ZoomLevel = view.ZoomLevel;
                CenterPoint = view.Center;
            }
        }

        /// <summary>
        /// Moves the map with the arrows and zooms with plus and minus.
        /// </summary>
        public void OnExternalKeyDown(KeyEventArgs e)
        {
            IMapEngine engine = MapEngine;
            if (engine == null || e.Handled)
            {
                return;
            }
            const int step = 50;
            switch (e.Key)
            {
                case Key.Left: engine.Pan(-step, 0); break;
                case Key.Right: engine.Pan(step, 0); break;
                case Key.Up: engine.Pan(0, -step); break;
                case Key.Down: engine.Pan(0, step); break;
                case Key.Add:
                case Key.OemPlus: engine.ZoomIn(); break;
                case Key.Subtract:
                case Key.OemMinus: engine.ZoomOut(); break;
                default: return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves the zoom buttons away from the controls that the host shows over the map.
        /// </summary>
        public void SetControlsOffset(Thickness offset)
        {
            m_navigation.Margin = offset;
        }

        /// <summary>
        /// Lets the user pick the layers shown; the choice is kept for the map.
        /// </summary>
        public void ShowSelectLayersDialog()
        {
            var layers = LayersManager.Layers.OfType<MapVisualsLayer>().ToList();
            var list = new StackPanel();
            var boxes = layers.ToDictionary(l => l, l => new CheckBox { Content = string.IsNullOrEmpty(l.DisplayName) ? l.Id.ToString() : l.DisplayName, IsChecked = l.IsDisplayed, Margin = new Thickness(2) });
            foreach (CheckBox box in boxes.Values)
            {
                list.Children.Add(box);
            }
            if (ShowDialog("Layers", list))
            {
                foreach (var pair in boxes)
                {
                    pair.Key.IsDisplayed = pair.Value.IsChecked == true;
                }
                SaveLayers();
                RefreshMapObjectsRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Shows the opacity and refresh rate of the engine's server layers.
        /// </summary>
        public void ShowAdvancedSettingsDialog()
        {
            var additionalLayers = MapEngine as IMapEngineAdditionalLayersSupport;
            if (additionalLayers == null)
            {
                return;
            }
            var list = new StackPanel();
            foreach (var item in additionalLayers.AdditionalLayers)
            {
                list.Children.Add(new TextBlock { Text = item.Title, FontWeight = FontWeights.Bold });
                list.Children.Add(new LayerAdvancedSelection
                {
                    MapEngine = MapEngine,
                    MapTreeItem = item,
                    LayerOpacity = (int)Math.Round(item.Opacity * 100),
                    RefreshRate = item.RefreshRate,
                    IsAutoRefresh = item.RefreshRate > TimeSpan.Zero
                });
            }
            ShowDialog("Advanced settings", list);
        }

        #region ILayerSelection

        /// <summary>
        /// Shows the layers the user chose for the map, or all of them.
        /// </summary>
        public void InitializeLayers()
        {
            List<Guid> saved;
            if (CurrentMap != null && m_savedLayers.TryGetValue(CurrentMap.EntityGuid, out saved))
            {
                foreach (MapVisualsLayer layer in LayersManager.Layers.OfType<MapVisualsLayer>())
                {
                    layer.IsDisplayed = saved.Contains(layer.Id);
                }
            }
            ApplyHideEmptyLayers();
        }

        public void SaveLayers(List<ISpecificMapConfiguration> customLayers = null)
        {
            if (CurrentMap != null)
            {
                List<Guid> displayed = LayersManager.Layers.OfType<MapVisualsLayer>().Where(l => l.IsDisplayed).Select(l => l.Id).ToList();
                if (customLayers != null)
                {
                    displayed.AddRange(customLayers.Select(c => c.Id));
                }
                m_savedLayers[CurrentMap.EntityGuid] = displayed;
            }
        }

        /// <summary>
        /// Shows every layer again and forgets the user's choice for the map.
        /// </summary>
        public void RestoreLayers()
        {
            if (CurrentMap != null)
            {
                m_savedLayers.Remove(CurrentMap.EntityGuid);
            }
            foreach (MapVisualsLayer layer in LayersManager.Layers.OfType<MapVisualsLayer>())
            {
                layer.IsDisplayed = true;
            }
            ApplyHideEmptyLayers();
        }

        public void SetHideEmptyLayers(bool value)
        {
            m_hideEmptyLayers = value;
            ApplyHideEmptyLayers();
        }

        public bool GetHideEmptyLayers()
        {
            return m_hideEmptyLayers;
        }

        #endregion

        public void Dispose()
        {
            Close();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GeographicMapCanvasAutomationPeer(this);
        }

        private void AddMapServiceLayers()
        {
            var mapService = m_workspace.Services.Get<IMapService>();
            if (mapService == null)
            {
                return;
            }
            foreach (ILayerDescriptor descriptor in mapService.GetLayers())
            {
                IMapLayer layer = descriptor.CreateLayer();
                if (layer != null)
                {
                    layer.Initialize(MapEngine);
                    LayersManager.AddLayer(layer);
                }
            }
        }

        private void ApplyHideEmptyLayers()
        {
            foreach (MapVisualsLayer layer in LayersManager.Layers.OfType<MapVisualsLayer>())
            {
                bool isEmpty = !m_mapCtl.LayerManager.LayersWithContent.Contains(layer.Id);
                if (m_hideEmptyLayers && isEmpty)
                {
                    layer.Hide();
                }
                else
                {
                    layer.Show();
                }
            }
        }

        private void OnEngineReady(object sender, EventArgs e)
        {
            MapEngineLoaded?.Invoke(this, EventArgs.Empty);
        }

        private void OnEngineViewChanged(object sender, EventArgs e)
        {
            ViewChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool ShowDialog(string title, UIElement content)
        {
            var window = new Window
            {
                Title = title,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this),
                ResizeMode = ResizeMode.NoResize
            };
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
            ok.Click += (s, e) => window.DialogResult = true;
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new ScrollViewer { Content = content, MaxHeight = 400, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            panel.Children.Add(ok);
            window.Content = panel;
            return window.ShowDialog() == true;
        }

        private static Button CreateNavigationButton(string text, RoutedEventHandler click)
        {
            var button = new Button { Content = text, Width = 24, Height = 24, Margin = new Thickness(4, 4, 4, 0) };
            button.Click += click;
            return button;
        }
    }
}
