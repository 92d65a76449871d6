using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Utils;


namespace Lantedor.StreamManagement.Playback.Managers
{
    /// <summary>
    /// Indexed cache storing sequences of data by range.  When new data is received, it is checked against the existing data
    /// for overlaps and handling of source switches.
    /// </summary>
    internal class PlaybackSequenceListCache<TLocation> : IDisposable where TLocation : class
    {
        public const int DefaultMinimumSequenceLengthInMilliseconds = 2000;
        public const int DefaultMillisecondsToIgnoreOverlap = 5000;
        public const int DefaultMillisecondsToIgnoreOverlapForDiscarding = 3000;
        private readonly string m_friendlyName;
        private readonly static DateTimeRangeComparer s_dateTimeRangeComparer = new DateTimeRangeComparer();
        private DateTimeRange m_currentDataRange;
        private SortedDictionary<Sequence, PlaybackSource<TLocation>> m_currentResultsSet;
        private bool m_isDisposed;

        internal int MinimumSequenceLengthInMilliseconds
        {
            get; set;
        }

        internal int MillisecondsToIgnoreOverlap
        {
            get; set;
        }

        internal int MillisecondsToIgnoreOverlapForDiscarding
        {
            get; set;
        }

        private LinkedList<PlaybackSourceSwitch<TLocation>> m_archiversSwitchList = new LinkedList<PlaybackSourceSwitch<TLocation>>();
        public LinkedList<PlaybackSourceSwitch<TLocation>> ArchiverSwitchInfos
        {
            get
            {
                return new LinkedList<PlaybackSourceSwitch<TLocation>>(m_archiversSwitchList);
            }
        }

        public IDateTimeRange CurrentDataRange
        {
            get
            {
                return new DateTimeRange(m_currentDataRange);
            }
        }

        public SortedDictionary<Sequence, PlaybackSource<TLocation>> SequencesBySource
        {
            get
            {
                return m_currentResultsSet;
            }
        }

        private ILogger Logger { get; set; }

        public object SequencesBySourceSyncLock
        {
            get; private set;
        }

        public PlaybackSequenceListCache(string friendlyName)
        {
            SequencesBySourceSyncLock = new object();
            MillisecondsToIgnoreOverlap = DefaultMillisecondsToIgnoreOverlap;
            MillisecondsToIgnoreOverlapForDiscarding = DefaultMillisecondsToIgnoreOverlapForDiscarding;
            MinimumSequenceLengthInMilliseconds = DefaultMinimumSequenceLengthInMilliseconds;
            m_friendlyName = friendlyName;
            Logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);
            Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    Logger.Dispose();
                }
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Clear.
        /// </summary>
        public void Clear()
        {
            m_currentDataRange = new DateTimeRange();
            lock (SequencesBySourceSyncLock)
            {
                m_currentResultsSet = new SortedDictionary<Sequence, PlaybackSource<TLocation>>(s_dateTimeRangeComparer);
            }
        }

        /// <summary>
        /// Gets the most optimal sequence range request from the cache given a user requested range.
        /// </summary>
        /// <param name="initialRequest"></param>
        /// <returns></returns>
        public List<SequenceRangeRequest> GetOptimizedRangeToGet(IDateTimeRange initialRequest)
        {
            bool clearRequestCacheOnCompleted = false;

            Logger.TraceInformation("GetOptimizedRangeToGet BEGIN>> Initial request is : {0}", initialRequest.ToString(true));

            List<SequenceRangeRequest> rangesToGet = new List<SequenceRangeRequest>();
            SequenceRangeRequest request = null;

            //No Optimization necessary.

            if (m_currentDataRange.StartTime == DateTime.MinValue || m_currentDataRange.EndTime == DateTime.MinValue)
            {
                rangesToGet.Add(new SequenceRangeRequest(initialRequest));
                Logger.TraceInformation("GetOptimizedRangeToGet>> Modified request is : {0}", rangesToGet[0].ToString(true));
                return rangesToGet;
            }

            //Ignore requests that are contained within our current range.
            if (m_currentDataRange.StartTime <= initialRequest.StartTime && m_currentDataRange.EndTime >= initialRequest.EndTime)
            {
                Logger.TraceInformation("GetOptimizedRangeToGet>> Ignore request, data is already retrieved.");
                return rangesToGet;
            }

            if (m_currentDataRange.StartTime <= initialRequest.StartTime
                && m_currentDataRange.EndTime <= initialRequest.EndTime)
            {
                request = new SequenceRangeRequest(new DateTimeRange(m_currentDataRange.EndTime, initialRequest.EndTime));
            }
            else if (m_currentDataRange.StartTime >= initialRequest.StartTime
                && m_currentDataRange.EndTime >= initialRequest.EndTime)
            {
               if ((m_currentDataRange.StartTime - initialRequest.StartTime).TotalHours < 1)
               {
                   //Grab the entire hour for caching to avoid making numerous requests to the services which is far more expensive.
                   request = new SequenceRangeRequest(new DateTimeRange(m_currentDataRange.StartTime - TimeSpan.FromHours(1),
                                                                        m_currentDataRange.StartTime));
               }
               else
               {
                   request = new SequenceRangeRequest(initialRequest);
                   request.ClearCacheOnRequestCompleted = true;
                   clearRequestCacheOnCompleted = true;
               }
            }
            else if (m_currentDataRange.StartTime > initialRequest.EndTime)
            {
                request = new SequenceRangeRequest(initialRequest);
                request.ClearCacheOnRequestCompleted = true;
                clearRequestCacheOnCompleted = true;
            }
            else if (m_currentDataRange.EndTime < initialRequest.StartTime)
            {
                request = new SequenceRangeRequest(initialRequest);
                request.ClearCacheOnRequestCompleted = true;
                clearRequestCacheOnCompleted = true;
            }
            else if (m_currentDataRange.StartTime > initialRequest.StartTime
                     && m_currentDataRange.EndTime < initialRequest.EndTime)
            {
                request = new SequenceRangeRequest(initialRequest);
                request.ClearCacheOnRequestCompleted = true;
                clearRequestCacheOnCompleted = true;
            }

            if (clearRequestCacheOnCompleted)
            {
                m_currentDataRange = new DateTimeRange(DateTime.MinValue, DateTime.MinValue);
            }

            request = request ?? new SequenceRangeRequest(initialRequest);
            rangesToGet.Add(request);
           
            Logger.TraceInformation("GetOptimizedRangeToGet END>> Modified request is : {0}", rangesToGet[0].ToString(true));
            return rangesToGet;
        }

        public void ProcessNewData(Dictionary<PlaybackSource<TLocation>, List<Sequence>> results, IDateTimeRange associatedRequestRange)
        {
            Logger.TraceInformation("ProcessNewData BEGIN>> Processing results for request with range : {0}", 
                associatedRequestRange.ToString(true));

            //With multiple requests, the archiver is capable of returning the same sequence in multiple requests.
            //In that scenario, a new sequence entry is added to the cache with a duration of 0 since there is no overlap.
            //We need to ensure we trim the results to avoid adding 0 length sequences from overlapping results.

            var archiveUris = results.Keys.ToList();

            const int ignoreLastCompleteArchiveResultsSet = 1;
            for (int i = 0; i < results.Count - ignoreLastCompleteArchiveResultsSet; i++)
            {
                var resultsToBeTrimmed = results[archiveUris[i]].Cast<IDateTimeRange>().ToList();
                var resultsTrimmed = results[archiveUris[i + 1]].Cast<IDateTimeRange>().ToList();

                var inverse = DateTimeRangeHelper.TrimListWithMasksInverted(resultsTrimmed, resultsToBeTrimmed);
                List<Sequence> filteredList = new List<Sequence>();
                foreach (var trim in inverse)
                {
                    var originalSequence = results[archiveUris[i + 1]].FirstOrDefault(x => x.StartTime <= trim.StartTime && x.EndTime >= trim.StartTime);
                    if (originalSequence != null)
                    {
                        var filteredSequence = new Sequence(originalSequence);
                        filteredSequence.StartTime = trim.StartTime;
                        filteredSequence.EndTime = trim.EndTime;
                        filteredList.Add(filteredSequence);
                    }
                }

                results[archiveUris[i+1]] = filteredList;
            }

            lock (SequencesBySourceSyncLock)
            {
                //We want to process our results in reverse to ensure we process the entries from the most recent ones and work our way
                //towards the oldest ones.  The reason for this is because a lot of logic relies on the most recent ones and should we need to
                //make adjustments to previously retrieved sequences (ex: we detected an overlap meaning the previous sequence needs to be extended up to a certain
                //timestamp based on the new information) we don't want to invalidate a sequence range we previously added to the cache to avoid the need to potentially
                //go back into the LL and results set and dirty the indexes again.  It is simply more efficient to do it in this fashion and to avoid the problem altogether.

                SortedDictionary<Sequence, PlaybackSource<TLocation>> reversedResults;
                if (m_currentResultsSet == null || m_currentResultsSet.Count == 0)
                {
                    reversedResults = new SortedDictionary<Sequence, PlaybackSource<TLocation>>(new DateTimeRangeReverseComparer());
                }
                else
                {
                    reversedResults = new SortedDictionary<Sequence, PlaybackSource<TLocation>>(m_currentResultsSet, new DateTimeRangeReverseComparer());
                }

                foreach (var resultSet in results.Keys)
                {
                    var resultList = new List<Sequence>(results[resultSet]);
                    resultList.Sort(DateTimeRange.DateTimeRangeComparison);//will sort ascending.
                    foreach (var sequence in resultList)
                    {
                        CheckOverlapAndAddSequence(sequence, resultSet, reversedResults);
                    }
                }

                CleanUpCacheIfResultsFromUriAreMissing(results);

                //Adjust our CurrentDataRange
                if (m_currentDataRange.StartTime == DateTime.MinValue && m_currentDataRange.EndTime == DateTime.MinValue)
                {
                    if (m_currentResultsSet.Count > 0)
                    {
                        if (associatedRequestRange.StartTime == DateTime.MinValue)
                        {
                            m_currentDataRange = new DateTimeRange(FindFirstTime(), FindLatestTime());
                        }
                        else
                        {
                            m_currentDataRange = new DateTimeRange(associatedRequestRange.StartTime, FindLatestTime());
                        }
                    }   
                }
                else
                {
                    if (associatedRequestRange.StartTime < m_currentDataRange.StartTime)
                    {
                        if (associatedRequestRange.StartTime == DateTime.MinValue)
                        {
                            m_currentDataRange.StartTime = FindFirstTime();
                        }
                        else
                        {
                            m_currentDataRange.StartTime = associatedRequestRange.StartTime;
                        }
                    }

                    if (associatedRequestRange.EndTime > m_currentDataRange.EndTime)
                    {
                        m_currentDataRange.EndTime = FindLatestTime();
                    }
                }

                ProcessDataForArchiverSwitchList();
            }

            Logger.TraceInformation("ProcessNewData END>> Processing is done. New data range : {0}", m_currentDataRange.ToString(true));
        }

        [UserCommand("Media player commands")]
        [DebugMethod]
        internal string ListArchiverSwitchesForPlaybackSequences()
        {
            var sb = new StringBuilder();
            sb.AppendLine("--------------------------------------------------------");
            sb.AppendFormat("Current archiver switch nodes for camera: {0}: \r\n", m_friendlyName);
            sb.AppendLine("--------------------------------------------------------");

            foreach (var switchInfo in m_archiversSwitchList)
            {
                sb.AppendLine(switchInfo.ToString());
                sb.AppendLine("------");
            }
            return sb.ToString();
        }

        [UserCommand("Media player commands")]
        [DebugMethod]
        internal string ListAllPlaybackSequences()
        {
            var sb = new StringBuilder();
            sb.AppendLine("--------------------------------------------------------");
            sb.AppendFormat("Playback sequence list retrieved for camera \"{0}\"\r\n", m_friendlyName);
            sb.AppendLine("--------------------------------------------------------");

            KeyValuePair<Sequence, PlaybackSource<TLocation>>[] snapshot;
            lock (SequencesBySourceSyncLock)
            {
                snapshot = SequencesBySource.ToArray();
            }

            foreach (var kvp in snapshot)
            {
                string locationString;
                try
                {
                    var builder = Net.Streaming.FusionStreamUriBuilder.Create(kvp.Value.Location.ToString());
                    locationString = builder.Build().StreamOwner.ToString();
                }
                catch (Exception)
                {
                    locationString = kvp.Value.Location.ToString();
                }

                sb.AppendFormat("Range: {0}, Archiver: {1}\r\n", kvp.Key.ToString(true), locationString);
            }
            sb.AppendLine("--------------------------------------------------------");

            return sb.ToString();
        }

        private static bool AlmostEqualOrEqual(DateTime firstDate, DateTime secondDate, int millisecondsToIgnoreOverlap)
        {
            if (TimeHelper.AbsoluteValue(firstDate - secondDate).TotalMilliseconds <= millisecondsToIgnoreOverlap)
            {
                return true;
            }

            return false;
        }

        private static bool AllowSequenceMerge(Sequence seq1, Sequence seq2)
        {
            if (seq1.Encrypted != seq2.Encrypted)
            {
                return false;
            }

            return !(seq1.SequenceSourceType == SequenceSourceType.Unit && seq2.SequenceSourceType == SequenceSourceType.Unit &&
                                                seq1.UniqueSource.UsageGuid != seq2.UniqueSource.UsageGuid);
        }

        private void CheckOverlapAndAddSequence(Sequence sequence, PlaybackSource<TLocation> retrievedFrom, SortedDictionary<Sequence, PlaybackSource<TLocation>> reversedResults)
        {
            Logger.TraceInformation("Retrieved entry: {0}, From Url: {1}", sequence.ToString(true), retrievedFrom);

            foreach (KeyValuePair<Sequence, PlaybackSource<TLocation>> resultInCurrentResultsSet in reversedResults)
            {
                //Make sure this entry is contained within our current in our range.  In that case, it should be discarded since the archiver is sending back the same sequence multiple times.
                //We wan't to avoid duplicates as much as possible.

                if (AlmostEqualOrEqual(sequence.StartTime, resultInCurrentResultsSet.Key.StartTime, MillisecondsToIgnoreOverlapForDiscarding) 
                    && AlmostEqualOrEqual(sequence.EndTime, resultInCurrentResultsSet.Key.EndTime, MillisecondsToIgnoreOverlapForDiscarding))
                {
                    Logger.TraceInformation("\tDiscarding entry, already contained in the current ranges.");
                    return;
                }

                if (retrievedFrom.Equals(resultInCurrentResultsSet.Value))
                {
                    //Make sure the sequence is compatible with the one we are comparing against.  If they are incompatible, don't update or overlap
                    //End boundary check
                    if (AlmostEqualOrEqual(sequence.StartTime, resultInCurrentResultsSet.Key.EndTime, MillisecondsToIgnoreOverlap) 
                        && AllowSequenceMerge(sequence, resultInCurrentResultsSet.Key))
                    {
                        DateTimeRange oldRange = new DateTimeRange(resultInCurrentResultsSet.Key);//Used for tracing.
                        resultInCurrentResultsSet.Key.EndTime = sequence.EndTime; //Problem here if you have multiple entries with the same start time. But who does that in a real scenario?
                        Logger.TraceInformation("\tModified end time of existing entry: {0}, to: {1}", oldRange.ToString(true), resultInCurrentResultsSet.Key.ToString(true));
                        return;
                    }
                    //Start boundary check
                    else if (AlmostEqualOrEqual(sequence.EndTime, resultInCurrentResultsSet.Key.StartTime, MillisecondsToIgnoreOverlap)
                             && AllowSequenceMerge(sequence, resultInCurrentResultsSet.Key))
                    {
                        DateTimeRange oldRange = new DateTimeRange(resultInCurrentResultsSet.Key);//Used for tracing.
                        resultInCurrentResultsSet.Key.StartTime = sequence.StartTime;//Problem here if you have multiple entries with the same start time. But who does that in a real scenario?
                        Logger.TraceInformation("\tModified start time of existing entry: {0}, to: {1}", oldRange.ToString(true), resultInCurrentResultsSet.Key.ToString(true));
                        return;
                    }
                }

                if (sequence.CompareTo(resultInCurrentResultsSet.Key) > 0)
                {
                    Logger.TraceDebug("\tEntry is the most recent, stop parsing results set.");

                    //Since we are working in a reversed order, if we reach this code block at this time it means that our current element is more recent than those we
                    //currently have in our result set.
                    break;
                }
            }

            if (!m_currentResultsSet.ContainsKey(sequence))
            {
                //Ignore samples < 2s. There are no reasons to consider them as they are almost unusable.

                if (sequence.SpanBetweenBoundaries.TotalMilliseconds >= MinimumSequenceLengthInMilliseconds)
                {
                    Logger.TraceInformation("\tAdded entry to results set.");
                    m_currentResultsSet.Add(sequence, new PlaybackSource<TLocation>(retrievedFrom));
                    reversedResults.Add(sequence, new PlaybackSource<TLocation>(retrievedFrom));
                }
                else
                {
                    Logger.TraceInformation("Dropped sequence because its length is under {0} milliseconds.", MinimumSequenceLengthInMilliseconds);
                }
            }
            else
            {
                Logger.TraceInformation("sequence dropped because it overlaps with existing data.  ({0} -- {1})", retrievedFrom.ToString(), sequence);
            }
        }

        private void CleanUpCacheIfResultsFromUriAreMissing(Dictionary<PlaybackSource<TLocation>, List<Sequence>> results)
        {
            var expectedUrisInResults = results.Keys.ToList();

            var cache = new SortedDictionary<Sequence, PlaybackSource<TLocation>>(s_dateTimeRangeComparer);
            var itemsWithMatch = from pair in m_currentResultsSet
                                 where expectedUrisInResults.Contains(pair.Value)
                                 select pair;

            cache.SafeCopyFrom(itemsWithMatch);

            if (Logger.IsDebugEnabled)
            {
                var itemsRemoved = m_currentResultsSet.Except(cache).ToList();
                var trace = new TraceEntry("{0} Missing Uris cleaned up", itemsRemoved.Count);
                trace.DetailedMessage = string.Join(Environment.NewLine, itemsRemoved.Select(rr => $"{((TLocation)rr.Value.Location)} --> {rr.Key}"));
                Logger.TraceDebug(trace);
            }

            m_currentResultsSet = cache;
        }

        private DateTime FindFirstTime()
        {
            DateTime result = DateTime.MaxValue;
            foreach (var kvp in m_currentResultsSet.Keys)
            {
                if (kvp.StartTime < result)
                {
                    result = kvp.StartTime;
                }
            }

            return result;
        }

        private DateTime FindLatestTime()
        {
            DateTime result = DateTime.MinValue;
            foreach (var kvp in m_currentResultsSet.Keys)
            {
                if (kvp.EndTime > result)
                {
                    result = kvp.EndTime;
                }
            }

            return result;
        }

        private void ProcessDataForArchiverSwitchList()
        {
            m_archiversSwitchList = PlaybackSourceSwitch<TLocation>.BuildList(m_currentResultsSet);
        }
    }
}
