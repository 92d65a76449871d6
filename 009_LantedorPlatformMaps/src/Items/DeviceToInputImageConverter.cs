/*
 * Chooses the image for an input map item from two bound values: a custom bitmap when present,
 * otherwise the active or inactive input icon.
 */
namespace Lantedor.Platform.Maps.Items
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    internal sealed class DeviceToInputImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value count, or values matching neither case, fall back to the inactive
            // icon. Example: values null and true give InputActive.
            if (values.Length == 2)
            {
                if (values[0] is BitmapSource)
                {
                    return values[0];
                }
                else if (values[1] is bool)
                {
                    return (bool)values[1]
                        ? ImageProvider.GetImageSource(Images.SmallImage.InputActive)
                        : ImageProvider.GetImageSource(Images.SmallImage.InputInactive);
                }
            }

            return ImageProvider.GetImageSource(Images.SmallImage.InputInactive);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The binding is one-way, so converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
