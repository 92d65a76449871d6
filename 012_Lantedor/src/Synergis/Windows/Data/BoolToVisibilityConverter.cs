using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// Shows an element for true and hides it for false: a false (or a value that is not a boolean) gives
    /// TargetVisibility, Collapsed unless set otherwise (Hidden keeps the element's room). Converting back gives true
    /// for Visible.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
            TargetVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Gets or sets the visibility given for false.
        /// </summary>
        public Visibility TargetVisibility { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool visible && visible ? Visibility.Visible : TargetVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
