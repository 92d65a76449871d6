using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.Utils;
using Lantedor.Diagnostics;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Stores the playback (historical) sequences used for computing the 
    /// query plan to build <see cref="PlaybackWindow"/>s
    /// </summary>
    internal sealed class SequenceBin: IDisposable
    {
        #region Inner Class

        /// <summary>
        /// Orders sequences by start time. Two sequences that share a start time or an end time
        /// compare as equal, even when their other bounds differ. A null sorts before any non-null
        /// sequence.
        /// </summary>
        internal class SourceSequenceComparer : IComparer<SourceSequence>
        {
            /// <summary>
            /// Shared single instance. The comparer keeps no state, so callers never need another
            /// one.
            /// </summary>
            internal static readonly IComparer<SourceSequence> Instance = new SourceSequenceComparer();

            private SourceSequenceComparer()
            { }
            
            public int Compare(SourceSequence x, SourceSequence y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null || y == null)
                {
                    if (x != null)
                        return 1;

                    return -1;
                }

                // Matching either bound counts as equal. Two sequences that end together but start
                // apart are therefore neither before nor after each other.
                if (x.Range.StartTime == y.Range.StartTime || x.Range.EndTime == y.Range.EndTime)
                    return 0;

                return x.Range.StartTime.CompareTo(y.Range.StartTime);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Object used to sync this instance
        /// </summary>
        private readonly object m_syncRoot = new object();

        /// <summary>
        /// Timestamp when this instance was created
        /// </summary>
        private readonly DateTime m_createdAt;

        /// <summary>
        /// The dictionary of playback sequences contained in this instance. 
        /// It is keyed by the playback source assigned to those collections.
        /// </summary>
        private readonly Dictionary<IPlaybackSource, LinkedList<SourceSequence>> m_sequences;

        /// <summary>
        /// A flag indicating if this instance is disposed or not
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Our logger
        /// </summary>
        private readonly IInstanceLogger m_logger;

        /// <summary>
        /// Builder for the roadmap
        /// </summary>
        private readonly SourceSwitchRoadmapBuilder m_roadmapBuilder;

        /// <summary>
        /// The roadmap of sequences
        /// </summary>
        private readonly Roadmap m_roadmap = new Roadmap();

        #endregion

        #region Properties

        /// <summary>
        /// Returns the bounding range covered by this instance
        /// 
        /// The returned range covers the sequences limits, since range tells us that the
        /// beginning of the range is where we can find the first sequence covering the full range.
        /// The last covered range could be less, depending if we ran in timeout or not.
        /// </summary>
        public IDateTimeRange CoveredRange { get; private set; }

        /// <summary>
        /// Returns the range in which the sequence coverage
        /// is computed while taking drifting into account
        /// </summary>
        public IDateTimeRange NearLiveAwareCoveredRange
        {
            // Gives a covered range whose end takes clock drift into account. The lock taken here
            // is m_syncRoot, the same one the other members take.
            get
            {
                lock (m_syncRoot)
                {
                    // Now in UTC
                    DateTime now = DateTime.UtcNow.Subtract(CacheConfiguration.Default.ClockDriftTolerance);
                    
                    // With no sequences the end is clamped to "now minus drift tolerance", but
                    // never below the start. For example, covered 10:00–12:00 with a drifted now
                    // of 11:00 gives 10:00–11:00. A drifted now of 09:00 gives 10:00–10:00.
                    if (m_sequences.Count == 0)
                    {
                        DateTime end = DateTimeHelper.Min(CoveredRange.EndTime, now);
                        end = DateTimeHelper.Max(CoveredRange.StartTime, end);
                        return new DateTimeRange(CoveredRange.StartTime, end);
                    }

                    // Only a range that reaches past the drifted now is adjusted. A range that
                    // ends before it is returned unchanged.
                    if (CoveredRange.EndTime >= now)
                    {
                        // Takes the smallest last-sequence end time over the sources that have at
                        // least one sequence. This is the point every such source has reached. Min
                        // throws if every list is empty.
                        var highestSeqTime = m_sequences.Values
                                                        .Where(sourceSequences => sourceSequences.Count > 0)
                                                        .Min(sourceSequences => sourceSequences.Last.Value.Range.EndTime);

                        // The end never falls below the drifted now, even when every source ends
                        // earlier.
                        DateTime end = DateTimeHelper.Max(highestSeqTime, now);
                        return new DateTimeRange(CoveredRange.StartTime, end);
                    }
                }
                
                // Also reached by falling out of the lock when the covered range ends before the
                // drifted now.
                return CoveredRange;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">The context of the cache from which this query can be made</param>
        public SequenceBin(CacheContext context)
        {
            // The creation time is the reference point for HasExpired.
            m_createdAt = TimeProvider.UtcNow();
            m_sequences = new Dictionary<IPlaybackSource, LinkedList<SourceSequence>>();
            
            // The builder is owned by this bin and is disposed with it.
            m_roadmapBuilder = new SourceSwitchRoadmapBuilder(context);

            m_logger = GlobalLogManager.CreateInstanceLogger(this, context.FriendlyName);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // This check runs outside the lock, so two concurrent calls can both reach the lock.
            // The body then runs twice and disposes the builder and logger twice.
            if (m_isDisposed)
                return;

            lock (m_syncRoot)
            {
                m_isDisposed = true;
                m_roadmapBuilder.Dispose();
                m_logger.Dispose();
            }
        }
        
        /// <summary>
        /// Invalidate the roadmap, thus forcing it to be rebuilt on sequence selection
        /// </summary>
        public void ClearRoadmap()
        {
            // Forces a full rebuild on the next lookup rather than a partial update.
            lock (m_syncRoot)
            {
                m_roadmap.SetCompletelyDirty();
            }
        }

        /// <summary>
        /// Get a copy of the sequences contained inside this bin (for debugging purposes)
        /// </summary>
        /// <returns>A list of source sequences in this bin</returns>
        public Dictionary<IPlaybackSource, LinkedList<SourceSequence>> GetAllSequences()
        {
            lock (m_syncRoot)
            {
                // Copies the dictionary only. The linked lists inside are the same instances the
                // bin keeps modifying.
                return m_sequences.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
        }

        /// <summary>
        /// Adds a range and several sequences to this bin
        /// </summary>
        /// <param name="expandedRange">The range to be added in this bin</param>
        /// <param name="sequences">Sequences that must be merged in this instance sequences</param>
        /// <param name="isNearLive">When true, the sequences bin of being updated is a near-live bin update which means the
        /// roadmap of the bin needs to be fully recalculated since near-live updates happen at the end of the bin</param>
        /// <returns>A possibly null list of sources added to this bin</returns>
        public List<IPlaybackSource> AddSequences(IDateTimeRange expandedRange, IList<SourceSequence> sequences, bool isNearLive = false)
        {
            // A null for sequences is allowed, but the range is always required because it always
            // updates CoveredRange.
            Guard.NotNull(expandedRange, nameof(expandedRange));

            lock (m_syncRoot)
            {
                List<IPlaybackSource> sourcesAdded = null;

                if (m_isDisposed)
                    throw new ObjectDisposedException(nameof(SequenceBin));

                // A null CoveredRange marks the first call. Every later call must produce a range
                // that can be combined with the current one.
                bool wasValid = CoveredRange != null;
                if (wasValid)
                {
                    IDateTimeRange combinedRange;
                    // The new range must combine with the current one, so the covered range grows
                    // without gaps. A range that cannot be combined throws, and nothing is
                    // changed.
                    if (!DateTimeRangeHelper.TryCombine(CoveredRange, expandedRange, out combinedRange))
                    {
                        throw new ArgumentException($"The newly affected does not encompass the current range. (new={expandedRange.ToString(true)},  current={CoveredRange.ToString(true)})", nameof(expandedRange));
                    }

                    m_logger.Debug?.Trace($"\tBin range expanded FROM {CoveredRange.ToString(true)} TO {combinedRange.ToString(true)}");

                    // Expand the known range
                    CoveredRange = combinedRange;
                }
                else
                {
                    m_logger.Debug?.Trace($"\tInitial range set to {expandedRange.ToString(true)}");
                    // The first range is taken as given. No dirty region is recorded because the
                    // roadmap has never been built.
                    CoveredRange = expandedRange;
                }


                // Null or empty sequences still widen CoveredRange. The method then returns null.
                if (sequences != null && sequences.Count > 0)
                {
                    // Append sequences to the bin
                    sourcesAdded = AddSequences(sequences);
                }
                else
                    m_logger.Info?.Trace("\tNothing to add in the sequence bin update.");

                // A near-live update always discards any partial dirty bookkeeping.
                if (isNearLive)
                {
                    m_logger.Debug?.Trace($"\tUpdating the near-live sequence bin, roadmap will be recomputed completely");

                    // We are appending sequence(s) to an 'infinite' bin that covers a range only growing to the right.
                    // When this is happening, it is adviced to rebuild the full roadmap since a left dirty region
                    // has probably position-sensitive nodes in the roadmap that took into account the range right end.
                    m_roadmap.SetCompletelyDirty();
                }
                else
                {
                    // The dirty region is tracked only for expansions of an existing bin whose
                    // roadmap is not already fully dirty. AddSequences(IEnumerable) may already
                    // have set it fully dirty when it found a new source.
                    if (wasValid && !m_roadmap.IsCompletelyDirty)
                    {
                        // If there is no preexisting dirty region, it means only new sequences were added
                        // We only need to extend the dirty region by the additional expandedRange
                        bool isNewDirtyRegion = !m_roadmap.HasDirtyRegion;

                        // If there was already a partial dirty region to the left/right but adding those sequences
                        // also added a new dirty region to the right/left, then we need to rebuild it fully now so
                        // we mark it as completely dirty.
                        m_roadmap.UpdateDirtyRegion(expandedRange);

                        // isNewDirtyRegion was captured before UpdateDirtyRegion ran. That lets
                        // the log tell a first expansion apart from a second expansion in the
                        // other direction, which the roadmap turns into a full rebuild.
                        if (isNewDirtyRegion)
                            m_logger.Debug?.Trace($"\tExpansion of sequence bin. Roadmap needs to be updated under {expandedRange.ToString(true)}");
                        else if (m_roadmap.IsCompletelyDirty)
                            m_logger.Debug?.Trace($"\tTwo consecutive expansions of sequence bin in different directions. Roadmap must be fully rebuilt");
                        else
                            m_logger.Debug?.Trace($"\tConsecutive expansion of sequence bin. Increasing range to {m_roadmap.PartialDirtyRegion.ToString(true)}");
                    }
                }

                // Lists only the sources that were not present before this call. It is null when
                // there were none.
                return sourcesAdded;
            }
        }

        /// <summary>
        /// Returns the roadmap - a range sorted list of sequences - grouped by time windows
        /// </summary>
        /// <param name="rangeOfInterest">The range of interest in which to build the plan</param>
        /// <returns>A read-only list of sequences</returns>
        public List<SourceSequence> GetRoadMap(IDateTimeRange rangeOfInterest)
        {
            // The result stays null when the bin has no sequences or nothing is found from the
            // start time.
            List<SourceSequence> plan = null;
            
            lock (m_syncRoot)
            {
                // Always searches forward from the start of the range of interest.
                RoadmapNode startNode = FindSequenceNode(rangeOfInterest.StartTime, true);
                if (startNode != null)
                {
                    // Walks the roadmap from the start node and stops at the first sequence
                    // starting at or after the range end. A sequence that starts exactly at the
                    // end is excluded.
                    plan = startNode.Enumerate().Select(item => item.Value).TakeWhile(sequence => sequence.Range.StartTime < rangeOfInterest.EndTime).ToList();
                }
            }

            return plan;
        }

        /// <summary>
        /// Retrieves the closest best compatible sequence on the specified playback source
        /// that starts or overlap the given play time 
        /// </summary>
        /// <param name="time">The time in this bin from which a source sequence must be found</param>
        /// <param name="isForward">When true, will look in the next sequences. Else, in the previous ones.</param>
        /// <param name="priorityPolicy">The policy for assigning a priority to a sequence. Not used currently.</param>
        /// <returns>A valid SourceSequence or null if not found</returns>
        public SourceSequence GetSequence(DateTime time, bool isForward, ITimeWindowMaker priorityPolicy = null)
        {
            lock (m_syncRoot)
            {
                // FindSequenceNode throws once the bin is disposed, and may rebuild the roadmap
                // under this lock. priorityPolicy is ignored.
                RoadmapNode node = FindSequenceNode(time, isForward);
                return node?.Value;
            }
        }

        /// <summary>
        /// Retrieves the closest best compatible sequence on the specified playback source
        /// that starts or overlap the given play time.
        /// </summary>
        /// <param name="cacheContext">The operating cache context</param>
        /// <param name="time">The time in this bin from which a source sequence must be found</param>
        /// <param name="isForward">When true, will look in the next sequences. Else, in the previous ones.</param>
        /// <param name="expectedLength">The expected time span on which the sequence set is used</param>
        /// <returns>A valid set of SourceSequence and null if not found</returns>
        public SequenceSet GetSequenceSet(CacheContext cacheContext, DateTime time, bool isForward, TimeSpan expectedLength)
        {
            lock (m_syncRoot)
            {
                RoadmapNode node = FindSequenceNode(time, isForward);
                // The expansion threshold comes from the context passed in, not from the context
                // given to the constructor.
                return node == null ? null : SequenceSet.Build(node, time, isForward, expectedLength, cacheContext.ExpansionThreshold);
            }
        }

        /// <summary>
        /// Retrieves the closest best compatible sequence on the specified playback source
        /// that starts or overlap the given play time.
        /// </summary>
        /// <param name="requestedRange">The range this bin must covered while building the desired group of sequences</param>
        /// <param name="isForward">When true, will look in the next sequences. Else, in the previous ones.</param>
        /// <returns>A valid set of SourceSequence and null if not found</returns>
        public SequenceSet GetSequenceSet(IDateTimeRange requestedRange, bool isForward)
        {
            lock (m_syncRoot)
            {
                if (m_isDisposed)
                    throw new ObjectDisposedException(nameof(SequenceBin));

                // An empty bin returns null before the roadmap is touched.
                if (m_sequences.Count == 0)
                {
                    m_logger.Info?.Trace($"No sequence available in range {CoveredRange.ToString(true)}");
                    return null;
                }

                // The roadmap must be current before searching, because FindNearest works on its
                // content as it stands.
                EnsureRoadmapUpdated();

                RoadmapNode node = m_roadmap.FindNearest(requestedRange, isForward);
                if (node == null)
                {
                    m_logger.Info?.Trace($"No sequence available in range {requestedRange.ToString(true)}");
                    return null;
                }
                // The nearest node may lie entirely outside the requested range. In that case no
                // set is built.
                if (DateTimeRangeHelper.Intersect(node.Value.Range, requestedRange) == null)
                {
                    m_logger.Info?.Trace($"Could not find a sequence inside the requested range {requestedRange.ToString(true)}");
                    return null;
                }

                SourceSequence sequence = node.Value;
                IPlaybackSource foundSequenceSource = node.Value.PlaybackSource;

                // The found node is always the first element. Later nodes are added going away
                // from it in the search direction.
                List<SourceSequence> sequences = new List<SourceSequence>() { node.Value };
                if (isForward)
                {
                    // Only the immediate previous neighbour is tested for compatibility.
                    bool expandToStart = node.Previous != null && node.Previous.Value.IsCompatible(node.Value);

                    // Keeps collecting compatible nodes until the range end is covered. The walk
                    // stops at the first incompatible node, so a set never spans a source switch.
                    while (node.Value.Range.EndTime < requestedRange.EndTime)
                    {
                        node = node.Next;

                        if (node == null || !sequence.IsCompatible(node.Value))
                            break;

                        // This could happen if we have selected a node that starts on the same clock time as the range end.
                        // The range does not cover any part of that node in that case and the node is then skipped.
                        if (node.Value.Range.StartTime < requestedRange.EndTime)
                        {
                            sequences.Add(node.Value);
                        }
                    }

                    // This is true only when the walk stopped on an incompatible node. Reaching
                    // the list end or covering the range leaves it false, unless the final node
                    // examined is incompatible.
                    bool expandFwd = node != null && !sequence.IsCompatible(node.Value);
                    
                    // The bounds clamp the requested range to the collected sequences. For
                    // example, request 10:00–11:00 with sequences 09:30–10:20 and 10:20–10:40
                    // gives 10:00–10:40.
                    DateTime intersectionStart = DateTimeHelper.Max(requestedRange.StartTime, sequences.First().Range.StartTime);
                    DateTime intersectionEnd = DateTimeHelper.Min(requestedRange.EndTime, sequences.Last().Range.EndTime);

                    return new SequenceSet(foundSequenceSource, expandToStart, expandFwd, sequences, intersectionStart, intersectionEnd);
                }
                else
                {
                    // The backward walk mirrors the forward one, with the roles of start and end
                    // swapped.
                    bool expandFwd = node.Next != null && node.Next.Value.IsCompatible(sequence);

                    while ( node.Value.Range.StartTime > requestedRange.StartTime )
                    {
                        node = node.Previous;

                        if (node == null || !sequence.IsCompatible(node.Value))
                            break;

                        // This could happen if we have selected a node that ends on the same clock time as the range start.
                        // The range does not cover any part of that node in that case and the node is then skipped.
                        if ( node.Value.Range.EndTime > requestedRange.StartTime )
                        {
                            // In this direction the list is built newest first, so
                            // sequences.First() is the latest sequence and sequences.Last() is the
                            // earliest.
                            sequences.Add(node.Value);
                        }
                    }

                    bool expandToStart = node != null && !node.Value.IsCompatible(sequence);
                    
                    // The list order is reversed here, so these bounds take the earliest
                    // sequence's start and the found sequence's end.
                    DateTime intersectionStart = DateTimeHelper.Max(requestedRange.StartTime, sequences.Last().Range.StartTime);
                    DateTime intersectionEnd = DateTimeHelper.Min(requestedRange.EndTime, sequences.First().Range.EndTime);

                    return new SequenceSet(foundSequenceSource, expandToStart, expandFwd, sequences, intersectionStart, intersectionEnd);
                }
            }
        }

        /// <summary>
        /// Returns this bin as a string. Does not include detailed information.
        /// </summary>
        /// <returns>The bin represented as a string.</returns>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Returns this bind as a string
        /// </summary>
        /// <param name="detailed">Includes detailed informations (such as sequences) when true</param>
        /// <returns>The bin represented as a string.</returns>
        public string ToString(bool detailed)
        {
            // The short form reads CoveredRange without the lock and assumes it has been set.
            // Before the first AddSequences it is null.
            if (!detailed)
                return $"Sequences covering {CoveredRange.ToString(true)}";

            StringBuilder sb = new StringBuilder();
            lock (m_syncRoot)
            {
                // AppendLine with format arguments comes from an extension method, not from
                // StringBuilder itself.
                sb.AppendLine(" Number of sources: {0}", m_sequences.Count);

                foreach (var sequence in m_sequences)
                {
                    sb.AppendLine(" Sequences for source {0} (Count:{1}):", sequence.Key, sequence.Value.Count);
                    sb.AppendLine("--------------------------------------------");

                    foreach (var sourceSequence in sequence.Value)
                    {
                        sb.AppendLine(" Range:         {0}{1}", sourceSequence.Range.ToString(true), sourceSequence.IsEncrypted ? " (E)" : string.Empty);
                    }

                    sb.AppendLine("--------------------------------------------");
                }

                sb.AppendLine();
                // Reports the roadmap as stored. It is not rebuilt here, so a partly dirty roadmap
                // is printed as it stands.
                if (m_roadmap.IsCompletelyDirty)
                {
                    sb.AppendLine("Roadmap not valid (not set or to be rebuilt)");
                }
                else
                {
                    sb.AppendLine("Roadmap:");

                    foreach (var item in m_roadmap)
                    {
                        sb.AppendLine(item.ToString());
                    }
                }
            }

            return sb.ToString();
        }

        #region Internal

        /// <summary>
        /// Evaluates whether it's time for this bin to expire or not
        /// </summary>
        /// <param name="lifeTime">The deadline</param>
        /// <returns>True if the computed date time due is exceeded</returns>
        internal bool HasExpired(TimeSpan lifeTime)
        {
            // The age is measured from construction, not from the last update. A lifetime of zero
            // counts as expired at once.
            return (TimeProvider.UtcNow() - m_createdAt) >= lifeTime;
        }

        /// <summary>
        /// Invalidates sequences for a specific list of playback sources
        /// </summary>
        /// <param name="sources">The list of playback sources to remove</param>
        /// <returns>True when the operation resulted in emptying all the collected sequences</returns>
        internal bool InvalidateSources(List<IPlaybackSource> sources)
        {
            // Every source on the same server as a given source is dropped, not only the given
            // source itself.
            lock (m_syncRoot)
            {
                foreach (var source in sources)
                {
                    // Need to materialize this before removing items from original collection
                    var affectedSources = m_sequences.Keys.Where(k => k.OnSameServer(source)).ToList();

                    foreach (var affectedSource in affectedSources)
                    {
                        m_sequences.Remove(affectedSource);

                        // Roadmap must completely re-built since it's completely riddled with holes
                        m_logger.Info?.Trace($"Source {affectedSource}'s sequence were set invalid. Force a roadmap rebuild on next sequence selection");
                        // Removing any source forces a full rebuild, since holes make a partial
                        // update unreliable.
                        m_roadmap.SetCompletelyDirty();
                    }
                }

                // Everything is wiped out
                return m_sequences.Count == 0;
            }
        }

        /// <summary>
        /// Tries merging another Sequence bin into this one
        /// </summary>
        /// <param name="newBin">The new sequence bin we want to add to this one.</param>
        /// <param name="isNearLive">When true, the sequences bin of being updated is a near-live bin update which means the
        /// roadmap of the bin needs to be fully recalculated since near-live updates happen at the end of the bin</param>
        /// <param name="previousRange">The previously covered range by this bin</param>
        /// <returns>True if it was possible to merge both bins, false otherwise.</returns>
        internal bool TryMerge(SequenceBin newBin, bool isNearLive, out IDateTimeRange previousRange)
        {
            // Merging needs the ranges to overlap or touch exactly. For example, 10:00–11:00 and
            // 11:00–12:00 merge, while a one-second gap does not. This check runs outside this
            // bin's lock and without newBin's lock.
            if (DateTimeRangeHelper.Intersect(CoveredRange, newBin.CoveredRange) != null || CoveredRange.StartTime == newBin.CoveredRange.EndTime || CoveredRange.EndTime == newBin.CoveredRange.StartTime)
            {
                // The range is copied, so the caller gets the pre-merge value even though
                // CoveredRange is replaced later.
                previousRange = new DateTimeRange(CoveredRange);

                // Flatten the sequences from the other bin
                var sequences = new List<SourceSequence>();
                // All sources from the other bin are flattened into one list. The per-source lists
                // are concatenated and are not re-sorted by time.
                foreach (var playbackCollectionSequences in newBin.m_sequences.Values)
                {
                    sequences.AddRange(playbackCollectionSequences);
                }

                m_logger.Info?.Trace(new TraceEntry($"Merging this bin ({CoveredRange.ToString(true)}) with bin ({newBin.CoveredRange.ToString(true)})...")
                    .SetDetailedMessage(newBin.ToString()));

                // Check whether we are updating the range to the left or to the right
                if (CoveredRange.StartTime > newBin.CoveredRange.StartTime)
                {
                    // When the other bin lies to the left, the whole flattened list is reversed.
                    // Within each source, later sequences are then offered first.
                    sequences.Reverse();
                }

                // The public overload is used so that CoveredRange and the dirty region are
                // updated, and the disposed check is applied.
                AddSequences(newBin.CoveredRange, sequences, isNearLive);
                return true;
            }

            previousRange = null;

            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds sequences to this instance.
        /// </summary>
        /// <param name="sequences">The collection of sequences of which each one may be used to create / be added to the collection held in this instance.</param>
        private List<IPlaybackSource> AddSequences(IEnumerable<SourceSequence> sequences)
        {
            // This stays null unless a source not yet in the dictionary shows up.
            List<IPlaybackSource> newlyCreatedGroups = null;
            foreach (var sourceSequence in sequences)
            {
                SourceSequence newSequence = sourceSequence;

                // Definitely wouldn't expect empty periods
                m_logger.Assert(newSequence.Range.SpanBetweenBoundaries != TimeSpan.Zero, "Empty sequence range is not handled");

                LinkedList<SourceSequence> sourceSequences;
                // A source that was not in the dictionary before starts a new list with this
                // sequence as its only element.
                if (!m_sequences.TryGetValue(newSequence.PlaybackSource, out sourceSequences))
                {
                    // Need to rebuild the roadmap since this source was not in the "current" bin
                    if (!m_roadmap.IsCompletelyDirty)
                    {
                        m_logger.Info?.Trace("\tNew source added. Roadmap must be rebuilt.");
                        m_roadmap.SetCompletelyDirty();
                    }
                    
                    m_logger.Debug?.Trace($"\tNew source discovered [{newSequence.PlaybackSource}]");

                    sourceSequences = new LinkedList<SourceSequence>();
                    sourceSequences.AddFirst(newSequence);
                    m_sequences.Add(newSequence.PlaybackSource, sourceSequences);

                    if (newlyCreatedGroups == null)
                        newlyCreatedGroups = new List<IPlaybackSource>();
                    newlyCreatedGroups.Add(newSequence.PlaybackSource);
                }
                else
                {
                    // Finds the last existing sequence starting at or before the new one. When
                    // there is none, the first sequence becomes the next candidate.
                    var prevSeqNode = sourceSequences.Nodes().LastOrDefault(node => node.Value.Range.StartTime <= newSequence.Range.StartTime);
                    var nextSeqNode = (prevSeqNode != null ? prevSeqNode.Next : sourceSequences.First);

                    var combinedWithAfter = false;
                    // A union is only attempted with the next sequence when it overlaps or touches
                    // the new one.
                    var nextSeqUnion = nextSeqNode != null ? DateTimeRangeHelper.Union(nextSeqNode.Value.Range, newSequence.Range) : null;
                    if (nextSeqUnion != null)
                    {
                        SourceSequence seqComb;
                        // When the two can be combined, the new sequence replaces the next one.
                        // Its combined form then goes on to be checked against the previous
                        // sequence too.
                        if (newSequence.TryCombine(nextSeqNode.Value, out seqComb))
                        {
                            combinedWithAfter = true;
                            sourceSequences.AddBefore(nextSeqNode, seqComb);
                            sourceSequences.Remove(nextSeqNode);

                            m_logger.Debug?.Trace($"\tCombined sequence source [{newSequence.Range}] with following [{nextSeqNode.Value.Range}]. New sequence is [{seqComb.Range}]");
                            newSequence = seqComb;
                        }
                        else
                        {
                            // When the two cannot be combined, only the part of the new sequence
                            // before the next one is kept. A result of two pieces, or none, is
                            // dropped with a warning.
                            IDateTimeRange[] remaining = DateTimeRangeHelper.Except(newSequence.Range, nextSeqNode.Value.Range);
                            if (remaining.Length == 1)
                            {
                                SourceSequence truncatedSeq = newSequence;
                                newSequence = new SourceSequence(truncatedSeq, remaining[0]);
                                sourceSequences.AddBefore(nextSeqNode, newSequence);

                                m_logger.Debug?.Trace($"\tTruncated new sequence {truncatedSeq}. New added sequence is [{newSequence}]");
                            }
                            else
                            {
                                m_logger.Warning?.Trace(new TraceEntry("Not adding a sequence since its end time overlap with its following sequence...")
                                    .SetDetailedMessage($"Did not add {newSequence}\r\n{sourceSequences.StringJoin("\r\n")}"));
                            }
                            // This path never checks the previous sequence, so a truncated
                            // sequence may still overlap it.
                            continue;
                        }
                    }

                    if (prevSeqNode != null)
                    {
                        SourceSequence seqComb;
                        // Combining with the previous sequence replaces that node. When the new
                        // sequence had already been merged into the next node, that combined node
                        // is replaced as well.
                        if ( prevSeqNode.Value.TryCombine( newSequence, out seqComb))
                        {
                            if (combinedWithAfter)
                                sourceSequences.Remove(prevSeqNode.Next);
                            sourceSequences.AddAfter( prevSeqNode, seqComb);
                            sourceSequences.Remove( prevSeqNode);

                            m_logger.Debug?.Trace($"\tCombined sequence source [{newSequence.Range}] with previous [{prevSeqNode.Value.Range}]. New sequence is [{seqComb.Range}]");
                            continue;
                        }
                        // Disjointed sequences are added trivially 
                        if (DateTimeRangeHelper.Union(prevSeqNode.Value.Range, newSequence.Range) == null)
                        {
                            if (!combinedWithAfter)
                            {
                                sourceSequences.AddAfter(prevSeqNode, newSequence);
                                m_logger.Debug?.Trace($"\tInserted sequence source [{newSequence.Range}] after [{prevSeqNode.Value.Range}].");
                            }
                            continue;
                        }
                        // Sometimes, we receive unsorted sequence ranges that overlap.
                        IDateTimeRange[] prevRemaining = DateTimeRangeHelper.Except(prevSeqNode.Value.Range, newSequence.Range);
                        // A previous sequence overlapping the new one is trimmed to the part left
                        // outside it, and then the new sequence is inserted after it. Two
                        // remaining pieces, or none, leave the list unchanged.
                        if (prevRemaining.Length == 1)
                        {
                            IDateTimeRange prevOriginalRange = prevSeqNode.Value.Range;
                            prevSeqNode.Value = new SourceSequence(prevSeqNode.Value, prevRemaining[0]);
                            sourceSequences.AddAfter(prevSeqNode, newSequence);

                            m_logger.Debug?.Trace($"\tTruncated previous sequence {prevOriginalRange} to {prevSeqNode.Value.Range}. New added sequence is [{newSequence}]");
                        }
                        else
                        {
                            // We should have called TryCombine in this case and it should have returned true.
                            // Instead, we don't know what to do... so we trace it
                            var message = $"We received a new sequence range {newSequence.Range} with encryption={newSequence.IsEncrypted} but we previously had {prevSeqNode.Value.Range} with encryption={prevSeqNode.Value.IsEncrypted}";
                            m_logger.Warning?.Trace(new TraceEntry(message) { DetailedMessage = $"New sequence: {newSequence}\r\nExisting sequences:\r\n\t{sourceSequences.StringJoin("\r\n\t")}" });
                        }
                    }
                    else if (!combinedWithAfter)
                    {
                        m_logger.Debug?.Trace($"\tAdded as first sequence source [{newSequence.Range}]");
                        sourceSequences.AddFirst(newSequence);
                    }
                }
            }

            return newlyCreatedGroups;
        }

        /// <summary>
        /// Builds a collection of sequences. Extra time windows are created
        /// </summary>
        /// <param name="startSequence">An optional start sequence used to expand the bin</param>
        /// <param name="endSequence">An optional end sequence used to expand the bin</param>
        /// <param name="partialUpdateRange">An optional sub-range in which we want the roadmap update to happen</param>
        private LinkedList<SourceSequence> BuildRoadmap(SourceSequence startSequence, SourceSequence endSequence, IDateTimeRange partialUpdateRange)
        {
            // The range is copied, so widening it below never changes CoveredRange or the caller's
            // range.
            IDateTimeRange range = new DateTimeRange(partialUpdateRange ?? CoveredRange);
            m_logger.Info?.Trace($"BuildRoadMap > Building the roadmap for {range.ToString(true)} using Start={startSequence} End={endSequence}");
            m_logger.Debug?.Trace(new TraceEntry($"\tBuildRoadMap > {m_sequences.Sum(group => group.Value.Count)} sequences over {m_sequences.Count} groups in bin...")
                     .SetDetailedMessage(m_sequences.Select(sg => $"{sg.Key}\r\n\t{sg.Value.StringJoin("\r\n\t")}").StringJoin("\r\n")));

            // Recalculate the start range if the start sequence we found previously is outside of the bin range
            if (startSequence != null && startSequence.Range.StartTime < range.StartTime)
                range = new DateTimeRange(startSequence.Range.StartTime, range.EndTime);
            if (endSequence != null && endSequence.Range.EndTime > range.EndTime)
                range = new DateTimeRange(range.StartTime, endSequence.Range.EndTime);

            // A time window is a range of time in which sequences are scattered.
            var timeWindowEnumerator = new TimeWindowEnumerator();
            var windows = timeWindowEnumerator.GetTimeWindows(m_sequences, range);
            // A null result from the enumerator gives an empty roadmap, and the builder is never
            // started.
            if (windows == null)
            {
                return new LinkedList<SourceSequence>();
            }

            m_logger.Debug?.Trace(new TraceEntry($"\tBuildRoadMap > {windows.Count} timeWindows received...")
                     .SetDetailedMessage(windows.Select(w => w.Range).StringJoin("\r\n")));

            m_roadmapBuilder.StartBuilding();

            // One list is reused across all windows. The builder receives the same list each time,
            // filled with new contents.
            var sortedSequences = new List<SourceSequence>(m_sequences.Count);
            foreach (var timeWindow in windows)
            {
                sortedSequences.Clear();
                sortedSequences.AddRange(timeWindow.Sequences);

                m_logger.Performance?.Trace(new TraceEntry($"\t\tBuildRoadMap > TimeWindow at {timeWindow.Range} with {sortedSequences.Count} sequences...")
                         .SetDetailedMessage(sortedSequences.StringJoin("\r\n")));

                m_roadmapBuilder.AddTimeWindow(timeWindow.Range, sortedSequences);
            }

            // The anchors are passed in so the builder can connect the rebuilt part to the
            // retained part.
            var completeRoadmap = m_roadmapBuilder.Build(startSequence, endSequence);
            m_logger.Debug?.Trace(new TraceEntry($"\tBuildRoadMap > Roadmap built with {completeRoadmap.Count} parts...")
                     .SetDetailedMessage(completeRoadmap.StringJoin("\r\n")));

            return completeRoadmap;
        }

        /// <summary>
        /// Ensures that the roadmap is updated
        /// </summary>
        private void EnsureRoadmapUpdated()
        {
            // With a single source, that source's list becomes the roadmap directly, and the dirty
            // flags are not consulted.
            if (m_sequences.Count == 1)
            {
                m_logger.Info?.Trace($"Roadmap built for a single source ({m_sequences.Keys.First()})");
                m_roadmap.SetCompleteContent(m_sequences.Values.Single());
                return;
            }

            // Nothing is rebuilt when the roadmap is clean.
            if (!m_roadmap.IsCompletelyDirty && !m_roadmap.HasDirtyRegion)
                return;

            // We have at least one dirty region. Let's rebuild from that point.
            SourceSequence leftStart = null;
            SourceSequence rightEnd = null;

            var cleanRoadmap = m_roadmap.AsSourceSequenceLinkedList();
            // The name reflects only the first use. The same region is later tested for a
            // right-side position too.
            IDateTimeRange leftDirty = m_roadmap.PartialDirtyRegion;

            // Trim the content of the not-dirty area to update so we'll be able to append at its end or in front of it 
            if (null != leftDirty && !m_roadmap.IsCompletelyDirty && cleanRoadmap.Count > 0)
            {
                // Dirty region located to the left
                if (leftDirty.StartTime > CoveredRange.StartTime)
                {
                    leftStart = FindOriginalSequence(cleanRoadmap.Last.Value);
                    // If the original sequence cannot be matched, the partial update is abandoned.
                    // With no anchors left, the code falls through to a full build.
                    if (null == leftStart)
                    {
                        cleanRoadmap.Clear();
                        leftDirty = null;
                    }
                    else
                    {
                        // Roadmap entries cut from the anchor sequence are removed. The rebuild
                        // starts again from the whole anchor.
                        while (cleanRoadmap.Last != null && leftStart.Range.ContainsRange(cleanRoadmap.Last.Value.Range))
                        {
                            cleanRoadmap.RemoveLast();
                        }
                    }
                }

                // Dirty region located to the right
                if (null != leftDirty && leftDirty.EndTime < CoveredRange.EndTime && cleanRoadmap.Count > 0)
                {
                    rightEnd = FindOriginalSequence(cleanRoadmap.First.Value);
                    if (null == rightEnd)
                    {
                        cleanRoadmap.Clear();
                    }
                    else
                    {
                        while (cleanRoadmap.First != null && rightEnd.Range.ContainsRange(cleanRoadmap.First.Value.Range))
                        {
                            cleanRoadmap.RemoveFirst();
                        }
                    }
                }
            }

            LinkedList<SourceSequence> newRoadmap;
            // Without any anchor, the whole covered range is rebuilt from scratch.
            if (leftStart == null && rightEnd == null)
            {
                // Build a full roadmap
                m_logger.Debug?.Trace("Building roadmap completely (No start nor end sequence provided).");
                newRoadmap = BuildRoadmap( null, null, null);
            }
            else
            {
                // Build a roadmap over the known known-range. We could use leftDirty/rightStart but the output will be trimed from content already
                // existing anyway.
                if (rightEnd != null)
                {
                    m_logger.Info?.Trace($"Building roadmap from left of {rightEnd}");
                    var start = BuildRoadmap(null, rightEnd, leftDirty);
                    // AddFirst puts each item at the front, so the built list is walked backwards
                    // to keep its order ahead of the clean part.
                    foreach (var item in start.Reverse())
                        cleanRoadmap.AddFirst(item);
                }
                else
                {
                    m_logger.Info?.Trace($"Appending to roadmap to {leftStart}");
                    var end = BuildRoadmap(leftStart, null, leftDirty);
                    foreach (var item in end)
                        cleanRoadmap.AddLast(item);
                }

                newRoadmap = cleanRoadmap;
            }

            m_roadmap.SetCompleteContent(newRoadmap);

            m_logger.Performance?.Trace(new TraceEntry($"Roadmap rebuilt with {newRoadmap.Count} sequences...")
                     .SetDetailedMessage(m_roadmap.StringJoin("\r\n")));
        }

        private SourceSequence FindOriginalSequence(SourceSequence roadmapSequence)
        {
            // SingleOrDefault throws if two originals of the source contain the roadmap range. The
            // indexer throws if the source has since been removed.
            return m_sequences[roadmapSequence.PlaybackSource].SingleOrDefault(original => original.Range.ContainsRange(roadmapSequence.Range));
        }

        /// <summary>
        /// Finds the roadmap node for the closest overlapping sequence
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="isForward">if set to <c>true</c> look forward from the time; otherwise look backwards.</param>
        /// <returns>The roadmap node for the closest overlapping sequence</returns>
        private RoadmapNode FindSequenceNode(DateTime time, bool isForward)
        {
            // Every lookup refuses to run after disposal, but callers must hold m_syncRoot.
            if (m_isDisposed)
                throw new ObjectDisposedException(nameof(SequenceBin));

            if (m_sequences.Count == 0)
            {
                m_logger.Info?.Trace($"No sequence available in range {CoveredRange.ToString(true)}");
                return null;
            }

            // A lookup may rebuild the roadmap, so reads can change the roadmap's state.
            EnsureRoadmapUpdated();

            return m_roadmap.FindNearest(time, isForward);
        }
        #endregion
        #endregion
    }
}
