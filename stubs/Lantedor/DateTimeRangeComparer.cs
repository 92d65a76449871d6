// Stand-in for the framework's time range comparer (the framework assembly is not here): orders ranges by start time,
// then by end time.
using System.Collections.Generic;

namespace Lantedor
{
    public class DateTimeRangeComparer : IComparer<IDateTimeRange>
    {
        public int Compare(IDateTimeRange x, IDateTimeRange y)
        {
            return DateTimeRange.DateTimeRangeComparison(x, y);
        }
    }
}
