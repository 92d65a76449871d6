// Stand-in for the toolkit's text converter (the framework assembly is not here): shows an element when the bound text
// is not empty, else collapses it.
using System;
using System.Globalization;
using System.Windows;

namespace Lantedor.Windows.Data.Converters
{
    public class StringToVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
