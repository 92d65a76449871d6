/*
 * Supplies local and UTC clock readings truncated to whole milliseconds through settable,
 * process-wide delegates.
 */
using System;

using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Gets the time.
    /// </summary>
    public static class TimeProvider
    {
        /// <summary>
        /// Reassigning either delegate changes the clock for all later reads through this class.
        /// </summary>
        public static Func<DateTime> Now { get; set; }
        public static Func<DateTime> UtcNow { get; set; }

        static TimeProvider()
        {
            Now = () => DateTimeHelper.Truncate(DateTime.Now, DateTimeHelper.TruncateTo.Millisecond);
            UtcNow = () => DateTimeHelper.Truncate(DateTime.UtcNow, DateTimeHelper.TruncateTo.Millisecond);
        }
    }
}
