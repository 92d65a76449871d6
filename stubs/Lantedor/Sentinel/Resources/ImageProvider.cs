// Stand-in for the framework's image catalogue (the images are not here): each image is drawn as a small square
// with the first letter of its key, so that the code that shows images runs.
using System;
using System.Drawing;
using Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Sentinel.Resources
{
    public static class ImageProvider
    {
        public static Image GetImage(SmallImage image)
        {
            return Draw(image.ToString(), 16);
        }

        /// <summary>
        /// The image of a catalogue key, for WPF: a small square whose colour comes from the key.
        /// </summary>
        public static System.Windows.Media.ImageSource GetImageSource(Enum image)
        {
            if (image == null)
            {
                return null;
            }
            int size = image is MediumImage ? 24 : image is LargeImage ? 32 : 16;
            int hash = (image.GetType().Name + "." + image).GetHashCode();
            var pixels = new byte[size * size * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = (byte)hash;
                pixels[i + 1] = (byte)(hash >> 8);
                pixels[i + 2] = (byte)(hash >> 16);
                pixels[i + 3] = 255;
            }
            var bitmap = System.Windows.Media.Imaging.BitmapSource.Create(size, size, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, pixels, size * 4);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// The icon of a file type, from the extension of <paramref name="fileName"/>: a small square whose colour comes
        /// from the extension, so that files of one type share their icon.
        /// </summary>
        public static System.Windows.Media.ImageSource GetFileExtensionIcon(string fileName)
        {
            string extension = System.IO.Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
            int hash = ("FileExtension" + extension).GetHashCode();
            const int size = 16;
            var pixels = new byte[size * size * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = (byte)hash;
                pixels[i + 1] = (byte)(hash >> 8);
                pixels[i + 2] = (byte)(hash >> 16);
                pixels[i + 3] = 255;
            }
            var bitmap = System.Windows.Media.Imaging.BitmapSource.Create(size, size, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, pixels, size * 4);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// The pack URI under which the catalogue's image of a key would be found.
        /// </summary>
        public static string GetImageUriString(Enum image)
        {
            return "pack://application:,,,/Lantedor;component/Images/" + image.GetType().Name + "/" + image + ".png";
        }

        static Bitmap Draw(string key, int size)
        {
            var bitmap = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, size / 2f, GraphicsUnit.Pixel))
            {
                g.Clear(Color.Transparent);
                g.DrawRectangle(Pens.Gray, 0, 0, size - 1, size - 1);
                g.DrawString(key.Substring(0, Math.Min(1, key.Length)), font, Brushes.Black, 2, 2);
            }
            return bitmap;
        }

        /// <summary>
        /// The image of a catalogue key, for WPF (see GetImageSource).
        /// </summary>
        public static System.Windows.Media.ImageSource GetImageSourceWPF(Enum image)
        {
            return GetImageSource(image);
        }

        /// <summary>
        /// An image control that shows the image of a catalogue key, for WPF.
        /// </summary>
        public static System.Windows.Controls.Image GetImageWPF(Enum image)
        {
            return new System.Windows.Controls.Image { Source = GetImageSourceWPF(image) };
        }
    }
}
