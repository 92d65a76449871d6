// Stand-in for the framework's image resizer (the framework assembly is not here): shrinks an image until its encoded form
// fits a size.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Lantedor.Drawing
{
    public class ImageResizer
    {
        /// <summary>
        /// Returns a copy of <paramref name="image"/>, scaled down until it takes at most <paramref name="maximumSizeInKB"/>
        /// kilobytes in <paramref name="format"/>.
        /// </summary>
        public Image ShrinkImage(Image image, int maximumSizeInKB, ImageFormat format)
        {
            Image result = new Bitmap(image);
            while (EncodedSize(result, format) > maximumSizeInKB * 1024L && result.Width > 1 && result.Height > 1)
            {
                Image smaller = new Bitmap(result, Math.Max(1, result.Width * 4 / 5), Math.Max(1, result.Height * 4 / 5));
                result.Dispose();
                result = smaller;
            }
            return result;
        }

        static long EncodedSize(Image image, ImageFormat format)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, format);
                return stream.Length;
            }
        }
    }
}
