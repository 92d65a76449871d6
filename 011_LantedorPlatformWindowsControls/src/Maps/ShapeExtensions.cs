/*
 * Converts WPF shapes drawn over a map into geographic polygons by mapping each pixel point
 * through the engine's PixelToCoordinate. It also looks up an adorner of an exact type on a shape.
 * The rectangle conversion reads the shape's Canvas position, so it expects the shape to sit on a
 * Canvas.
 */
using Lantedor.Mapping.Interface;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Lantedor.Platform.Windows.Controls.Maps
{
    public static class ShapeExtensions
    {
        /// <summary>
        /// Returns an instance of an Adorner of type T from a input Shape
        /// </summary>
        /// <param name="shape"></param>
        /// <param name="visual"></param>
        /// <returns>If null or if not found, returns default T</returns>
        public static T GetAdorner<T>(this Shape shape, Visual visual) where T: Adorner
        {
            // With no visual there is no adorner layer to search, so the default (null) is
            // returned.
            if (visual == null)
                return default(T);

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(visual);
            if (layer != null)
            {
                Adorner[] adorners = layer.GetAdorners(shape);
                if (adorners != null)
                {
                    // pull the first adorner of the desired type, no need to keep going at this point
                    foreach (Adorner adorner in adorners)
                    {
                        // Matches only the exact type T. An adorner that derives from T is not
                        // returned.
                        if (adorner.GetType() == typeof(T))
                            return adorner as T;
                    }
                }
            }
            
            return default(T);
        }

        /// <summary>
        /// The corners come from Canvas.Left/Top plus Width/Height. For example, left 10, top 20,
        /// width 100 and height 50 give pixels (10,20), (110,20), (10,70) and (110,70).
        /// </summary>
        public static Polygon ToPolygon(this Rectangle shape, IMapEngine mapEngine)
        {
            double left = Canvas.GetLeft(shape);
            double top = Canvas.GetTop(shape);

            var northWestPoint = mapEngine.PixelToCoordinate(new System.Windows.Point(left, top));
            var northEastPoint = mapEngine.PixelToCoordinate(new System.Windows.Point(left + shape.Width, top));
            var southWestPoint = mapEngine.PixelToCoordinate(new System.Windows.Point(left, top + shape.Height));
            var southEastPoint = mapEngine.PixelToCoordinate(new System.Windows.Point(left + shape.Width, top + shape.Height));

            // If any corner has no coordinate, the method returns null rather than a partial
            // polygon.
            if (northWestPoint == null || northEastPoint == null || southWestPoint == null || southEastPoint == null)
                return null;

             // Corners are added in the order NW, NE, SE, SW, which walks around the rectangle's
             // edge instead of crossing it diagonally.
             var result = new Polygon
            {
                new XmlCoordinate(northWestPoint.Longitude, northWestPoint.Latitude),
                new XmlCoordinate(northEastPoint.Longitude, northEastPoint.Latitude),
                new XmlCoordinate(southEastPoint.Longitude, southEastPoint.Latitude),
                new XmlCoordinate(southWestPoint.Longitude, southWestPoint.Latitude),
            };
            return result;
        }

        public static Polygon ToPolygon(this System.Windows.Shapes.Polygon shape, IMapEngine mapEngine, Guid? polygonGuid)
        {
            var result = new Polygon();
            // Points are converted in their original order, so the vertex order of the drawn shape
            // is kept.
            foreach(var point in shape.Points)
            {
                var coordinate = mapEngine.PixelToCoordinate(point);
                if (coordinate == null)
                    return null;
                result.Add(new XmlCoordinate(coordinate.Longitude, coordinate.Latitude));
            }
            // UniqueId is set only when a Guid is given. Otherwise it keeps whatever the new
            // Polygon starts with.
            if (polygonGuid.HasValue)
            {
                result.UniqueId = polygonGuid.Value;
            }            
            return result;
        }
    }
}
