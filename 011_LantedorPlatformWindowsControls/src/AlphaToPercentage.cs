/*
 * Maps a colour's alpha byte to a whole opacity percentage, and a decimal percentage back to an
 * alpha byte. Unexpected input in either direction yields full opacity.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    public class AlphaToPercentage : IValueConverter
    {
        /// <summary>
        /// Converts <see cref="byte"/> values in the range from 0 - 255 to values in the range of 0% - 100%.
        /// </summary>
        /// <param name="value">Value to be converted.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Additional value</param>
        /// <param name="culture">UI Culture, as the *Culture* ending indicates this is only useful in some cases.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            const double max = 255d;

            if (value != null && value is byte)
            {
                byte valueBytes = (byte)value;
                // Rounds to the nearest percent. For example, 128 gives 128 * 100 / 255 =
                // 50.2, which is shown as 50.
                return (int)Math.Round(valueBytes * 100d / max);
            }

            // Null or non-byte input returns decimal 100, whereas byte input returns an int.
            return 100m;
        }

        /// <summary>
        /// Converts back <see cref="decimal"/> values in the range from 0 - 100% to *byte* values in the range of 0 - 255.
        /// </summary>
        /// <param name="value">Value to be converted back</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Additional value.</param>
        /// <param name="culture">UI Culture, as the *Culture* ending indicates this is only useful in some cases.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is decimal)
            {
                decimal valueBytes = (decimal)value;
                // Rounds to the nearest byte, so a round trip stays stable: 50 gives 50 * 255 / 100 = 127.5,
                // which is stored as 128. A result outside 0 to 255 makes the
                // decimal-to-byte cast throw OverflowException.
                return (byte)Math.Round((valueBytes) * 255M / 100M);
            }

            return (byte)255;
        }
    }
}
