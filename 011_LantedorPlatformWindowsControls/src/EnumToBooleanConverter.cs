using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Tells whether an enumeration value is the one the parameter names (a radio button's check), and gives that value
    /// back when the check is set.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && string.Equals(value.ToString(), parameter.ToString(), StringComparison.Ordinal);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value && parameter != null ? Enum.Parse(targetType, parameter.ToString()) : Binding.DoNothing;
        }
    }
}
