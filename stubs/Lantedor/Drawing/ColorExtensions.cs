// Stand-in for the framework's drawing helpers (the framework assembly is not here): a WPF color packed into one
// integer as alpha, red, green, blue from the high byte down, and back.
using System.Windows.Media;

namespace Lantedor.Drawing
{
    public static class ColorExtensions
    {
        public static int ToArgb(this Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        public static Color FromArgb(this int argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
