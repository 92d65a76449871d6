// Stand-in for the framework's time-zone helpers (the framework assembly is not here): converts a time of a given zone
// to universal time.
using System;

namespace Lantedor.TimeZone
{
    public static class TimeZoneUtil
    {
        public static DateTime ToUniversalTime(DateTime time, TimeZoneInfo timeZone)
        {
            if (time.Kind == DateTimeKind.Utc)
            {
                return time;
            }
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), timeZone);
        }

        /// <summary>The local time, in <paramref name="timeZone"/>, of a UTC time.</summary>
        public static DateTime ToLocalTime(DateTime universalTime, TimeZoneInfo timeZone)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(universalTime, DateTimeKind.Utc), timeZone);
        }

        /// <summary>The time zone of this machine with this id, or null when it has none.</summary>
        public static TimeZoneInfo TryFindSystemTimeZoneById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (TimeZoneNotFoundException)
            {
                return null;
            }
            catch (InvalidTimeZoneException)
            {
                return null;
            }
        }
    }
}
