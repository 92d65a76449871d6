using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// True when any of the values is true.
    /// </summary>
    public class MultiBooleanOrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.OfType<bool>().Any(value => value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
