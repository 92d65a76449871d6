using System;
using System.Globalization;
using System.Windows;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Converts its array of two boolean input values into the following output :
    /// - <see cref="Visibility.Visible"/> if both values are true
    /// - <see cref="Visibility.Collapsed"/> otherwise
    /// </summary>
    public class FavoriteStarVisibilityConverter : OneWayMultiValueConverter
    {
        /// <summary>
        /// Converts its array of two boolean input values into the following output :
        /// - <see cref="Visibility.Visible"/> if both values are true
        /// - <see cref="Visibility.Collapsed"/> otherwise
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 2)
            {
                var isMonitorFocus = values[0] is bool && (bool)values[0];
                var isPageCounterDisplayed = values[1] is bool && (bool)values[1];
                return isMonitorFocus && isPageCounterDisplayed ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }
    }
}
