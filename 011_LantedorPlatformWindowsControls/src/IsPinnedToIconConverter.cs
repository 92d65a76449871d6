/*
 * Turns a bound value into a small image source for one-way binding, picking between the Online
 * and Paused images.
 */
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Data.Converters;
using System;
using System.Globalization;

namespace Lantedor.Platform.Windows.Controls
{
    using SmallImage = Lantedor.Sentinel.Common.Enumerations.Images.SmallImage;

    internal sealed class IsPinnedToIconConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true selects Online; null, false or a non-boolean value all fall
            // through to the Paused image.
            if(value is bool && ((bool)value))
            {
                return ImageProvider.GetImageSource(SmallImage.Online);
            }

            return ImageProvider.GetImageSource(SmallImage.Paused);
        }
    }
}
