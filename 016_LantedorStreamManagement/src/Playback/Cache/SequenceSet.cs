/*
 * Builds a playback window of consecutive roadmap sequences from one node, covering an expected
 * length from a seek time by walking forward through Next or backward through Previous. Build
 * picks the direction and returns null when the window is empty or reaches nothing past the seek
 * time. Each walk keeps taking nodes while GetMoreSequence accepts them. It trims or stretches the
 * edge sequences by comparing leftovers against the expansion threshold. The boundary flags record
 * incompatible neighbors at each edge, and Validate checks the finished window in debug builds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Class defining a set of sequences and holding evaluation about it using StreamManagement
    /// </summary>
    public class SequenceSet
    {
        /// <summary>
        /// True when the roadmap node just outside the window's start holds a sequence incompatible
        /// with the start node's; ToString shows it as '[' rather than ']'.
        /// </summary>
        public bool IsStartBoundarySourceSwitch { get; }
        public bool IsEndBoundarySourceSwitch { get; }
        /// <summary>
        /// Only this range has an internal setter; CacheQueryRange is built from it once, in the
        /// constructor.
        /// </summary>
        public PrecisionDateTimeRange DownloadQueryRange { get; internal set; }
        public IDateTimeRange CacheQueryRange { get; }
        public IPlaybackSource Source { get; }
        public List<SourceSequence> Sequences { get; }

        internal SequenceSet(IDateTimeRange range, IPlaybackSource source, List<SourceSequence> usedSequences)
            : this(source, false, false, usedSequences, range.StartTime, range.EndTime)
        {
        }

        /// <summary>
        /// Keeps the source and both flags, copies the sequences into a new List so changing this
        /// list leaves other's untouched, and replaces the range.
        /// </summary>
        internal SequenceSet(SequenceSet other, IDateTimeRange downloadQueryRange)
             : this(other.Source, other.IsStartBoundarySourceSwitch, other.IsEndBoundarySourceSwitch, new List<SourceSequence>(other.Sequences), downloadQueryRange.StartTime, downloadQueryRange.EndTime)
        {
        }

        internal SequenceSet(IPlaybackSource source, bool isStartBoundarySourceSwitch, bool isEndBoundarySourceSwitch,
            List<SourceSequence> usedSequences, DateTime downloadStartTime, DateTime downloadEndTime)
        {
            Guard.ArgumentNotNull(usedSequences, "usedSequences");

            DownloadQueryRange = new PrecisionDateTimeRange(downloadStartTime, downloadEndTime);
            CacheQueryRange = new DateTimeRange(DownloadQueryRange);
            Source = source;
            IsStartBoundarySourceSwitch = isStartBoundarySourceSwitch;
            IsEndBoundarySourceSwitch = isEndBoundarySourceSwitch;
            Sequences = usedSequences;
        }

        public override string ToString()
        {
            return string.Format("Sequence set for source {0}{1}{2} under range {3}", IsStartBoundarySourceSwitch ? '[' : ']', Source,
                IsEndBoundarySourceSwitch ? ']' : '[', DownloadQueryRange.ToString(true));
        }

        /// <summary>
        /// Only compiled into DEBUG builds; it asserts that there are no unset boundaries and no
        /// seek time outside the range.
        /// </summary>
        [Conditional("DEBUG")]
        public void Validate(bool isForward, DateTime seekTime)
        {
            StringBuilder builder = new StringBuilder();

            // Either extreme DateTime value in any boundary counts as unset.
            if (DownloadQueryRange.StartTime == DateTime.MinValue || DownloadQueryRange.StartTime == DateTime.MaxValue ||
                DownloadQueryRange.EndTime == DateTime.MinValue || DownloadQueryRange.EndTime == DateTime.MaxValue)
            {
                builder.AppendFormat("Invalid data range: {0}\r\n", DownloadQueryRange);
            }

            if (CacheQueryRange.StartTime == DateTime.MinValue || CacheQueryRange.StartTime == DateTime.MaxValue ||
               CacheQueryRange.EndTime == DateTime.MinValue || CacheQueryRange.EndTime == DateTime.MaxValue)
            {
                builder.AppendFormat("Invalid query range: {0}\r\n", CacheQueryRange);
            }

            // Matches the rejection in Build: forward windows must end strictly after the seek
            // time, and backward windows must start strictly before it.
            if (isForward && (seekTime >= DownloadQueryRange.EndTime))
            {
                builder.AppendFormat("Seek time {0} is beyond or equal to end time: {1}\r\n", seekTime.ToLogTime(),
                    CacheQueryRange.ToString(true));
            }
            else if (!isForward && (seekTime <= DownloadQueryRange.StartTime))
            {
                builder.AppendFormat("Seek time {0} is before or equal to start time: {1}\r\n", seekTime.ToLogTime(),
                    CacheQueryRange.ToString(true));
            }

            foreach (SourceSequence sourceSequence in Sequences)
            {
                if (sourceSequence.Range.StartTime == DateTime.MinValue || sourceSequence.Range.StartTime == DateTime.MaxValue ||
                    sourceSequence.Range.EndTime == DateTime.MinValue || sourceSequence.Range.EndTime == DateTime.MaxValue)
                {
                    builder.AppendFormat("Invalid sequence range {0}\r\n", sourceSequence);
                }
            }

            // All findings are gathered first, so one assertion reports every problem at once.
            Debug.Assert(builder.Length == 0, builder.ToString());
        }

        /// <summary>
        /// Static method in charge of building sequence set
        /// </summary>
        /// <param name="node">Roadmap node to use</param>
        /// <param name="seekTime">Seek time to use</param>
        /// <param name="isForward">True for navigating forwards. False for backwards.</param>
        /// <param name="expectedLength">Total expected length of the collection of sequences</param>
        /// <param name="expansionThreshold">Once the search hits a sequence boundary - further iteration may take place to land at
        /// traditional sequence. Iteration may extend the result by a time span defined by the expansion threshold.</param>
        internal static SequenceSet Build(RoadmapNode node, DateTime seekTime, bool isForward, 
            TimeSpan expectedLength, TimeSpan expansionThreshold)
        {
            SequenceSet sequenceSet = isForward
                ? SequenceSet.FindExpectedEndTime(seekTime, node, expectedLength, expansionThreshold)
                : SequenceSet.FindExpectedStartTime(seekTime, node, expectedLength, expansionThreshold);

            // Rejects a window with zero span between its boundaries, or one that gives nothing
            // past the seek time in the travel direction; for example, a forward window ending
            // exactly at the seek time returns null.
            return sequenceSet.CacheQueryRange.SpanBetweenBoundaries == TimeSpan.Zero || (isForward && seekTime >= sequenceSet.CacheQueryRange.EndTime) || (!isForward && seekTime <= sequenceSet.CacheQueryRange.StartTime) ? null : sequenceSet;
        }

        static SequenceSet FindExpectedEndTime(DateTime seekTime, RoadmapNode originalNode, TimeSpan expectedLength, TimeSpan expansionThreshold)
        {
            // Filled in visit order, which for this forward walk is chronological.
            List<SourceSequence> usedSequence = new List<SourceSequence>();

            TimeSpan actualLength = TimeSpan.Zero;
            RoadmapNode current = originalNode;
            DateTime downloadStartTime = DateTime.MinValue;
            DateTime downloadEndTime;

            do
            {
                SourceSequence sequence = current.Value;
                DateTime startTime = sequence.Range.StartTime;
                DateTime endTime = sequence.Range.EndTime;

                // Align the sequence's start time with the seek time
                if (usedSequence.Count == 0)
                {
                    // Only the first sequence is aligned. With expected 30 min, threshold 5 min
                    // and a sequence 10:00-11:00, seek 10:10 trims the start to 10:10. Seek 10:02
                    // keeps 10:00 and raises expectedLength to 32 min, so 30 min after the seek
                    // are still covered. A seek before the sequence start changes nothing.
                    if (seekTime > startTime)
                    {
                        if (seekTime - startTime >= expansionThreshold)
                        {
                            startTime = seekTime;
                        }
                        else
                        {
                            expectedLength += seekTime - startTime;
                        }
                    }
                    downloadStartTime = startTime;
                }

                // Update segment's length
                if ((actualLength + (endTime - startTime)) >= expectedLength)
                {
                    // Cuts the end to supply exactly the remaining length, so in the 10:02 case it
                    // becomes 10:32. A sequence ending 10:34 would be kept whole instead, because
                    // its 2 min tail is under the threshold; actualLength then exceeds
                    // expectedLength.
                    endTime = startTime.Add(expectedLength - actualLength);

                    if (sequence.Range.EndTime - endTime < expansionThreshold)
                    {
                        // Force extend end time of current sequence
                        endTime = sequence.Range.EndTime;
                    }
                }

                // Adds the possibly trimmed span; reaching expectedLength here is what makes
                // GetMoreSequence stop.
                actualLength += (endTime - startTime);

                usedSequence.Add(sequence);
                // Updated on every pass, so it ends as the last used sequence's possibly trimmed
                // end.
                downloadEndTime = endTime;
                current = current.Next;
            }
            while (GetMoreSequence(expectedLength, current, originalNode, actualLength));

            // The start flag looks at the node before originalNode, because a forward window
            // begins there. The end flag looks at the first node not taken, and is false when the
            // walk ran off the roadmap.
            bool isStartBoundarySwitch = originalNode.Previous != null && !originalNode.Previous.Value.IsCompatible(originalNode.Value);
            bool isEndBoundarySwitch = current != null && !current.Value.IsCompatible(originalNode.Value);

            return new SequenceSet(originalNode.Value.PlaybackSource, isStartBoundarySwitch, isEndBoundarySwitch, usedSequence, downloadStartTime, downloadEndTime);
        }

        /// <summary>
        /// Every candidate is compared with originalNode, not with the previously taken node. The
        /// loops call this only after their body, so originalNode itself is used even when
        /// restricted.
        /// </summary>
        static bool GetMoreSequence(TimeSpan expectedLength, RoadmapNode node, RoadmapNode originalNode, TimeSpan actualLength)
        {
            return node != null
                // Same playback source
                && node.Value.PlaybackSource.Equals(originalNode.Value.PlaybackSource)
                // Same data source
                && node.Value.Source.Equals(originalNode.Value.Source)
                // Same encryption settings
                && (node.Value.IsEncrypted == originalNode.Value.IsEncrypted)
                // Not restricted media
                && !node.Value.IsRestricted
                // Not reached the expected length
                && (actualLength < expectedLength);
        }

        /// <summary>
        /// Mirror of FindExpectedEndTime walking backward through Previous. The first sequence's
        /// end is aligned to the seek time, and later sequences are trimmed at their start.
        /// </summary>
        static SequenceSet FindExpectedStartTime(DateTime seekTime, RoadmapNode originalNode, TimeSpan expectedLength, TimeSpan expansionThreshold)
        {
            List<SourceSequence> usedSequences = new List<SourceSequence>();

            TimeSpan actualLength = TimeSpan.Zero;
            RoadmapNode current = originalNode;
            DateTime downloadStartTime;
            DateTime downloadEndTime = DateTime.MinValue;

            do
            {
                SourceSequence sequence = current.Value;
                DateTime startTime = sequence.Range.StartTime;
                DateTime endTime = sequence.Range.EndTime;

                // Align the sequence's end time with the seek time
                if (usedSequences.Count == 0)
                {
                    // With expected 30 min, threshold 5 min and a sequence 10:00-11:00, seek 10:50
                    // cuts the end to 10:50. Seek 10:58 keeps 11:00 and raises expectedLength to
                    // 32 min.
                    if (seekTime < endTime)
                    {
                        if (endTime - seekTime >= expansionThreshold)
                        {
                            endTime = seekTime;
                        }
                        else
                        {
                            expectedLength += endTime - seekTime;
                        }
                    }
                    downloadEndTime = endTime;
                }

                // Update segment's length
                if ((actualLength + (endTime - startTime)) >= expectedLength)
                {
                    // Continuing seek 10:50 with nothing taken yet, the start becomes 10:50 - 30
                    // min = 10:20. A start within 5 min of the sequence's own start snaps back to
                    // it.
                    startTime = endTime.Subtract(expectedLength - actualLength);

                    if (startTime - sequence.Range.StartTime < expansionThreshold)
                    {
                        // Force extend start time of current sequence
                        startTime = sequence.Range.StartTime;
                    }
                }

                actualLength += (endTime - startTime);

                // Inserting at the front keeps Sequences in chronological order even though the
                // walk goes backward.
                usedSequences.Insert(0, sequence);
                downloadStartTime = startTime;
                current = current.Previous;
            }
            while (GetMoreSequence(expectedLength, current, originalNode, actualLength));

            // Mirrored flags: the start flag checks the first node not taken. The end flag checks
            // the node after originalNode, since a backward window ends there.
            bool isStartBoundarySwitch = current != null && !current.Value.IsCompatible(originalNode.Value);
            bool isEndBoundarySwitch = originalNode.Next != null && !originalNode.Next.Value.IsCompatible(originalNode.Value);

            return new SequenceSet(originalNode.Value.PlaybackSource, isStartBoundarySwitch, isEndBoundarySwitch, usedSequences, downloadStartTime, downloadEndTime);
        }
    }
}
