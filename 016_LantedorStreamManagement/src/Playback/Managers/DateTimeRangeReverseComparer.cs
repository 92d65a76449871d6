/*
 * Sorts date-time ranges in reverse order by passing each pair, with its arguments swapped, to one
 * shared DateTimeRangeComparer instance.
 */
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Managers
{
    internal sealed class DateTimeRangeReverseComparer : IComparer<IDateTimeRange>
    {
        private static readonly DateTimeRangeComparer s_comparer = new DateTimeRangeComparer();

        #region IComparer<IDateTimeRange> Members
        int IComparer<IDateTimeRange>.Compare(IDateTimeRange x, IDateTimeRange y)
        {
            // Swapping x and y flips the sign of the result, so whichever range the base comparer
            // puts first now sorts last.
            return s_comparer.Compare(y, x);
        }
        #endregion
    }
}
