// Stand-in for the client's map renderer control (the renderer is not here): the map of a mapping engine, over the map
// engine stand-in's control, keeping its regions, the views placed on it, its legend and region visibility in memory;
// in edit mode the user draws a region by clicking its points (left button) and closing it (right button).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantedor.Geometry;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Layers;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Synergis.Common.Interfaces.MappingEngine;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;

namespace Lantedor.Platform.Windows.Controls
{
    public class MapControl : Lantedor.Mapping.Interface.MapControl, IDisposable
    {
        #region Fields

        private readonly Dictionary<Guid, IPolygon> m_regions = new Dictionary<Guid, IPolygon>();
        private readonly List<IMapObjectView> m_views = new List<IMapObjectView>();
        private readonly List<XmlCoordinate> m_drawnPoints = new List<XmlCoordinate>();

        #endregion

        #region Events

        public event EventHandler<RegionEventArgs> RegionAdded;

        public event EventHandler<RegionEventArgs> RegionModified;

        public event EventHandler<RegionEventArgs> RegionRemoved;

        #endregion

        #region Properties

        public bool IsInEditMode { get; set; }

        public bool AreRegionsVisible { get; private set; } = true;

        public bool IsLegendVisible { get; private set; }

        public Guid SelectedRegion { get; private set; }

        public IDictionary<Guid, IPolygon> Regions => m_regions;

        public IList<IMapObjectView> Views => m_views;

        public IMapEngine MapEngine => Engine;

        public MapLayerManager LayersManager => LayerManager;

        #endregion

        #region Methods

        public void Add(IList<IMapObjectView> views)
        {
            foreach (IMapObjectView view in views)
            {
                m_views.Add(view);
                if (Engine != null)
                {
                    view.Reposition(Engine);
                }
            }
        }

        public void Remove(IMapObjectView view)
        {
            m_views.Remove(view);
        }

        public void AddRegion(Guid regionGuid, IPolygon polygon)
        {
            bool isNew = !m_regions.ContainsKey(regionGuid);
            m_regions[regionGuid] = polygon;
            (isNew ? RegionAdded : RegionModified)?.Invoke(this, new RegionEventArgs(regionGuid, polygon));
        }

        public void RemoveRegion(Guid regionGuid)
        {
            IPolygon polygon;
            if (m_regions.TryGetValue(regionGuid, out polygon))
            {
                m_regions.Remove(regionGuid);
                if (SelectedRegion == regionGuid)
                {
                    SelectedRegion = Guid.Empty;
                }
                RegionRemoved?.Invoke(this, new RegionEventArgs(regionGuid, polygon));
            }
        }

        public void SelectRegion(Guid regionGuid)
        {
            SelectedRegion = m_regions.ContainsKey(regionGuid) ? regionGuid : Guid.Empty;
        }

        public void ClearSelectedRegions()
        {
            SelectedRegion = Guid.Empty;
        }

        public void ShowRegions()
        {
            AreRegionsVisible = true;
        }

        public void HideRegions()
        {
            AreRegionsVisible = false;
        }

        public void ShowLegend()
        {
            IsLegendVisible = true;
        }

        public void HideLegend()
        {
            IsLegendVisible = false;
        }

        /// <summary>
        /// Fits the view to all the regions.
        /// </summary>
        public void OptimizeMap()
        {
            OptimizeMapView(m_regions.Values.SelectMany(region => region).Select(point => (Coordinate)point).ToList());
        }

        public void OptimizeMap(List<Coordinate> coordinates)
        {
            OptimizeMapView(coordinates);
        }

        /// <summary>
        /// Shows the smallest area that holds all the coordinates.
        /// </summary>
        public void OptimizeMapView(List<Coordinate> coordinates)
        {
            if (Engine != null && coordinates.Count > 0)
            {
                Engine.SetViewArea(new LatLngRectangle(coordinates.Max(c => c.Latitude), coordinates.Min(c => c.Longitude), coordinates.Min(c => c.Latitude), coordinates.Max(c => c.Longitude)));
            }
        }

        public void SetCenter(Coordinate coordinate)
        {
            Engine?.SetCenter(coordinate);
        }

        /// <summary>
        /// Centres the map on the coordinate, even while the user drags it.
        /// </summary>
        public void ForceCenter(Coordinate coordinate)
        {
            Engine?.SetCenter(coordinate);
        }

        /// <summary>
        /// The view the map starts with: the regions when it has some, else what the engine shows.
        /// </summary>
        public MapElevation InitializeView()
        {
            if (Engine == null)
            {
                return new MapElevation(Coordinate.Empty, 1);
            }
            OptimizeMap();
            return new MapElevation(Engine.GetCenter(), Engine.GetZoomLevel());
        }

        public void Dispose()
        {
            m_regions.Clear();
            m_views.Clear();
            LayersManager.Clear();
            Engine = null;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsInEditMode && Engine != null)
            {
                Coordinate point = Engine.PixelToCoordinate(e.GetPosition(this));
                m_drawnPoints.Add(new XmlCoordinate(point.Longitude, point.Latitude));
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (IsInEditMode && m_drawnPoints.Count >= 3)
            {
                var polygon = new Polygon();
                polygon.AddRange(m_drawnPoints);
                polygon.Name = (m_regions.Count + 1).ToString();
                m_drawnPoints.Clear();
                AddRegion(polygon.UniqueId, polygon);
            }
        }

        #endregion
    }
}
