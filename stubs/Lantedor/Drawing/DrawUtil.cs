// Stand-in for the framework's drawing helpers (the framework assembly is not here): sizes that keep an aspect ratio.
using System;
using System.Windows;

namespace Lantedor.Drawing
{
    public static class DrawUtil
    {
        /// <summary>
        /// The largest size of the source's aspect ratio that fits in the bounds.
        /// </summary>
        public static Size SizeRectWithConstantAspectRatio(Size source, Size bounds)
        {
            if (source.Width <= 0 || source.Height <= 0)
                return bounds;
            double scale = Math.Min(bounds.Width / source.Width, bounds.Height / source.Height);
            return new Size(source.Width * scale, source.Height * scale);
        }

        /// <summary>
        /// The resizer that shrinks images to a file size.
        /// </summary>
        public static readonly ImageResizer ImageResizerEngine = new ImageResizer();

        /// <summary>
        /// A copy of the image scaled to the largest size of its aspect ratio that fits in the bounds.
        /// </summary>
        public static System.Drawing.Image SizeImageWithConstantAspectRatio(System.Drawing.Image image, System.Drawing.Size bounds)
        {
            Size rect = SizeRectWithConstantAspectRatio(new Size(image.Width, image.Height), new Size(bounds.Width, bounds.Height));
            return new System.Drawing.Bitmap(image, Math.Max(1, (int)rect.Width), Math.Max(1, (int)rect.Height));
        }

        /// <summary>
        /// The WPF picture scaled to fit the bounds, keeping its aspect ratio.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource SizeImageWithConstantAspectRatio(System.Windows.Media.Imaging.BitmapSource image, System.Windows.Size bounds)
        {
            Size rect = SizeRectWithConstantAspectRatio(new Size(image.PixelWidth, image.PixelHeight), new Size(bounds.Width, bounds.Height));
            var scale = new System.Windows.Media.ScaleTransform(rect.Width / image.PixelWidth, rect.Height / image.PixelHeight);
            var result = new System.Windows.Media.Imaging.TransformedBitmap(image, scale);
            result.Freeze();
            return result;
        }
    }
}
