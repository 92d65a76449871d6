/*
 * Caches playback sequences in bins, where each bin covers one time range, and answers playback
 * queries from those bins. RefreshRangeOfInterestCallflow holds the callflow lock the whole time.
 * It drops expired bins, works out which parts of the range of interest no bin covers, and asks
 * the sequence provider for each part. It builds a bin from each answer, then either merges it
 * into a neighbouring bin or adds it to the set. GetRoadMap, the SelectSequence methods and
 * GetAllSequences only take the monitor on m_bins and choose a bin by its covered range. When the
 * provider's expiry policy reports a source change, OnSourceChanged clears or prunes bins under
 * the same monitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common;
using Enumerable = System.Linq.Enumerable;

namespace Lantedor.StreamManagement.Playback.Cache
{
    public sealed class SequenceWarehouse : IDisposable
    {
        #region Nested Types

        /// <summary>
        /// Orders bins only by the start of their covered range, so every bin in the set must have
        /// a non-null CoveredRange. Refresh discards bins whose range is null before adding them.
        /// Two bins with the same start compare equal, and SortedSet then ignores the second Add.
        /// </summary>
        private class SequenceBinComparer : IComparer<SequenceBin>
        {
            #region IComparer<SequenceBin> Members

            public int Compare(SequenceBin x, SequenceBin y)
            {
                return x.CoveredRange.StartTime.CompareTo(y.CoveredRange.StartTime);
            }

            #endregion
            internal static readonly SequenceBinComparer Instance = new SequenceBinComparer();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Kept in chronological order, so Min is the earliest bin and Max the latest. Every read
        /// and write of the set happens inside lock(m_bins).
        /// </summary>
        private readonly SortedSet<SequenceBin> m_bins;
        private readonly CacheContext m_context;
        private readonly IInstanceLogger m_logger;
        /// <summary>
        /// Serializes the callflow methods, refresh and the next-sequence search, across their
        /// yields while they wait on the provider. lock(m_bins) only guards single accesses to the
        /// set.
        /// </summary>
        private readonly CallflowLock m_modifyingSequenceBinsLock;
        private readonly ISequenceProvider m_sequenceProvider;
        /// <summary>
        /// Set first thing in Dispose so that a second call returns early. Refresh checks it under
        /// lock(m_bins) before it writes new bins.
        /// </summary>
        private bool m_isDisposed;

        #endregion

        # region [Constructors]

        public SequenceWarehouse(CacheContext context, ISequenceProvider sequenceProvider)
        {
            m_context = context;
            m_modifyingSequenceBinsLock = new CallflowLock(context.FriendlyName);
            m_sequenceProvider = sequenceProvider;
            // Matched by the unsubscribe in Dispose.
            m_sequenceProvider.ExpiryPolicy.SourceChanged += OnSourceChanged;
            m_bins = new SortedSet<SequenceBin>(SequenceBinComparer.Instance);
            m_logger = GlobalLogManager.CreateInstanceLogger(this, context.FriendlyName);
        }

        #endregion

        public void Dispose()
        {
            if (m_isDisposed)
                return;
            m_isDisposed = true;

            m_sequenceProvider.ExpiryPolicy.SourceChanged -= OnSourceChanged;
            m_logger.Dispose();

            // Each bin is disposed before the set is cleared, because the warehouse owns the bins
            // it holds.
            lock (m_bins)
            {
                foreach (SequenceBin bin in m_bins)
                    bin.Dispose();
                m_bins.Clear();
            }

            m_modifyingSequenceBinsLock.Dispose();
        }

        /// <summary>
        /// Added sources make all cached coverage incomplete, so every bin is dropped and the next
        /// refresh fetches again. For removed sources, each bin decides through InvalidateSources
        /// whether it is affected, and only bins that return true are dropped.
        /// </summary>
        void OnSourceChanged(object sender, SourceChangedEventArgs e)
        {
            lock (m_bins)
            {
                if (e.AddedSources)
                {
                    m_logger.Info?.Trace("A new source was added, clearing all bins");
                    foreach (var bin in m_bins)
                        bin.Dispose();
                    m_bins.Clear();
                }
                if (e.RemovedSources.Count > 0)
                {
                    foreach (var source in e.RemovedSources)
                        m_logger.Info?.Trace("Source [{0}]'s sequences are now considered invalid".FormatInvariant(source));
                    // Bins to drop are collected first, because removing from a SortedSet while
                    // enumerating it throws InvalidOperationException.
                    var invalidatedBins = new List<SequenceBin>();
                    foreach (var bin in m_bins)
                    {
                        if (bin.InvalidateSources(e.RemovedSources))
                            invalidatedBins.Add(bin);
                    }
                    foreach (var bin in invalidatedBins)
                    {
                        bin.Dispose();
                        m_bins.Remove(bin);
                    }
                }
            }
        }

        #region user commands

        /// <summary>
        /// Clears only each bin's roadmap; the bins and their sequences stay in the set.
        /// </summary>
        [UserCommand("Playback cache commands")]
        [DebugMethod(DisplayName = "Clear Roadmaps",
         Description = "Clears all the roadmaps in the SequenceWarehouse.")]
        public string SequenceWarehouse_ClearRoadmaps()
        {
            lock (m_bins)
            {
                foreach (var bin in m_bins)
                {
                    bin.ClearRoadmap();
                }
            }

            return "Roadmaps cleared.";
        }

        /// <summary>
        /// Drops every bin. The next refresh then finds no coverage and queries the whole range of
        /// interest again.
        /// </summary>
        [UserCommand("Playback cache commands")]
        [DebugMethod(DisplayName = "Clear Sequences",
         Description = "Clears all the sequence in the SequenceWarehouse.")]
        public string SequenceWarehouse_ClearSequences()
        {
            lock (m_bins)
            {
                foreach (var bin in m_bins)
                    bin.Dispose();
                m_bins.Clear();
            }

            return "Sequences cleared.";
        }

        [UserCommand("Playback cache commands")]
        [DebugMethod(DisplayName = "DisplayRoadmap", Description = "Display the selected data to play as decided by the SequenceWarehouse.")]
        public void DisplayRoadmap()
        {
            StringBuilder dbg = DebugMethodContext.Output;
            try
            {
                // Uses the widest possible range. Unless some bin contains MinValue, GetRoadMap
                // falls back to the earliest bin, so that bin's roadmap is what gets shown. With
                // no bins the list is empty.
                var rangeOfInterest = new DateTimeRange(DateTime.MinValue, DateTime.MaxValue);
                List<SourceSequence> roadmap = GetRoadMap(rangeOfInterest);
                dbg.AppendLine("Sequence warehouse {0} - Roadmap!", m_context.FriendlyName);
                foreach (SourceSequence sequence in roadmap)
                {
                    dbg.AppendLine("\t - {0}", sequence);
                }
                dbg.AppendLine("================================================");
            }
            catch (Exception e)
            {
                dbg.AppendFormat("Exception in DisplayRoadmap.  Description: {0}", e.Message);
            }
        }

        [UserCommand("Playback cache commands")]
        [DebugMethod(DisplayName = "DisplaySequenceWarehouse", Description = "Display data contains in the SequenceWarehouse.")]
        public void DisplaySequenceWarehouse()
        {
            StringBuilder dbg = DebugMethodContext.Output;
            try
            {
                dbg.AppendLine("Sequence warehouse {0}", m_context.FriendlyName);
                lock (m_bins)
                {
                    dbg.AppendLine("{0} Bins", m_bins.Count);
                    dbg.AppendLine("================================================");
                    int count = 1;
                    foreach (var bin in m_bins)
                    {
                        dbg.AppendFormat("Bin #{0}\r\n", count++);
                        dbg.AppendFormat(" Covered range:  {0}\r\n", bin.CoveredRange.ToString(true));
                        dbg.Append(bin.ToString(true));
                        dbg.AppendLine();
                    }
                }
                dbg.AppendLine("================================================");
            }
            catch (Exception e)
            {
                dbg.AppendFormat("Exception in DisplaySequenceWarehouse.  Description: {0}", e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Waits for the callflow lock, which can be cancelled, asks the provider for the nearest
        /// sequences, and returns the closest one through CallFlowReturn. The result is null when
        /// the provider returns nothing or when reading its result throws.
        /// </summary>
        internal IEnumerator<IContinuation> FindNextSequenceCallflow(DateTime time, bool isForward, CancellationToken ct)
        {
            using (var callflowLock = new VerboseCallflowLock(m_modifyingSequenceBinsLock, m_logger, "Finding next sequence"))
            {
                yield return callflowLock.Lock().WithCancellation(ct);
                if (ct.IsCancellationRequested)
                    yield return new CallFlowReturn(null);

                m_logger.Info?.Trace("Requesting to find the next sequence {0} current range of interest at {1}".FormatInvariant(isForward ? "after" : "before", time.ToLogTime()));

                SourceSequence nextSequence = null;

                var getNearestSequenceCallflow = Callflow.CreateContinuation(m_sequenceProvider.GetNearestSequenceCallflow(m_context.UserContext, time, isForward, ct), true);
                yield return getNearestSequenceCallflow;

                try
                {
                    // Surfaces any failure of the provider callflow. The catch below logs it, and
                    // nextSequence stays null.
                    getNearestSequenceCallflow.EndContinuation();

                    // Expects the provider result to be a List<SourceSequence>. Any other type
                    // throws InvalidCastException, which is caught below.
                    var nextSequences = (List<SourceSequence>)getNearestSequenceCallflow.Result;
                    if (nextSequences != null && nextSequences.Count > 0)
                    {
                        // Pick the closest from the sequences return. 
                        if (isForward)
                            nextSequence = nextSequences.MinBy(seq => seq.Range.StartTime);
                        else
                            nextSequence = nextSequences.MaxBy(seq => seq.Range.EndTime); // (Won't use StartTime since it's really edgy, could lead to an infinite loop). 

                        m_logger.Info?.Trace("{0} sequence found outside the range of interest: {1}".FormatInvariant(isForward ? "Next" : "Previous", nextSequence));
                    }
                    else
                    {
                        m_logger.Info?.Trace("No result provided. It is assumed that we've reached the {0} sequence. ".FormatInvariant(isForward ? "last" : "first"));
                    }
                }
                catch (Exception ex)
                {
                    m_logger.TraceWarning(ex, "Could not get the next sequence due to an unexpected exception (see details).");
                }

                yield return new CallFlowReturn(nextSequence);
            }
        }

        /// <summary>
        /// Picks the first bin whose covered range contains the start of the range of interest. If
        /// no bin does, and the range starts before the earliest bin, the earliest bin is used.
        /// Example: with bins 10:00–10:30 and 11:00–11:30, a start of 09:50 gives the first bin and
        /// a start of 10:45 gives nothing. The method returns an empty list rather than null.
        /// </summary>
        internal List<SourceSequence> GetRoadMap(IDateTimeRange rangeOfInterest)
        {
            m_logger.Info?.Trace("Requesting to get the roadmap for range of interest at {0}".FormatInvariant(rangeOfInterest));

            List<SourceSequence> roadMap = null;

            lock (m_bins)
            {
                SequenceBin bin = m_bins.FirstOrDefault(bin1 => bin1.CoveredRange.ContainsTime(rangeOfInterest.StartTime));
                if (bin != null)
                {
                    m_logger.Debug?.Trace("\tGetting the roadmap from bin {0}".FormatInvariant(bin.CoveredRange));
                    roadMap = bin.GetRoadMap(rangeOfInterest);
                }
                else
                {
                    // A start that falls in a gap between bins, or after the last bin, gets no
                    // roadmap.
                    if (m_bins.Count > 0 && rangeOfInterest.StartTime < m_bins.Min.CoveredRange.StartTime)
                    {
                        m_logger.Debug?.Trace("\tNo bin found for range of interest. Selecting first bin");
                        roadMap = m_bins.Min.GetRoadMap(rangeOfInterest);
                    }
                    else
                    {
                        m_logger.Info?.Trace("\tNo bin found for range of interest");
                    }
                }
            }

            // The detailed message joins every sequence, so its size grows with the roadmap.
            m_logger.Info?.Trace(new TraceEntry("Roadmap for {0} contains {1} sequences...".FormatInvariant(rangeOfInterest, roadMap?.Count ?? 0)).SetDetailedMessage("Roadmap is:\r\n" + (roadMap ?? Enumerable.Empty<SourceSequence>()).StringJoin("\r\n")));

            return roadMap ?? new List<SourceSequence>();
        }

        /// <summary>
        /// Fills the uncovered parts of the range of interest one provider query at a time. It then
        /// turns each answer into a bin and merges it or adds it under lock(m_bins). callFlows is
        /// filled in the same order as splittedRanges, so index i pairs each queried range with its
        /// result.
        /// </summary>
        internal IEnumerator<IContinuation> RefreshRangeOfInterestCallflow(IDateTimeRange rangeOfInterest, CancellationToken ct)
        {
            using (var callflowLock = new VerboseCallflowLock(m_modifyingSequenceBinsLock, m_logger, "Refresh range of intereset"))
            {
                yield return callflowLock.Lock().WithCancellation(ct);
                if (ct.IsCancellationRequested)
                    yield break;

                // Do a little cleanup. 
                CleanExpiredSequenceBins();

                IList<DateTimeRange> splittedRanges = DissectRangeOfInterest(rangeOfInterest);

                // Empty when existing bins already cover the range, or when the only gaps left are
                // shorter than MinimumSequenceLength.
                if (splittedRanges.Count == 0)
                {
                    m_logger.Debug?.Trace("GetSequenceListCallflow > No sequence to fetch in the range of interest {0}.".FormatInvariant(rangeOfInterest.ToString(true)));
                    yield break;
                }

                m_logger.Info?.Trace(new TraceEntry("GetSequenceListCallflow > ROI: {0}. Querying sequences for {1} distinct ranges...".FormatInvariant(rangeOfInterest.ToString(true), splittedRanges.Count)).SetDetailedMessage(splittedRanges.Select(x => x.ToString(true)).StringJoin(" | ")));

                List<CallFlowContinuation> callFlows = new List<CallFlowContinuation>();
                // The Select is lazy, so each provider callflow is created only when the loop
                // reaches it, after the previous continuation has been yielded.
                foreach (IEnumerator<IContinuation> callFlow in splittedRanges.Select(query => m_sequenceProvider.GetSequenceListCallflow(m_context.UserContext, query, ct)))
                {
                    var continuation = Callflow.CreateContinuation(callFlow, true);
                    yield return continuation;

                    if (ct.IsCancellationRequested)
                    {
                        m_logger.Debug?.Trace("GetSequenceListCallflow > Cancelled. No result provided");
                        yield return new CallFlowReturn(new List<SourceSequence>());
                    }

                    callFlows.Add(continuation);
                }
                // Checks that every gap produced a continuation, which the index pairing below
                // depends on.
                m_logger.Assert(callFlows.Count == splittedRanges.Count, "Expected {0} results. Only {1} results available.".FormatInvariant(splittedRanges.Count, callFlows.Count));

                lock (m_bins)
                {
                    if (m_isDisposed || ct.IsCancellationRequested)
                        yield return new CallFlowReturn(new List<SourceSequence>());

                    // Gathers the sources that AddSequences reports across all queried ranges; the
                    // HashSet keeps each source once.
                    HashSet<IPlaybackSource> marksForReconnection = new HashSet<IPlaybackSource>();
                    for (int i = 0; i < callFlows.Count; i++)
                    {
                        IDateTimeRange rangeQueried = splittedRanges[i];
                        CallFlowContinuation continuation = callFlows[i];
                        SequenceBin newBin;
                        try
                        {
                            // A null result, or one that is not an IList<SourceSequence>, is
                            // treated as an empty list.
                            var results = continuation.Result as IList<SourceSequence> ?? new List<SourceSequence>();
                            newBin = new SequenceBin(m_context);

                            var issues = newBin.AddSequences(rangeQueried, results, false);
                            // A bin with no covered range cannot be ordered by the comparer or
                            // found by the range lookups, so it is discarded.
                            if (newBin.CoveredRange == null)
                            {
                                // This sequence bin didn't have any sequence added (likely empty bin)...
                                newBin.Dispose();
                                continue;
                            }

                            if (issues != null)
                            {
                                foreach (IPlaybackSource source in issues)
                                    marksForReconnection.Add(source);
                            }

                            m_logger.Info?.Trace(new TraceEntry("Sequence bin created for range {0} with {1} results...".FormatInvariant(rangeQueried.ToString(true), results.Count)).SetDetailedMessage(results.StringJoin("\r\n")));
                        }
                        catch (Exception e)
                        {
                            // A failing range is only logged. The remaining ranges are still
                            // turned into bins.
                            m_logger.TraceWarning(e, "Sequence list callfow error with range {0}. See inner exception", rangeQueried.ToString(true));
                            continue;
                        }

                        // When an existing bin absorbs the new one, the new bin's object is
                        // disposed; otherwise it enters the set at the position set by its start
                        // time.
                        if (MergeToExistingBin(newBin))
                            // The bin was merged to an existing bin, Disposing...
                            newBin.Dispose();
                        else
                            m_bins.Add(newBin);
                    }
                }
            }
        }

        /// <summary>
        /// Going forward, takes the earliest bin that ends after time. Going backward, scans from
        /// the latest bin for the first one that starts before time. Example: with bins 10:00–10:30
        /// and 11:00–11:30 and a time of 10:45, forward picks the second bin and backward the
        /// first. Only the bin lookup is done under the lock; GetSequence runs after it is
        /// released.
        /// </summary>
        internal SourceSequence SelectSequence(DateTime time, bool isForward)
        {
            SequenceBin bin;
            lock (m_bins)
            {
                // The sequenceBins is ordered in chronological order of sequences.
                bin = isForward
                          ? m_bins.FirstOrDefault(bin1 => bin1.CoveredRange.EndTime > time)
                          : Enumerable.FirstOrDefault(m_bins.Reverse(), bin1 => bin1.CoveredRange.StartTime < time);
            }
            return bin?.GetSequence(time, isForward, null);
        }

        /// <summary>
        /// Chooses the bin the same way SelectSequence does, then lets that bin build the set for
        /// expectedLength. Returns null when no bin qualifies.
        /// </summary>
        internal SequenceSet SelectSequenceSet(CacheContext cacheContext, DateTime time, bool isForward, TimeSpan expectedLength)
        {
            SequenceBin bin;
            lock (m_bins)
            {
                // The sequenceBins is ordered in chronological order of sequences.
                bin = isForward
                          ? m_bins.FirstOrDefault(bin1 => bin1.CoveredRange.EndTime > time)
                          : Enumerable.FirstOrDefault(m_bins.Reverse(), bin1 => bin1.CoveredRange.StartTime < time);
            }
            if (bin == null)
            {
                m_logger.Info?.Trace("SelectSequenceSet at time {0} > No suitable sequence bin.".FormatInvariant(time.ToLogTime()));
                return null;
            }
            var result = bin.GetSequenceSet(cacheContext, time, isForward, expectedLength);
            m_logger.Info?.Trace("SelectSequenceSet at time {0} > {1}".FormatInvariant(time.ToLogTime(), result));
            return result;
        }

        /// <summary>
        /// Forward compares each bin's end with the range start, and backward compares each bin's
        /// start with the range end. A forward pick can therefore be a bin that lies entirely after
        /// the range.
        /// </summary>
        internal SequenceSet SelectSequenceSet(IDateTimeRange dateTimeRange, bool isForward)
        {
            SequenceBin bin;
            lock (m_bins)
            {
                // The sequenceBins is ordered in chronological order of sequences.
                bin = isForward
                          ? m_bins.FirstOrDefault(bin1 => bin1.CoveredRange.EndTime > dateTimeRange.StartTime)
                          : Enumerable.FirstOrDefault(m_bins.Reverse(), bin1 => bin1.CoveredRange.StartTime < dateTimeRange.EndTime);
            }
            if (bin == null)
            {
                m_logger.Info?.Trace("SelectSequenceSet for range {0} > No suitable sequence bin.".FormatInvariant(dateTimeRange));
                return null;
            }
            var result = bin.GetSequenceSet(dateTimeRange, isForward);
            m_logger.Info?.Trace("SelectSequenceSet for range {0} > {1}".FormatInvariant(dateTimeRange, result));
            return result;
        }

        /// <summary>
        /// Each bin is judged against the provider policy's SequenceLifeTime. ToArray takes a
        /// snapshot so that bins can be removed from the set inside the loop. The detail text is
        /// built only when information logging is enabled.
        /// </summary>
        private void CleanExpiredSequenceBins()
        {
            lock (m_bins)
            {
                var expiredBins = m_bins.Where(bin => bin.HasExpired(m_sequenceProvider.ExpiryPolicy.SequenceLifeTime)).ToArray();

                StringBuilder sbDetailInfo = m_logger.IsInformationEnabled ? new StringBuilder() : null;
                int count = 0;
                foreach (var expiredBin in expiredBins)
                {
                    count++;
                    sbDetailInfo?.AppendLine(expiredBin.ToString());
                    expiredBin.Dispose();
                    m_bins.Remove(expiredBin);
                }

                if (sbDetailInfo != null && count > 0)
                    m_logger.TraceInformation(new TraceEntry("CleanExpiredSequenceBins > {0} bins cleared...".FormatInvariant(count)).SetDetailedMessage(sbDetailInfo.ToString()));
            }
        }

        /// <summary>
        /// Calculates the range of times that are not covered by any sequence bin in the given <paramref name="rangeOfInterest"/>.
        /// </summary>
        private List<DateTimeRange> DissectRangeOfInterest(IDateTimeRange rangeOfInterest)
        {
            // Takes the covered range of each bin, using NearLiveAwareCoveredRange for the latest
            // bin and CoveredRange for the others. It drops zero-length ranges and returns the
            // complement of the rest within the range of interest, minus gaps shorter than
            // MinimumSequenceLength. Example: for 10:00–12:00 with bins 10:00–10:30 and
            // 11:00–11:30 and a one-minute minimum, the gaps are 10:30–11:00 and 11:30–12:00.
            lock (m_bins)
            {
                Func<SequenceBin, DateTimeRange> getRangeFunc = sbin => new DateTimeRange(sbin == m_bins.Max || m_bins.Count == 0 ? sbin.NearLiveAwareCoveredRange : sbin.CoveredRange);
                var coveredRanges = m_bins.Select(getRangeFunc);
                var nonEmptyCoveredRanges = coveredRanges.Where(coverage => coverage.SpanBetweenBoundaries != TimeSpan.Zero);
                var currentCovered = nonEmptyCoveredRanges.ToList();

                var splittedRanges = DateTimeExtensions.Complement(currentCovered, new DateTimeRange(rangeOfInterest).ObjectToList());

                splittedRanges.RemoveAll(x => x.SpanBetweenBoundaries < m_context.MinimumSequenceLength);

                return splittedRanges;
            }
        }

        /// <summary>
        /// Tries to merge the newly created bin into an existing bin.
        /// </summary>
        /// <param name="newBin">Newly create bin with sequences</param>
        /// <returns>True if the bin was merged to an existing bin... false otherwise.</returns>
        private bool MergeToExistingBin(SequenceBin newBin)
        {
            // Walks the bins in start order, and the first bin that accepts newBin becomes
            // binMergedTo. At the very next bin, the loop tries to pull that bin into binMergedTo
            // so that it bridges the gap, then stops whether or not that works. So at most two
            // existing bins join per call. Example: with A 10:00–10:30, B 11:00–11:30 and a new
            // bin 10:30–11:00, A takes the new bin, then A takes B, and B is removed and disposed.
            // The caller already holds lock(m_bins).
            SequenceBin binMergedToRemove = null;
            SequenceBin binMergedTo = null;
            foreach (var bin in m_bins)
            {
                IDateTimeRange newCoveredRange;
                // Tells TryMerge whether the bin it is called on is the latest one in the set.
                bool isLastBin = m_bins.Max == bin;

                if (binMergedTo != null)
                {
                    // This condition will be triggered for the 2nd iteration (if needed...)
                    if (!binMergedTo.TryMerge(bin, isLastBin, out newCoveredRange))
                        // Can't merge anymore...
                        break;
                    m_logger.Debug?.Trace("Newly *MERGED* bin was merged again to an existing bin {0}".FormatInvariant(newCoveredRange.ToString(true)));
                    binMergedToRemove = bin;
                    break;
                }

                // Try to merge with the newly created bin...
                if (bin.TryMerge(newBin, isLastBin, out newCoveredRange))
                {
                    m_logger.Debug?.Trace("Newly created bin was merged to existing bin {0}".FormatInvariant(newCoveredRange.ToString(true)));
                    binMergedTo = bin;
                }
            }

            // Removal waits until after the loop, because removing from the set while the foreach
            // is enumerating it would throw.
            if (binMergedToRemove != null)
            {
                m_bins.Remove(binMergedToRemove);
                binMergedToRemove.Dispose();
            }

            return binMergedTo != null;
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only in DEBUG
        /// builds. It sorts a copy of the bins by start time and warns whenever two consecutive
        /// covered ranges intersect.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateBins()
        {
            SequenceBin previousBin = null;
            var sortedBins = m_bins.OrderBy(x => x.CoveredRange.StartTime);
            foreach (var bin in sortedBins)
            {
                if ((previousBin?.CoveredRange.Intersect(bin.CoveredRange, false) != null))
                {
                    m_logger.TraceWarning(new TraceEntry("Some Sequence Bins are overlapping! '{0}' and '{1}", previousBin.CoveredRange, bin.CoveredRange)
                    {
                        DetailedMessage = m_bins.Select(x => x.CoveredRange.ToString(true)).StringJoin("\n")
                    });
                }
                previousBin = bin;
            }
        }

        /// <summary>
        /// Returns the list of sequences groups by playback source which define this <see cref="SequenceWarehouse"/>
        /// </summary>
        public Dictionary<IPlaybackSource, SortedSet<SourceSequence>> GetAllSequences()
        {
            // Merges every bin's per-source sequences into one set per source, ordered by
            // SequenceBin's comparer. A sequence that two bins hold, and that compares equal under
            // that comparer, is kept once. The dictionary is built fresh under lock(m_bins) and
            // belongs to the caller.
            var allSequences = new Dictionary<IPlaybackSource, SortedSet<SourceSequence>>();
            lock (m_bins)
            {
                foreach (var bin in m_bins)
                {
                    foreach (var kvp in bin.GetAllSequences())
                    {
                        SortedSet<SourceSequence> sourceSequences;
                        if (!allSequences.TryGetValue(kvp.Key, out sourceSequences))
                            allSequences[kvp.Key] = sourceSequences = new SortedSet<SourceSequence>(SequenceBin.SourceSequenceComparer.Instance);

                        kvp.Value.ForEach(sourceSequence => sourceSequences.Add(sourceSequence));
                    }
                }
            }
            return allSequences;
        }
    }
}
