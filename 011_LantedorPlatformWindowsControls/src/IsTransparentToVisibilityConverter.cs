/*
 * Shows an element only when a bound alpha byte is exactly 0, meaning the colour is fully
 * transparent. The conversion works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    public class IsTransparentToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value is byte)
                {
                    int valueBytes = (byte)value;
                    if (valueBytes == 0)
                    {
                        return Visibility.Visible;
                    }
                }
            }

            // Null, non-byte values and every nonzero alpha all collapse the element, so it takes
            // no layout space.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
