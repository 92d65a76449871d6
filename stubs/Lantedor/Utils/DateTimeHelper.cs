// Stand-in for the framework's time helpers (the framework assembly is not here): earlier/later of two times, and a time
// cut down to a unit.
using System;

namespace Lantedor.Utils
{
    public static class DateTimeHelper
    {
        public enum TruncateTo
        {
            Millisecond,
            Second,
            Minute,
            Hour,
            Day,
        }

        public static DateTime Min(DateTime first, DateTime second)
        {
            return first < second ? first : second;
        }

        public static DateTime Max(DateTime first, DateTime second)
        {
            return first > second ? first : second;
        }

        /// <summary>
        /// Cuts the time down to whole seconds.
        /// </summary>
        public static DateTime Truncate(DateTime time)
        {
            return Truncate(time, TruncateTo.Second);
        }

        /// <summary>
        /// Cuts the time down to whole units, keeping its kind.
        /// </summary>
        public static DateTime Truncate(DateTime time, TruncateTo unit)
        {
            long ticksPerUnit;
            switch (unit)
            {
                case TruncateTo.Millisecond:
                    ticksPerUnit = TimeSpan.TicksPerMillisecond;
                    break;
                case TruncateTo.Second:
                    ticksPerUnit = TimeSpan.TicksPerSecond;
                    break;
                case TruncateTo.Minute:
                    ticksPerUnit = TimeSpan.TicksPerMinute;
                    break;
                case TruncateTo.Hour:
                    ticksPerUnit = TimeSpan.TicksPerHour;
                    break;
                default:
                    ticksPerUnit = TimeSpan.TicksPerDay;
                    break;
            }
            return new DateTime(time.Ticks - time.Ticks % ticksPerUnit, time.Kind);
        }

        /// <summary>The latest date an OLE automation date can hold.</summary>
        public static readonly DateTime OleDateTimeMax = DateTime.FromOADate(2958465.99999999);

        /// <summary>The earliest date an OLE automation date can hold.</summary>
        public static readonly DateTime OleDateTimeMin = DateTime.FromOADate(-657434);
    }
}
