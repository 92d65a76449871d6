// Stand-in for the toolkit's boolean converter (the framework assembly is not here): true when any bound value is true.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Lantedor.Windows.Data.Converters
{
    public class OrMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Any(value => value is bool && (bool)value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
