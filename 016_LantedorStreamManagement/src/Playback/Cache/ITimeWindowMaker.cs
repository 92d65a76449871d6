using System.Collections.Generic;

using Lantedor.Concurrency;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Splits a range into time windows, each with the sequences overlapping it; sequences are
    /// given sorted per playback source.
    /// </summary>
    public interface ITimeWindowMaker
    {
        /// <summary>
        /// Gets the time windows.
        /// </summary>
        /// <param name="sequences">The sequences.</param>
        /// <param name="rangeToUpdate">The range to update.</param>
        List<TimeWindow> GetTimeWindows(Dictionary<IPlaybackSource, SortedSet<SourceSequence>> sequences, IDateTimeRange rangeToUpdate);

        /// <summary>
        /// Prepares the road map.
        /// </summary>
        /// <param name="rangeOfInterest">The range of interest.</param>
        /// <param name="ct">The ct.</param>
        IEnumerator<IContinuation> PrepareRoadmap(IDateTimeRange rangeOfInterest, System.Threading.CancellationToken ct);
    }
}
