// Stand-in for the media library (not available here): archive file times, stored as Windows file times (UTC,
// 100 ns since 1601).
using System;

namespace Lantedor.Video.IO.Helpers
{
    public static class ArchiveFileHelper
    {
        /// <summary>
        /// The time of a stored value; null for a value that is no time (zero or less).
        /// </summary>
        public static DateTime? ConvertToDate(long value)
        {
            return value > 0 ? DateTime.FromFileTimeUtc(value) : (DateTime?)null;
        }

        public static long ConvertToLong(DateTime time)
        {
            return time.ToUniversalTime().ToFileTimeUtc();
        }
    }
}
