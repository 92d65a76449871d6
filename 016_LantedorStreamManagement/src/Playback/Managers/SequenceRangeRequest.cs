/*
 * Wraps a time range to fetch; the cache sets ClearCacheOnRequestCompleted when the range cannot
 * simply extend the data it holds.
 */
namespace Lantedor.StreamManagement.Playback.Managers
{
    public class SequenceRangeRequest
    {
        public IDateTimeRange Range { get; private set; }
        public bool ClearCacheOnRequestCompleted { get; set; }
        public IDateTimeRange OriginalRange { get; set; }

        public SequenceRangeRequest(IDateTimeRange range)
        {
            Range = range;
        }

        public string ToString(bool details)
        {
            // Both overloads print only the range, not the flag or OriginalRange.
            return Range.ToString(details);
        }

        public override string ToString()
        {
            return ToString(false);
        }
    }

}
