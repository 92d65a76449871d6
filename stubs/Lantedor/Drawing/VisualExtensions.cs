// Stand-in for the framework's drawing helpers (the framework assembly is not here).
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lantedor.Drawing
{
    public static class VisualExtensions
    {
        /// <summary>
        /// Renders a visual into a writeable bitmap of the given size (96 dpi).
        /// </summary>
        public static WriteableBitmap RenderWriteableBitmap(this Visual visual, Size size)
        {
            var target = new RenderTargetBitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height), 96, 96, PixelFormats.Pbgra32);
            target.Render(visual);
            return new WriteableBitmap(target);
        }
    }
}
