// Stand-in for the framework's skinned Windows Forms library (not available here): the skin's default fonts.
using System.Drawing;

namespace Lantedor.Windows.Forms
{
    public static class DefaultStyle
    {
        public static Font DefaultFont { get; } = new Font(FontFamily.GenericSansSerif, 9F, FontStyle.Regular, GraphicsUnit.Point);

        public static Font DefaultFontBold { get; } = new Font(DefaultFont, FontStyle.Bold);
    }
}
