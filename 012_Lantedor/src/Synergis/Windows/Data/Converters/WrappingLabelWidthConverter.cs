using System;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converter for a wrapping label with an icon on the right.
    /// </summary>
    public class WrappingLabelWidthConverter : IValueConverter
    {
        #region Private Fields

        private const double IconWidth = 20;

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                var valueAsInt = (double)value;
                return (valueAsInt - IconWidth < 0) ? (object)0.0 : valueAsInt - IconWidth;
            }

            return 0.0;
        }

        /// <summary>
        /// <b>NotImplemented</b>
        /// Converts a width back to another value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
