/*
 * Picks a check-box Style from a nullable boolean for one-way bindings. True and false both get
 * NormalStyle, null gets IndeterminateStyle, and a value of any other type leaves the target
 * unchanged through Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Tree
{
    public class CheckBoxStyleConverter : IValueConverter
    {
        public Style NormalStyle { get; set; }
        public Style IndeterminateStyle { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // A boxed non-null bool passes this test whether it is true or false, and null fails
            // it, so the null case is reached by the next branch.
            if (value is bool?)
            {
                return NormalStyle;
            }
            else if (value == null)
            {
                return IndeterminateStyle;
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion back to the source is not supported and throws.
            throw new NotImplementedException();
        }
    }
}
