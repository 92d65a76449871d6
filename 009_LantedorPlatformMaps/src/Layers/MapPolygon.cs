/*
 * An imported polygon: its outer ring in Points, its holes in InnerBoundaries, an optional outline
 * width and ARGB outline and fill colors. A stored polygon without points gives nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Lantedor.Geometry;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.Platform.Maps.Layers
{
    /// <summary>
    /// Both constructors of PolyLineVisual and FromXml here are the only shown makers; the class
    /// keeps the outer ring in the inherited Points and each hole as its own list.
    /// </summary>
    public sealed class MapPolygon : MapMarker
    {
        private readonly List<IList<Coordinate>> m_innerBoundaries = new List<IList<Coordinate>>();

        public double? OutlineWidth { get; set; }

        public int? OutlineColor { get; set; }

        public int? FillColor { get; set; }

        public IList<IList<Coordinate>> InnerBoundaries => m_innerBoundaries;

        /// <summary>
        /// Each call adds one ring. ToList converts the points at once, so a lazy sequence (like
        /// the Select in FromXml) is read only here. An empty sequence adds an empty ring, which
        /// PolyLineVisual.AddFigure skips.
        /// </summary>
        public void AddInnerBoundary(IEnumerable<MapPoint> points)
        {
            m_innerBoundaries.Add(points.Select(p => new Coordinate(p.Latitude, p.Longitude)).ToList());
        }

        public static MapPolygon FromXml(XmlMapPolygon xml)
        {
            // Only the outer ring is checked: a stored polygon with holes but no outer points
            // still gives null.
            if (xml?.Points == null || xml.Points.Count == 0)
            {
                return null;
            }
            var polygon = new MapPolygon
            {
                Name = xml.Name,
                Description = xml.Description,
                OutlineWidth = xml.OutlineWidth,
                OutlineColor = xml.OutlineColor,
                FillColor = xml.FillColor
            };
            // The stored order is kept, and the visual joins the points in that order.
            foreach (XmlMapPoint point in xml.Points)
            {
                polygon.Add(new MapPoint(point.Latitude, point.Longitude));
            }
            // Without stored holes the polygon has none; otherwise each stored ring becomes one
            // hole, in stored order.
            if (xml.InnerBoundaries != null)
            {
                foreach (List<XmlMapPoint> ring in xml.InnerBoundaries)
                {
                    polygon.AddInnerBoundary(ring.Select(p => new MapPoint(p.Latitude, p.Longitude)));
                }
            }
            return polygon;
        }
    }
}
