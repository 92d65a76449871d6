/*
 * Adapts one imported MapMarker (polygon, line or symbol) to the map's object interfaces so it can
 * be drawn and tested against the view. The map builds the visual through CreateView and asks
 * IsPartOfArea whether the object is in view. The geometry lives only in the wrapped marker, whose
 * Points are exposed directly. The object is neither clusterable nor serializable, and its
 * serialization members return fixed values, so an imported object exists only for the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.Layers.Visual;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.Kml
{
    public sealed class KmlMapObject : IMapObject, IMultiplePoints
    {
        private readonly MapMarker m_marker;
        private readonly Guid m_layerId;
        private readonly string m_layerName;
   
        public string Data { get; set; }

        public FieldsCollection Fields { get; set; }

        public Guid? File { get; set; }

        /// <summary>
        /// Set to a new value by the constructor and replaced by SetInitialParameters.
        /// </summary>
        public Guid Guid { get; private set; }

        public bool IsClusterable => false;

        public bool IsClustered { get; set; }

        public bool IsSerializable => false;

        public double Latitude { get; set; }

        public Guid LayerId => m_layerId;

        /// <summary>
        /// Always null; assigned values are discarded.
        /// </summary>
        public Guid? Link
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public double Longitude { get; set; }

        public Guid? Map { get; private set; }

        public IMapObjectProvider Owner { get; private set; }

        public IList<Coordinate> Points => m_marker.Points;

        public double RelativeHeight { get; set; }

        public double RelativeWidth { get; set; }

        public double Rotation { get; set; }

        public Point Scale { get; set; }

        /// <summary>
        /// The GUID of the runtime type, shared by all instances.
        /// </summary>
        public Guid Type => GetType().GUID;

        public int ZIndex { get; set; }


        public event EventHandler Invalidated;

        public KmlMapObject(MapMarker marker, Guid layerId, string layerName)
        {
            Guid = Guid.NewGuid();
            m_marker = marker;
            m_layerId = layerId;
            m_layerName = layerName;
        }

        #region IMapObject

        /// <summary>
        /// Stores the owner; the proxy overload it calls has an empty body.
        /// </summary>
        public void Initialize(IWorkspace workspace, IMapObjectProvider owner)
        {
            // Initialize
            Initialize(workspace.Proxy);

            Owner = owner;
        }

        public void Initialize(IDatastoreProxy proxy)
        {
        }

        public void BeginUpdate(bool isLocalUpdate)
        {
        }

        public void EndUpdate()
        {
        }

        /// <summary>
        /// Chooses the visual by the wrapped marker's runtime type. Polygons and lines share
        /// PolyLineVisual, and any other marker type returns null.
        /// </summary>
        public IMapObjectView CreateView(IMapContext context)
        {
            if (m_marker is MapPolygon)
            {
                return new PolyLineVisual((MapPolygon) m_marker, this) { LayerId = m_layerId, LayerName = m_layerName };
            }
            if(m_marker is MapSymbol)
            {
                return new SymbolVisual((MapSymbol) m_marker, this) { LayerId = m_layerId, LayerName = m_layerName };
            }
            if (m_marker is MapLine)
            {
                return new PolyLineVisual((MapLine)m_marker, this) { LayerId = m_layerId, LayerName = m_layerName };
            }
            return null;
        }
        #endregion

        #region IEquatable<IMapObject>

        /// <summary>
        /// Requires the same Guid, position, size and rotation within 1E-6, and equal Scale and
        /// ZIndex. The wrapped marker is not compared.
        /// </summary>
        public bool Equals(IMapObject other)
        {
            if (other == null)
                return false;

            return Guid == other.Guid && 
                Math.Abs(Latitude - other.Latitude) < 1E-6 && 
                Math.Abs(Longitude - other.Longitude) < 1E-6 && 
                Math.Abs(RelativeWidth - other.RelativeWidth) < 1E-6 && 
                Math.Abs(RelativeHeight - other.RelativeHeight) < 1E-6 && 
                Math.Abs(Rotation - other.Rotation) < 1E-6 && Scale == other.Scale && ZIndex == other.ZIndex;
        }

        #endregion

        #region ISerializable

        public bool IsValid()
        {
            return true;
        }

        public IEnumerable<PrefetchQueryData> Prefetch()
        {
            return null;
        }

        public bool Deserialize(Guid mapId, string xml)
        {
            return true;
        }

        public string Serialize(Guid mapId)
        {
            return null;
        }

        #endregion

        public void SetInitialParameters(Guid uniqueId, Guid? mapId)
        {
            Guid = uniqueId;
            Map = mapId;
        }

        /// <summary>
        /// Returns false for an empty point list and true if any point lies in the view. Otherwise
        /// the minimum and maximum longitude and latitude of the points are passed with the view
        /// corners to Utilities.SegmentIntersectRectangle, and that result is ORed in, as is
        /// whether the points' bounding box overlaps the view.
        /// </summary>
        public bool IsPartOfArea(LatLngRectangle viewArea)
        {
            var points = Points;
            if (points.Count == 0)
                return false;

            var partOf = false;
            foreach (var coordinate in points)
            {
                if (viewArea.Contains(coordinate.Latitude, coordinate.Longitude))
                {
                    partOf = true;
                    break;
                }
            }

            double maxLatitude = points.Max(point => point.Latitude);
            double minLatitude = points.Min(point => point.Latitude);
            double maxLongitude = points.Max(point => point.Longitude);
            double minLongitude = points.Min(point => point.Longitude);

            partOf |= Utilities.SegmentIntersectRectangle(minLongitude, minLatitude, maxLongitude, maxLatitude,
                viewArea.TopLeft.Longitude, viewArea.TopLeft.Latitude, viewArea.BottomRight.Longitude, viewArea.BottomRight.Latitude);

            // An object whose bounding box overlaps the view may cross or enclose it without a vertex inside.
            partOf |= minLongitude <= Math.Max(viewArea.TopLeft.Longitude, viewArea.BottomRight.Longitude) &&
                maxLongitude >= Math.Min(viewArea.TopLeft.Longitude, viewArea.BottomRight.Longitude) &&
                minLatitude <= Math.Max(viewArea.TopLeft.Latitude, viewArea.BottomRight.Latitude) &&
                maxLatitude >= Math.Min(viewArea.TopLeft.Latitude, viewArea.BottomRight.Latitude);

            return (partOf);
        }

        private void OnInvalidated()
        {
            // Copying the delegate first keeps a handler removed between the null check and the
            // call from causing a NullReferenceException.
            var temp = Invalidated;
            if (temp != null)
            {
                temp(this, EventArgs.Empty);
            }
        }
    }
}
