/*
 * Visual of an imported line or polygon: the points joined in order, closed and filled (holes left
 * open) for a polygon, with the imported width and colors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Layers;

namespace Lantedor.Platform.Maps.Layers.Visual
{
    /// <summary>
    /// The two constructors accept only a MapLine or a MapPolygon, so OnRender sees Marker as one
    /// of the two.
    /// </summary>
    public sealed class PolyLineVisual : MarkerVisual
    {
        public PolyLineVisual(MapLine line, IMapObject mapObject)
            : base(line, mapObject)
        {
        }

        public PolyLineVisual(MapPolygon polygon, IMapObject mapObject)
            : base(polygon, mapObject)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var polygon = Marker as MapPolygon;
            var line = Marker as MapLine;
            // With EvenOdd, a spot inside a hole lies inside two figures (the ring and the hole),
            // an even count, so it stays unfilled.
            var geometry = new StreamGeometry { FillRule = FillRule.EvenOdd };
            using (StreamGeometryContext context = geometry.Open())
            {
                // The outer figure is closed and filled only for a polygon; a line stays an open,
                // unfilled stroke.
                AddFigure(context, Marker.Points, polygon != null);
                if (polygon != null)
                {
                    foreach (IList<Coordinate> hole in polygon.InnerBoundaries)
                    {
                        AddFigure(context, hole, true);
                    }
                }
            }
            // Freezing makes the geometry read-only before it is drawn.
            geometry.Freeze();

            // A line gets no fill, and a polygon without a fill color gets a transparent fill. The
            // pen falls back to black and to a width of 1 when no color or width was imported.
            Brush fill = polygon != null ? new SolidColorBrush(ToColor(polygon.FillColor, Colors.Transparent)) : null;
            var pen = new Pen(new SolidColorBrush(ToColor(polygon != null ? polygon.OutlineColor : line?.Color, Colors.Black)),
                (polygon != null ? polygon.OutlineWidth : line?.Width) ?? 1);
            drawingContext.DrawGeometry(fill, pen, geometry);
        }

        private void AddFigure(StreamGeometryContext context, IList<Coordinate> points, bool closed)
        {
            if (points.Count == 0)
            {
                return;
            }
            // The same flag sets both filled and closed. Each point is scaled by ToLocal into the
            // element's bounds, and a single point gives a figure with no segments.
            context.BeginFigure(ToLocal(points[0]), closed, closed);
            context.PolyLineTo(points.Skip(1).Select(ToLocal).ToList(), true, true);
        }
    }
}
