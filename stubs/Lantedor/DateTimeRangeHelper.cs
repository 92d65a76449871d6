// Stand-in for the framework's time range arithmetic (the framework assembly is not here): intersection, union,
// difference and combination of ranges. Two ranges overlap when they share a span longer than zero; they touch when
// one ends where the other starts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor
{
    public static class DateTimeRangeHelper
    {
        public static IDateTimeRange Intersect(IDateTimeRange first, IDateTimeRange second)
        {
            return Intersect(first, second, false);
        }

        /// <summary>
        /// The shared span of two ranges, or null when they share none; with <paramref name="includeTouching"/>, ranges
        /// that only touch give the zero-length range at the point where they meet.
        /// </summary>
        public static IDateTimeRange Intersect(this IDateTimeRange first, IDateTimeRange second, bool includeTouching)
        {
            if (first == null || second == null)
            {
                return null;
            }
            DateTime start = first.StartTime > second.StartTime ? first.StartTime : second.StartTime;
            DateTime end = first.EndTime < second.EndTime ? first.EndTime : second.EndTime;
            if (start < end || (includeTouching && start == end))
            {
                return new DateTimeRange(start, end);
            }
            return null;
        }

        public static bool IsOverlaping(IDateTimeRange first, IDateTimeRange second)
        {
            return Intersect(first, second, false) != null;
        }

        /// <summary>
        /// The smallest range covering both, or null when they neither overlap nor touch.
        /// </summary>
        public static IDateTimeRange Union(IDateTimeRange first, IDateTimeRange second)
        {
            if (first == null || second == null || Intersect(first, second, true) == null)
            {
                return null;
            }
            return new DateTimeRange(first.StartTime < second.StartTime ? first.StartTime : second.StartTime,
                first.EndTime > second.EndTime ? first.EndTime : second.EndTime);
        }

        public static bool TryCombine(IDateTimeRange first, IDateTimeRange second, out IDateTimeRange combined)
        {
            combined = Union(first, second);
            return combined != null;
        }

        /// <summary>
        /// The parts of <paramref name="range"/> outside <paramref name="mask"/>: none, one or two ranges, in time order.
        /// </summary>
        public static IDateTimeRange[] Except(IDateTimeRange range, IDateTimeRange mask)
        {
            if (Intersect(range, mask, false) == null)
            {
                return range.SpanBetweenBoundaries > TimeSpan.Zero ? new IDateTimeRange[] { new DateTimeRange(range) } : new IDateTimeRange[0];
            }
            var parts = new List<IDateTimeRange>();
            if (range.StartTime < mask.StartTime)
            {
                parts.Add(new DateTimeRange(range.StartTime, mask.StartTime));
            }
            if (range.EndTime > mask.EndTime)
            {
                parts.Add(new DateTimeRange(mask.EndTime, range.EndTime));
            }
            return parts.ToArray();
        }

        /// <summary>
        /// The span that <paramref name="range"/> covers inside <paramref name="window"/>.
        /// </summary>
        public static TimeSpan GetCoveredTimeSpan(IDateTimeRange window, IDateTimeRange range)
        {
            IDateTimeRange intersection = Intersect(window, range, false);
            return intersection == null ? TimeSpan.Zero : intersection.SpanBetweenBoundaries;
        }

        /// <summary>
        /// The parts of the ranges of <paramref name="ranges"/> that no range of <paramref name="masks"/> covers.
        /// </summary>
        public static List<IDateTimeRange> TrimListWithMasksInverted(List<IDateTimeRange> ranges, List<IDateTimeRange> masks)
        {
            var result = new List<IDateTimeRange>();
            foreach (IDateTimeRange range in ranges)
            {
                IEnumerable<IDateTimeRange> pieces = new[] { range };
                foreach (IDateTimeRange mask in masks)
                {
                    IDateTimeRange current = mask;
                    pieces = pieces.SelectMany(piece => Except(piece, current)).ToList();
                }
                result.AddRange(pieces);
            }
            return result;
        }

        /// <summary>
        /// True when the time lies in the range, each boundary counted only when asked.
        /// </summary>
        public static bool ContainsTime(this IDateTimeRange range, DateTime time, bool includeStart, bool includeEnd)
        {
            return (includeStart ? time >= range.StartTime : time > range.StartTime)
                && (includeEnd ? time <= range.EndTime : time < range.EndTime);
        }
    }
}
