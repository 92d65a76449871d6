/*
 * The look of a shape drawn before its map object gives it one: a half-transparent blue fill with a
 * thin dark outline.
 */
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Common
{
    public static class ShapeDefaultStyle
    {
        public static readonly SolidColorBrush DefaultFill = Freeze(new SolidColorBrush(Color.FromArgb(0x80, 0x1E, 0x90, 0xFF)));

        public static readonly Brush Fill = DefaultFill;

        public static readonly Brush Stroke = Freeze(new SolidColorBrush(Color.FromRgb(0x20, 0x20, 0x40)));

        public const double StrokeThickness = 1;

        private static SolidColorBrush Freeze(SolidColorBrush brush)
        {
            brush.Freeze();
            return brush;
        }
    }
}
