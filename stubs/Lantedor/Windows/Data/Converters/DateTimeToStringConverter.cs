// Stand-in for the UI framework's date converter (the framework assembly is not here): formats a local time with an
// optional format string and the time zone's abbreviation.
using System;
using System.Globalization;

namespace Lantedor.Windows.Data.Converters
{
    public class DateTimeToStringConverter : OneWayValueConverter
    {
        /// <summary>
        /// Whether DateTime.MinValue and DateTime.MaxValue are shown too (else they give no text).
        /// </summary>
        public bool ShowUnsetValue { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return null;
            }
            var dateTime = (DateTime)value;
            if (!ShowUnsetValue && (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue))
            {
                return null;
            }
            return FormatDateTime(dateTime.ToLocalTime(), parameter as string, string.Empty, false);
        }

        protected virtual string FormatDateTime(DateTime dateTime, string format, string timeZoneAbbreviation, bool showDaylightIndicator)
        {
            string text = string.IsNullOrEmpty(format) ? dateTime.ToString(CultureInfo.CurrentCulture) : dateTime.ToString(format, CultureInfo.CurrentCulture);
            if (showDaylightIndicator && !string.IsNullOrEmpty(timeZoneAbbreviation))
            {
                text += " " + timeZoneAbbreviation;
            }
            return text;
        }
    }
}
