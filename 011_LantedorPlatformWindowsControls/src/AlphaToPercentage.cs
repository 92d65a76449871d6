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
                // Rounds up, so only alpha 0 shows as 0%. For example, 128 gives 128 * 100 / 255 =
                // 50.2, which is shown as 51.
                return (int)Math.Ceiling(valueBytes * 100d / max);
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
                // The cast truncates, so a round trip can drift: 51 gives 51 * 255 / 100 = 130.05,
                // which is stored as 130 rather than 128. A result outside 0 to 255 makes the
                // decimal-to-byte cast throw OverflowException.
                return (byte)((valueBytes) * 255M / 100M);
            }

            return (byte)255;
        }
    }
}
