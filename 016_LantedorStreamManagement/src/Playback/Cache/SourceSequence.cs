using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantedor.VideoSurveillance.Common;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Represents a sequence from a playback source.
    /// </summary>
    [DataContract]
    public sealed class SourceSequence : IBlockable<SourceSequence>
    {
        #region Properties

        [DataMember]
        public IDateTimeRange Range { get; private set; }

        [DataMember]
        public IPlaybackSource PlaybackSource { get; private set; }

        [DataMember]
        public Data.Source Source { get; private set; }

        [DataMember]
        public bool IsEncrypted { get; private set; }

        internal bool IsRestricted { get; }

        internal bool IsBeginningOfSequence { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Constructor for a file player source.
        /// A file player source has it's sequence of duration.
        /// <param name="isRestricted">This is relevant only for archiving source.</param>
        /// </summary>
        public SourceSequence(IPlaybackSource playbackSource, Data.Source source, IDateTimeRange range, bool isEncrypted = false, bool isRestricted = false) : this(playbackSource, source, isEncrypted, isRestricted)
        {
            Guard.NotNull(range, nameof(range));

            Range = new DateTimeRange(range);
            IsBeginningOfSequence = true;
        }

        /// <summary>
        /// Constructor for a live sequence from one server.
        /// A live sequence has it's sequence start after the first available archiving sequence.
        /// </summary>
        private SourceSequence(IPlaybackSource playbackSource, Data.Source source, bool isEncrypted, bool isRestricted)
        {
            Guard.NotNull(playbackSource, nameof(playbackSource));
            Guard.NotNull(source, nameof(source));

            PlaybackSource = playbackSource;
            Source = source;
            IsEncrypted = isEncrypted;
            IsRestricted = isRestricted;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        internal SourceSequence(SourceSequence copy, IDateTimeRange trimmedRange = null)
            : this(copy.PlaybackSource, copy.Source, copy.IsEncrypted, copy.IsRestricted)
        {
            // When a trimmed range is given, the range is the intersection with the original, so
            // it only starts a sequence if the trim keeps the original start time.
            Range = (trimmedRange == null) ? new DateTimeRange(copy.Range) : DateTimeRangeHelper.Intersect(copy.Range, trimmedRange);
            // Trimming away the original start makes this piece continue a sequence rather than
            // begin one, which lowers its beginning-of-sequence score.
            IsBeginningOfSequence = (copy.Range.StartTime == Range.StartTime);
        }

        #endregion

        #region Object overrides
        public override bool Equals(object obj)
        {
            var that = obj as SourceSequence;
            // Source and IsRestricted are not compared, so two sequences differing only in those
            // count as equal, and graph node lookups treat them as the same node.
            return that != null && PlaybackSource.Equals(that.PlaybackSource) && Range.Equals(that.Range) && IsEncrypted == that.IsEncrypted;
        }

        public override int GetHashCode()
        {
            return ((PlaybackSource.GetHashCode() * 678) ^ Range.GetHashCode()) * 678 ^ IsEncrypted.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("Source [{0}] with range {1} {2}", PlaybackSource, Range.ToString(true), IsEncrypted ? "(E)" : string.Empty);
        }
        #endregion

        #region Merging of multiple union of sequences

        public static List<SourceSequence> Flatten(IList<SourceSequence> sequences)
        {
            if (sequences.Count == 0)
            {
                return new List<SourceSequence>();
            }

            // Sorting by start time lets each sequence be checked against the current run alone.
            // Sequences that start at the same time keep their input order.
            var sortedSequences = sequences.OrderBy(x => x.Range.StartTime);

            var sequenceList = new List<SourceSequence>();
            // Each run starts as a copy, so extending EndTime below never changes the caller's
            // sequences.
            var currentSequence = new SourceSequence(sortedSequences.First(), null);

            foreach (var sequence in sortedSequences.Skip(1))
            {
                // Ranges that only touch (end equals start) count as overlapping and are merged
                // when compatible.
                if (currentSequence.Range.EndTime >= sequence.Range.StartTime)
                {
                    if (currentSequence.IsCompatible(sequence))
                    {
                        // The run is extended only to the later end. A sequence that lies wholly
                        // inside the run leaves it unchanged.
                        currentSequence.Range.EndTime = DateTimeHelper.Max(currentSequence.Range.EndTime, sequence.Range.EndTime);
                    }
                    else
                    {
                        // For an incompatible overlap the current run is cut at the next start, so
                        // the later sequence takes over the shared time. For example, runs
                        // 10:00-10:30 and 10:20-10:40 become 10:00-10:20 and 10:20-10:40.
                        currentSequence.Range.EndTime = DateTimeHelper.Min(currentSequence.Range.EndTime, sequence.Range.StartTime);

                        //Add an empty range does not impact Deadzone loading...
                        if (currentSequence.Range.EndTime > currentSequence.Range.StartTime) sequenceList.Add(currentSequence);
                        // The run that follows keeps its full range, even if it ends before the
                        // cut run would have ended.
                        currentSequence = new SourceSequence(sequence, null);
                    }
                }
                else //There are no overlaps in time. They can simply be added to the list.
                {
                    sequenceList.Add(currentSequence);
                    currentSequence = new SourceSequence(sequence, null);
                }
            }
            // The last open run is always added. On non-empty input the result is never empty.
            sequenceList.Add(currentSequence);
            return sequenceList;
        }

        #endregion

        #region Union with Range (optimized so that Intersection is not performed multiple times)

        /// <summary>
        /// Returns a new Playback Source Sequence but with a different union that itself
        /// with the given range. 
        /// The given range's union with itself is computed to find the new range.
        /// </summary>
        internal SourceSequence UnionWith(IDateTimeRange range)
        {
            IDateTimeRange unionRange;

            if (!DateTimeRangeHelper.TryCombine(Range, range, out unionRange))
            {
                throw new InvalidOperationException(string.Format("Cannot perform union of two ranges {0} and {1}, they are not consecutive", this, range));
            }

            // The new range would count as a fresh beginning through the public constructor, so
            // the original flag is copied back in.
            return new SourceSequence(PlaybackSource, Source, unionRange, IsEncrypted, IsRestricted) { IsBeginningOfSequence = IsBeginningOfSequence };
        }
        #endregion

        #region Combining with another source sequence

        internal bool TryCombine(SourceSequence combineWith, out SourceSequence combinedSequence)
        {
            combinedSequence = null;

            if (!IsCompatible(combineWith)) return false;

            // Union is taken as null when the ranges do not overlap, and the proximity check below
            // then gets a chance.
            var combinedRange = DateTimeRangeHelper.Union(Range, combineWith.Range);

            // Restricted (segmented) sequences must keep exact boundaries, so they never join
            // across a gap.
            if (combinedRange == null && !IsRestricted && !combineWith.IsRestricted && IsNear(combineWith.Range))
            {
                // The gap is absorbed into the result. For example, 10:00:00-10:00:10 and
                // 10:00:13-10:00:20 become 10:00:00-10:00:20.
                combinedRange = new DateTimeRange(DateTimeHelper.Min(Range.StartTime, combineWith.Range.StartTime),
                                                  DateTimeHelper.Max(Range.EndTime, combineWith.Range.EndTime));
            }

            if (combinedRange != null)
            {
                // The result is built through the public constructor, so it is always flagged as a
                // beginning of sequence.
                combinedSequence = new SourceSequence(PlaybackSource, Source, combinedRange, IsEncrypted, IsRestricted);
                return true;
            }
            return false;
        }

        /// <summary>
        /// We fudge the other range a bit to account for up to five seconds of clock drift between our servers. 
        /// </summary>
        private bool IsNear(IDateTimeRange range)
        {
            // This range is widened by 5 seconds on each side. The other range counts as near if
            // it intersects the widened one, which allows a gap of up to 5 seconds.
            var widenedRange = new DateTimeRange(Range.StartTime.AddSeconds(-5),  Range.EndTime.AddSeconds(5));
            return DateTimeRangeHelper.Intersect(widenedRange, range) != null;
        }

        internal bool IsCompatible(SourceSequence combineWith)
        {
            return  combineWith.PlaybackSource.Equals(PlaybackSource) && combineWith.Source.Equals(Source) &&
                   IsEncrypted == combineWith.IsEncrypted;
        }
        #endregion

        #region IBlockable implementation 
        bool IBlockable<SourceSequence>.IsSegmentable { get { return true; } }

        SourceSequence IBlockable<SourceSequence>.SegmentInto(IDateTimeRange segmentedRange)
        {
            // Segmented pieces are marked restricted, so later combining will not bridge
            // clock-drift gaps.
            return new SourceSequence(PlaybackSource, Source, segmentedRange, IsEncrypted, true);
        }
        #endregion

        /// <summary>
        /// Factory method that creates a live sequence from a live source with a range INCLUDING Date.Max
        /// </summary>
        public static SourceSequence CreateLiveSequence(IPlaybackSource liveSource, Data.Source source,  IDateTimeRange liveRange = null, bool isEncrypted = false)
        {
            //Live sequences. Use a null DateTimeRange to have it be from DateTime.MinValue to DateTime.MaxValue
            return new SourceSequence(liveSource, source, isEncrypted, false) { Range = liveRange ?? new DateTimeRange() };
        }
    }
}
