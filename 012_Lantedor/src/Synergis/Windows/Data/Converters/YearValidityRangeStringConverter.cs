using System;
using System.Windows.Data;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts month, day tuples that represent a date range in a specific year to a string.
    /// </summary>
    [ValueConversion(typeof(YearValidityRange), typeof(string))]
    public class YearValidityRangeStringConverter : IValueConverter
    {
        #region Private fields

        // Year used to check for overlapping days
        private const int LeapYear = 2000;

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Converts month, day tuples that represent a date range in a specific year to a string.
        /// </summary>
        /// <exception cref="System.InvalidCastException"></exception>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dateRange = (YearValidityRange)value;

            // Create some dates to format
            var firstDate = new DateTime(LeapYear, dateRange.FirstMonth, dateRange.FirstDay);
            var lastDate = new DateTime(LeapYear, dateRange.LastMonth, dateRange.LastDay);

            // If ranges is 1-1 to 12-31, the obvious text is 'All year.
            if (firstDate.Month == 1 && firstDate.Day == 1 && lastDate.Month == 12 && lastDate.Day == 31)
                return TLanguage.GetString(4688);    // All year.
            // Otherwise return the formatted dates as a range
            return firstDate.ToString("MMMM dd") + " - " + lastDate.ToString("MMMM dd");

        }

        /// <summary>
        /// <b>NotImplemented</b>
        /// Converts string to a <see cref="YearValidityRange"/>.
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
