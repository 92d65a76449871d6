using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Concurrency;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Builds timewindows used to split requests.
    /// </summary>
    internal sealed class TimeWindowEnumerator
    {
        #region Fields

        private Dictionary<IPlaybackSource, LinkedListNode<SourceSequence>> m_sortedSequencesBySource;
        private IDateTimeRange m_rangeToUpdate;


        #endregion Fields

        #region Time windows
        public List<TimeWindow> GetTimeWindows(Dictionary<IPlaybackSource, LinkedList<SourceSequence>> sequences, IDateTimeRange rangeToUpdate)
        {
            Guard.ArgumentNotNull(sequences, "sequences");
            Guard.ArgumentNotNull(rangeToUpdate, "rangeToUpdate");

            // Copies each source's list so the enumerator walks its own nodes; the caller's lists
            // are never modified. A source with an empty list yields a null First node.
            m_sortedSequencesBySource = sequences.ToDictionary(k => k.Key, v => new LinkedList<SourceSequence>(v.Value).First);
            m_rangeToUpdate = rangeToUpdate;

            // foreach playback source
            foreach (var playbackSource in m_sortedSequencesBySource.Keys.ToArray())
            {
                // Loop while sequences don't contain the updaterange
                m_sortedSequencesBySource[playbackSource] =
                    m_sortedSequencesBySource[playbackSource]?.List.Nodes()
                        .SkipWhile(sequence => sequence.Value.Range.EndTime <= m_rangeToUpdate.StartTime)
                        .FirstOrDefault();
                
                // Sources with no sequence ending after the range start are dropped, so every
                // remaining value is a non-null node.
                if (m_sortedSequencesBySource[playbackSource] == null)
                    m_sortedSequencesBySource.Remove(playbackSource);
            }

            // Requires each source's list to be sorted by time; the cursors only move forward.
            return Build();
        }
        #endregion

        #region PrepareRoadMap

        /// <summary>
        /// This maker needs no roadmap, so the callflow completes immediately.
        /// </summary>
        public IEnumerator<IContinuation> PrepareRoadmap(IDateTimeRange rangeOfInterest, System.Threading.CancellationToken ct)
        {
            // No roadmap needed.
            yield break;
        }
        #endregion

        #region Callflow

        private List<TimeWindow> Build()
        {
            var timeWindows = new List<TimeWindow>();

            // With no source left, no window is produced, even when the range to update is not
            // empty.
            if (!m_sortedSequencesBySource.Values.Any())
                return timeWindows;

            // Starts at the later of the range start and the earliest sequence start, so a leading
            // gap before all recordings yields no window.
            var currentTime =
                DateTimeHelper.Max(
                    m_rangeToUpdate.StartTime,
                    m_sortedSequencesBySource.Values.Min(seq => seq.Value.Range.StartTime));

            // Each pass ends at the next boundary or at the range end, so currentTime strictly
            // increases and the loop ends at the range end.
            while (currentTime < m_rangeToUpdate.EndTime)
            {
                var startWindow = currentTime;
                var next = FindNextTimeOfInterest(currentTime);

                // A null next means no sequence ends after currentTime, so the window runs to the
                // range end.
                DateTimeRange timeWindow = new DateTimeRange(startWindow, next ?? m_rangeToUpdate.EndTime);

                // Instantiate a list containing all sequences in this range
                var allSequences = m_sortedSequencesBySource.Values
                    .Where(node => DateTimeRangeHelper.Intersect(timeWindow, node.Value.Range, false) != null)
                    .Select(node => new SourceSequence(node.Value, timeWindow))
                    .ToList();

                // An empty window with no earlier window is simply skipped; one after a window is
                // merged into it.
                if (allSequences.Count > 0)
                {
                    timeWindows.Add(new TimeWindow(timeWindow, allSequences));
                }
                else if (timeWindows.Count > 0)
                {
                    // No sequence here: extend the previous window over this gap
                    timeWindows.Last().Expand(timeWindow.EndTime);
                }

                // Update the enumerators
                Progress(timeWindow.EndTime);

                // Register where we will start next
                currentTime = timeWindow.EndTime;
            }

            return timeWindows;
        }

        /// <summary>
        /// Advances every source whose current sequence ends by nextTime; a source with no next
        /// sequence is removed. ToList lets entries change during the loop.
        /// </summary>
        private void Progress(DateTime nextTime)
        {
            foreach (var pair in m_sortedSequencesBySource.ToList())
            {
                var playbacksource = pair.Key;
                var sequenceNode = pair.Value;

                if (sequenceNode.Value.Range.EndTime <= nextTime)
                { 
                    // Move to next sequence, or remove this playback source if we are done with it
                    if (sequenceNode.Next != null)
                        m_sortedSequencesBySource[playbacksource] = sequenceNode.Next;
                    else
                        m_sortedSequencesBySource.Remove(playbacksource);
                }
            }
        }

        /// <summary>
        /// Example: sequences 10:00-10:05 and 10:02-10:08, current 10:00: candidates are 10:05 and
        /// 10:02, so the next boundary is 10:02.
        /// </summary>
        private DateTime? FindNextTimeOfInterest(DateTime timeWindowStart)
        {
            // Time when we have to get the next window...
            // - Min end of sequence for a sequence having a start below current time
            // - Min start of sequence for a sequence having a start above current time
            // - timwewindow end (max of all end of sequence)
            var next =
                m_sortedSequencesBySource.Values
                .Where(sequence => sequence.Value.Range.EndTime > timeWindowStart)
                .Select(sequence => (DateTime?)(sequence.Value.Range.StartTime > timeWindowStart ? sequence.Value.Range.StartTime : sequence.Value.Range.EndTime))
                .DefaultIfEmpty() // end up with (DateTime?)null if this source has no sequence after window start
                .Min(); // then select the min of all sources. Note that this returns null if all sources supplied null.

            // Prevent this from going above range end, because we can never get frames outside that range
            if (next.HasValue)
                next = DateTimeHelper.Min(next.Value, m_rangeToUpdate.EndTime);

            // Null only when no remaining sequence ends after the window start.
            return next;
        }
        #endregion
    }
}
