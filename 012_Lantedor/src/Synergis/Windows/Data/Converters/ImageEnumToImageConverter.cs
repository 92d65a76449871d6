using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts an image of the catalogue (an image enumeration value) to its picture, and back to the guid under which
    /// the picture is known among the icons a user picks (a guid made from the value's type and name, so the same on
    /// every client). A guid given back to Convert gives the picture of the value it was made from.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(ImageSource))]
    public class ImageEnumToImageConverter : IValueConverter
    {
        private static readonly Dictionary<Guid, Enum> s_imagesByGuid = new Dictionary<Guid, Enum>();

        /// <summary>
        /// The picture of an image enumeration value, or of the value a guid was made from; null for anything else.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Enum image)
            {
                return ImageProvider.GetImageSource(image);
            }
            if (value is Guid guid)
            {
                lock (s_imagesByGuid)
                {
                    return s_imagesByGuid.TryGetValue(guid, out Enum known) ? ImageProvider.GetImageSource(known) : null;
                }
            }
            return null;
        }

        /// <summary>
        /// The guid of an image enumeration value; Guid.Empty for anything else.
        /// </summary>
        public object ConvertBack(object value)
        {
            var image = value as Enum;
            if (image == null)
            {
                return Guid.Empty;
            }
            Guid guid = GetGuid(image);
            lock (s_imagesByGuid)
            {
                s_imagesByGuid[guid] = image;
            }
            return guid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack(value);
        }

        private static Guid GetGuid(Enum image)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(image.GetType().FullName + "." + image));
                return new Guid(hash);
            }
        }
    }
}
