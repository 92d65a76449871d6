/*
 * Turns a file extension into a WPF image of its small shell icon, caching one image per
 * extension. GetIcon asks the Windows shell for an icon handle, copies it into a managed image
 * through ConvertToImageSource, and then releases the native handle.
 */
namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    using Lantedor.Interop.PInvoke;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class IconExtractor
    {
        /// <summary>
        /// Keyed by the exact extension string with the default comparer, so ".TXT" and ".txt" are
        /// cached separately.
        /// </summary>
        private Dictionary<string, ImageSource> images = new Dictionary<string, ImageSource>();

        public ImageSource GetIcon(string extension)
        {
            if (this.images.ContainsKey(extension))
            {
                return this.images[extension];
            }
            SHFILEINFO psfi = new SHFILEINFO();
            // 0x111 combines SHGFI_ICON, USEFILEATTRIBUTES and SHGFI_SMALLICON from Win32, so the
            // shell uses only the extension and no real file is needed.
            Win32.SHGetFileInfo(extension, 0, ref psfi, (uint) Marshal.SizeOf<SHFILEINFO>(psfi), 0x111);
            ImageSource imageSource = ConvertToImageSource(Icon.FromHandle(psfi.hIcon));
            this.images[extension] = imageSource;
            // The handle can be destroyed only after conversion, because the PNG copy no longer
            // depends on it.
            WindowsAPI.DestroyIcon(psfi.hIcon);
            return imageSource;
        }

        private static ImageSource ConvertToImageSource(Icon ico)
        {
            if (ico == null)
            {
                return null;
            }
            Bitmap bitmap = ico.ToBitmap();
            MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            // The stream is rewound after saving, or the decoder would start reading at its end.
            stream.Seek(0L, SeekOrigin.Begin);
            PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.Default);
            bitmap.Dispose();
            stream.Dispose();
            return decoder.Frames[0];
        }
    }
}
