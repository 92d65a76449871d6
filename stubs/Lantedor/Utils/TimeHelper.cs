// Stand-in for the framework's time helpers (the framework assembly is not here): moves a time back by a number of
// relative time units; the length of a span.
using System;

namespace Lantedor.Utils
{
    public static class TimeHelper
    {
        /// <summary>
        /// The length of a span, without its sign.
        /// </summary>
        public static TimeSpan AbsoluteValue(TimeSpan span)
        {
            return span.Duration();
        }

        /// <summary>
        /// Returns <paramref name="time"/> moved back by <paramref name="quanta"/> units; months and years are calendar
        /// months and years. Throws <see cref="ArgumentOutOfRangeException"/> when the result is out of range.
        /// </summary>
        public static DateTime Substract(this DateTime time, RelativeTimeUnit timeUnit, int quanta)
        {
            switch (timeUnit)
            {
                case RelativeTimeUnit.Months:
                    return time.AddMonths(-quanta);
                case RelativeTimeUnit.Years:
                    return time.AddYears(-quanta);
                default:
                    return time.Subtract(new TimeSpan(quanta * GetTickCountPerTimeUnit(timeUnit)));
            }
        }

        /// <summary>
        /// Returns <paramref name="time"/> moved forward by <paramref name="quanta"/> units (see <see cref="Substract"/>).
        /// </summary>
        public static DateTime Add(this DateTime time, RelativeTimeUnit timeUnit, int quanta)
        {
            return Substract(time, timeUnit, -quanta);
        }

        /// <summary>
        /// Returns the length of one unit in ticks (a month counts 31 days, a year 365).
        /// </summary>
        public static long GetTickCountPerTimeUnit(RelativeTimeUnit timeUnit)
        {
            switch (timeUnit)
            {
                case RelativeTimeUnit.Seconds:
                    return TimeSpan.TicksPerSecond;
                case RelativeTimeUnit.Minutes:
                case RelativeTimeUnit.MinutesExact:
                    return TimeSpan.TicksPerMinute;
                case RelativeTimeUnit.Hours:
                case RelativeTimeUnit.HoursExact:
                    return TimeSpan.TicksPerHour;
                case RelativeTimeUnit.Days:
                    return TimeSpan.TicksPerDay;
                case RelativeTimeUnit.Weeks:
                    return 7 * TimeSpan.TicksPerDay;
                case RelativeTimeUnit.Months:
                    return 31 * TimeSpan.TicksPerDay;
                case RelativeTimeUnit.Years:
                    return 365 * TimeSpan.TicksPerDay;
                default:
                    throw new ArgumentOutOfRangeException(nameof(timeUnit));
            }
        }
    }
}
