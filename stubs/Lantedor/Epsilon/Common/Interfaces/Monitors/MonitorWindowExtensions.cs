// Stand-in for the framework (the framework assembly is not here): a picture of what a monitor window shows, at the
// window's own size.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    public static class MonitorWindowExtensions
    {
        /// <summary>
        /// Renders the window into a bitmap of its size; null when the window is not shown.
        /// </summary>
        public static ImageSource GetScreenshot(this IMonitorWindow window)
        {
            var element = window as FrameworkElement;
            if (element == null || element.ActualWidth < 1 || element.ActualHeight < 1)
            {
                return null;
            }
            var bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
