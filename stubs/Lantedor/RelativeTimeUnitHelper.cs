// Stand-in for the framework's relative time unit helpers (the framework assembly is not here): a span as a number of
// units, and back.
using System;
using Lantedor.Utils;

namespace Lantedor
{
    public static class RelativeTimeUnitHelper
    {
        static readonly RelativeTimeUnit[] s_exactUnits = { RelativeTimeUnit.Weeks, RelativeTimeUnit.Days, RelativeTimeUnit.Hours, RelativeTimeUnit.Minutes };

        /// <summary>
        /// The span of <paramref name="quanta"/> units (see TimeHelper.GetTickCountPerTimeUnit).
        /// </summary>
        public static TimeSpan CreateTimespan(int quanta, RelativeTimeUnit unit)
        {
            return new TimeSpan(quanta * TimeHelper.GetTickCountPerTimeUnit(unit));
        }

        /// <summary>
        /// The span in the largest of weeks, days, hours and minutes that it is a whole number of, else in seconds
        /// (whole seconds); CreateTimespan gives the span back.
        /// </summary>
        public static void SplitTimespan(TimeSpan span, out int quanta, out RelativeTimeUnit unit)
        {
            foreach (RelativeTimeUnit candidate in s_exactUnits)
            {
                long ticks = TimeHelper.GetTickCountPerTimeUnit(candidate);
                if (span.Ticks != 0 && span.Ticks % ticks == 0)
                {
                    quanta = (int)(span.Ticks / ticks);
                    unit = candidate;
                    return;
                }
            }
            quanta = (int)span.TotalSeconds;
            unit = RelativeTimeUnit.Seconds;
        }
    }
}
