// Stand-in for the framework's time range extensions (the framework assembly is not here): log text of a time, the
// nearest range to a time, and the parts of ranges that a set of covering ranges leaves free.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor
{
    public static class DateTimeExtensions
    {
        public static string ToLogTime(this DateTime time, bool detailed = false)
        {
            return Utilities.ToLogTime(time, detailed);
        }

        /// <summary>
        /// The value of the range that starts first at or after the time; default when none does.
        /// </summary>
        public static TResult FindValueWithNearestStartTimeAfter<TResult>(this IEnumerable<IDateTimeRange> ranges, DateTime time, Func<IDateTimeRange, TResult> getValue)
        {
            IDateTimeRange nearest = ranges.Where(r => r.StartTime >= time).OrderBy(r => r.StartTime).FirstOrDefault();
            return nearest == null ? default(TResult) : getValue(nearest);
        }

        /// <summary>
        /// The value of the range that ends last at or before the time; default when none does.
        /// </summary>
        public static TResult FindValueWithNearestEndTimeBefore<TResult>(this IEnumerable<IDateTimeRange> ranges, DateTime time, Func<IDateTimeRange, TResult> getValue)
        {
            IDateTimeRange nearest = ranges.Where(r => r.EndTime <= time).OrderByDescending(r => r.EndTime).FirstOrDefault();
            return nearest == null ? default(TResult) : getValue(nearest);
        }

        /// <summary>
        /// The parts of <paramref name="ranges"/> that no range of <paramref name="covered"/> covers, in time order;
        /// empty parts are left out.
        /// </summary>
        public static List<DateTimeRange> Complement(this List<DateTimeRange> covered, List<DateTimeRange> ranges)
        {
            var result = new List<DateTimeRange>();
            foreach (DateTimeRange range in ranges)
            {
                var pieces = new List<IDateTimeRange> { new DateTimeRange(range) };
                foreach (DateTimeRange cover in covered)
                {
                    pieces = pieces.SelectMany(piece => DateTimeRangeHelper.Except(piece, cover)).ToList();
                }
                result.AddRange(pieces.Where(piece => piece.SpanBetweenBoundaries > TimeSpan.Zero).Select(piece => new DateTimeRange(piece)));
            }
            result.Sort(DateTimeRange.DateTimeRangeComparison);
            return result;
        }
    }
}
