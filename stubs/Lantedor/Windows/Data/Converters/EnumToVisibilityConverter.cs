// Stand-in for the toolkit's enumeration converter (the framework assembly is not here): shows an element when the
// bound enumeration value is the one the converter parameter names (the value itself or its name), else collapses it.
using System;
using System.Globalization;
using System.Windows;

namespace Lantedor.Windows.Data.Converters
{
    public class EnumToVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && string.Equals(value.ToString(), parameter.ToString(), StringComparison.Ordinal)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }
}
