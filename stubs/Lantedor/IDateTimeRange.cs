// Stand-in for the framework's time range contract (the framework assembly is not here): a span between two instants.
using System;

namespace Lantedor
{
    public interface IDateTimeRange : IComparable<IDateTimeRange>
    {
        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }

        /// <summary>
        /// EndTime minus StartTime (negative when the range is inverted).
        /// </summary>
        TimeSpan SpanBetweenBoundaries { get; }

        /// <summary>
        /// True when the time lies between the boundaries, both included.
        /// </summary>
        bool ContainsTime(DateTime dateTime);

        /// <summary>
        /// True when the other range lies wholly inside this one.
        /// </summary>
        bool ContainsRange(IDateTimeRange range);

        /// <summary>
        /// The range as "start -> end"; detailed adds its span.
        /// </summary>
        string ToString(bool detailed);
    }
}
