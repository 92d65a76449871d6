// Stand-in for the framework's utilities (the framework assembly is not here): times written in a culture's own
// short pattern.
using System;
using System.Globalization;

namespace Lantedor.Utils
{
    public static class DateTimeFormatExtensions
    {
        /// <summary>
        /// The time of day in the culture's short time pattern, such as 3:45 PM or 15:45.
        /// </summary>
        public static string ToShortTimeStringEx(this DateTime time, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            return time.ToString(culture.DateTimeFormat.ShortTimePattern, culture);
        }
    }
}
