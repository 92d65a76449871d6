// Stand-in for the platform's vector icon catalogue (the framework assembly is not here): the icon geometries are not
// here, so a shape is drawn as a plain square of the given size and brush; the null shape has no icon.
using System.Windows;
using System.Windows.Media;
using Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Platform.Resources
{
    public static class ShapeProvider
    {
        public static ImageSource GetImageSource(Shape shape, double size, Brush brush)
        {
            if (shape == Shape.Null)
            {
                return null;
            }
            var drawing = new GeometryDrawing(brush ?? Brushes.Black, null, new RectangleGeometry(new Rect(0, 0, size, size)));
            return new DrawingImage(drawing);
        }

        /// <summary>
        /// The geometry drawn in the brush, scaled to a square of the given size; null for no geometry.
        /// </summary>
        public static ImageSource GetImageSource(System.Windows.Media.Geometry geometry, double size, Brush brush)
        {
            if (geometry == null)
            {
                return null;
            }
            var drawing = new GeometryDrawing(brush ?? Brushes.Black, null, geometry);
            var bounds = geometry.Bounds;
            double scale = bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0 ? 1 : size / System.Math.Max(bounds.Width, bounds.Height);
            var group = new DrawingGroup { Transform = new ScaleTransform(scale, scale) };
            group.Children.Add(drawing);
            return new DrawingImage(group);
        }
    }
}
