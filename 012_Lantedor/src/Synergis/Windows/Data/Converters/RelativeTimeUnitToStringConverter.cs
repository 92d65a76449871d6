using System;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts a <see cref="RelativeTimeUnit"/> object to a string for display
    /// </summary>
    [ValueConversion(typeof(RelativeTimeUnit), typeof(string))]
    public sealed class RelativeTimeUnitToStringConverter : IValueConverter
    {
        #region Static methods

        /// <summary>
        /// Converts a <see cref="RelativeTimeUnit"/> object to a string.
        /// </summary>
        /// <param name="timeUnit">The <see cref="RelativeTimeUnit"/> to convert from.</param>
        /// <returns>The string reprensentation of the <see cref="RelativeTimeUnit"/> for display purposes.</returns>
        public static string Convert(RelativeTimeUnit timeUnit)
        {
            switch (timeUnit)
            {
                case RelativeTimeUnit.Hours: //Hour(s)
                    return TLanguage.GetString(781);
                case RelativeTimeUnit.Days: //Day(s)
                    return TLanguage.GetString(778);
                case RelativeTimeUnit.Weeks: //Week(s)
                    return TLanguage.GetString(780);
                case RelativeTimeUnit.Months: //Month(s)
                    return TLanguage.GetString(775);
                case RelativeTimeUnit.Years: //Year(s)
                    return TLanguage.GetString(777);
                case RelativeTimeUnit.HoursExact: //startOfNextHour
                    return TLanguage.GetString(3729);
                case RelativeTimeUnit.MinutesExact: //startOfNextMinute
                    return TLanguage.GetString(3730);
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Converts a <see cref="RelativeTimeUnit"/> object to a string.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property. This parameter is not used.</param>
        /// <param name="parameter">The converter parameter to use. This parameter is not used.</param>
        /// <param name="culture">The culture to use in the converter. This parameter is not used.</param>
        /// <returns>A string representation of the <see cref="RelativeTimeUnit"/> for presentation purposes.</returns>
        /// <exception cref="ArgumentException">If the <paramref name="value"/> is not a valid <see cref="RelativeTimeUnit"/>.</exception>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            if (!(value is RelativeTimeUnit))
                throw new ArgumentException(@"The expected value is a RelativeTimeUnit", "value");

            return Convert((RelativeTimeUnit)value);
        }

        /// <summary>
        /// <b>NotImplemented</b>
        /// Converts a <see cref="RelativeTimeUnit"/> to another value.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }



        #endregion
    }
}
