// Stand-in for the framework's image helpers (the framework assembly is not here): a GDI+ bitmap as a WPF image.
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Lantedor.Utils
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// The bitmap's picture as a frozen WPF image (null for no bitmap).
        /// </summary>
        public static BitmapImage ConvertBitmapToBitmapImage(this Bitmap bitmap)
        {
            return bitmap == null ? null : (BitmapImage)Lantedor.Drawing.BitmapExtensions.ToBitmapSource(bitmap);
        }
    }
}
