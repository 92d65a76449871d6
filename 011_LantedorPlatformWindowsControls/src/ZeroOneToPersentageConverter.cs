/*
 * Scales a fraction between 0 and 1 to a whole percentage, and a decimal percentage back to a
 * fraction. Unexpected input returns int 100.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    public class ZeroOneToPersentageConverter : IValueConverter
    {
        // 0 - 1.0 % to 0 - 100 %
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is double)
            {
                // Truncates rather than rounds: 0.456 gives 45.6, which is shown as 45.
                return (int)((double)value * 100);
            }

            return 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is decimal)
            {
                // Only decimal input converts, so 50m gives 0.5.
                return ((double)((decimal)value / 100M));
            }

            return 100;
        }
    }
}
