/*
 * Maps a volume level and an audio-on flag to the URI string of a speaker icon. The parameter
 * selects the normal or the mute icon set, and the volume selects one of four levels.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Enumerations;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class VolumeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed uint; any other type, including null, makes this cast
            // throw.
            var volume = (uint)value;

            // Only a parameter whose text is exactly "True" selects the normal icons; any other
            // text selects the mute variants, and a null parameter throws here.
            if (parameter.ToString() == "True")
            {
                // The bands are 0, 1–33, 34–66 and 67 and above; for example, a volume of 50 gives
                // Speaker3 or Speaker3Mute.
                if (volume == 0)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker1);
                if (volume > 0 && volume <= 33)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker2);
                if (volume > 33 && volume <= 66)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker3);
                if (volume > 66)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker4);
            }

            else
            {
                if (volume == 0)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker1Mute);
                if (volume > 0 && volume <= 33)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker2Mute);
                if (volume > 33 && volume <= 66)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker3Mute);
                if (volume > 66)
                    return ImageProvider.GetImageUriString(Images.SmallImage.Speaker4Mute);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack throws NotSupportedException, so bindings using this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
