/*
 * Serves playback cache requests by combining entries already held in a cache warehouse with the
 * sequence list kept by a sequence warehouse, and downloads missing spans when nothing playable is
 * cached. Each public Begin/End pair wraps an iterator-based callflow started by
 * Callflow.BeginInvoke; the iterators yield continuations and read their results after
 * EndContinuation. Get, expand and road-map callflows share a reader lock, disposal takes the
 * writer side, and a separate lock lets only one download request run at a time. The request
 * object is changed along the way: its PartialRequestTime moves forward or backward as entries are
 * found, and its RequestStatus records each operation. Near-live requests go through a shared
 * NearLiveState that paces repeated archiver queries.
 */
using Lantedor.Concurrency;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Platform.Common;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace Lantedor.StreamManagement.Playback.Cache
{

    /// <summary>
    /// Subclasses can override the public Begin methods, Wait and WaitForNearLiveData, and can pass
    /// their own CacheWarehouse to the protected Begin overloads; the fields below are shared by
    /// every callflow an instance starts.
    /// </summary>
    public class PlaybackCache : IPlaybackCache
    {
        #region Fields

        /// <summary>
        /// Default warehouse used by the public BeginGetCache and BeginExpandCache; the protected
        /// overloads accept another one, but DisposeCallflow only disposes this one.
        /// </summary>
        protected readonly CacheWarehouse CacheWarehouse;
        /// <summary>
        /// Wraps the supplied ICacheContext with the friendly name; it supplies every tuning value
        /// used here, such as cache lengths, the near-live threshold and the range expansion, and
        /// both warehouses receive it.
        /// </summary>
        protected internal readonly CacheContext Context;
        protected readonly IInstanceLogger Logger;
        /// <summary>
        /// Holds the known source sequences; callflows refresh it for a range of interest before
        /// selecting sequence sets or building road maps.
        /// </summary>
        protected readonly SequenceWarehouse SequenceWarehouse;

        /// <summary>
        /// TimeSpan.MaxValue means no limitation; any other value keeps requests and road-map
        /// ranges from reaching further back than now minus this span.
        /// </summary>
        private readonly TimeSpan m_archiveViewingLimitation;
        /// <summary>
        /// Counter behind the GETCACHE{n} debug labels; it is incremented with Interlocked because
        /// several callflows can start at once, so each one gets a distinct number.
        /// </summary>
        private int m_cacheQueryId;
        /// <summary>
        /// The get, expand and road-map callflows take read sessions and can run together;
        /// DisposeCallflow takes a write session, so it waits until they let go.
        /// </summary>
        private readonly CallflowReaderWriterLock m_readerWriterLock;
        /// <summary>
        /// Held for the whole of RequestDownloadSequence, so only one download request runs per
        /// cache at a time, even while several readers are active.
        /// </summary>
        private readonly CallflowLock m_requestCacheLock;
        /// <summary>
        /// Shared by all requests on this cache; it decides whether a near-live query must wait
        /// first, and WaitForNearLiveData resets it whenever a request falls outside near-live
        /// conditions.
        /// </summary>
        private readonly NearLiveState m_nearLiveState;
        /// <summary>
        /// Set before the write lock is requested, so a second DisposeCallflow ends at once instead
        /// of queuing on a lock that the first call disposes.
        /// </summary>
        private bool m_isDisposed;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes TimeSpan.MaxValue as the limitation, which both ApplyArchiveViewingLimitation
        /// overloads treat as no limitation.
        /// </summary>
        public PlaybackCache(string friendlyName, ICacheContext context, ICacheProvider cacheProvider, ISequenceProvider sequenceProvider)
            : this(friendlyName, context, cacheProvider, sequenceProvider, TimeSpan.MaxValue)
        {

        }

        public PlaybackCache(string friendlyName, ICacheContext context, ICacheProvider cacheProvider, ISequenceProvider sequenceProvider, TimeSpan archiveViewingLimitation)
        {
            // Only these three are checked; friendlyName goes unchecked to the logger, the context
            // wrapper and the request-cache lock.
            Guard.NotNull(context, "context");
            Guard.NotNull(cacheProvider, "cacheProvider");
            Guard.NotNull(sequenceProvider, "sequenceProvider");


            m_archiveViewingLimitation = archiveViewingLimitation;

            FeatureLog.ArchiveViewingLimitation.Debug?.Trace($"Creating playback cache with ArchiveViewingLimitation of {archiveViewingLimitation}.");


            // The instance logger is named after friendlyName and is disposed last in
            // DisposeCallflow, after the write lock is released.
            Logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);

            // Built before the two warehouses because both receive it.
            Context = new CacheContext(context, friendlyName);

            m_readerWriterLock = new CallflowReaderWriterLock();

            m_requestCacheLock = new CallflowLock(friendlyName);

            CacheWarehouse = new CacheWarehouse(Context, cacheProvider);

            SequenceWarehouse = new SequenceWarehouse(Context, sequenceProvider);

            m_nearLiveState = new NearLiveState();
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Activates the logs.
        /// </summary>
        public static void ActivateLogs()
        {
            // Subscribes the Trace, Debug and Info severities for this class and the two sequence
            // types it drives; DeactivateLogs undoes exactly these three subscriptions, so the two
            // lists must stay in step.
            DebugMethodContext.SubscribeLogger(LogSeverity.Trace | LogSeverity.Debug | LogSeverity.Info, typeof(PlaybackCache).FullName);
            DebugMethodContext.SubscribeLogger(LogSeverity.Trace | LogSeverity.Debug | LogSeverity.Info, typeof(SequenceWarehouse).FullName);
            DebugMethodContext.SubscribeLogger(LogSeverity.Trace | LogSeverity.Debug | LogSeverity.Info, typeof(SequenceBin).FullName);
        }

        /// <summary>
        /// Deactivates the logs.
        /// </summary>
        public static void DeactivateLogs()
        {
            DebugMethodContext.UnsubscribeLogger(LogSeverity.Trace | LogSeverity.Debug | LogSeverity.Info, typeof(PlaybackCache).FullName);
            DebugMethodContext.UnsubscribeLogger(LogSeverity.Trace | LogSeverity.Debug | LogSeverity.Info, typeof(SequenceWarehouse).FullName);
            DebugMethodContext.UnsubscribeLogger(LogSeverity.Trace | LogSeverity.Debug | LogSeverity.Info, typeof(SequenceBin).FullName);
        }

        #endregion

        #region public  Methods

        /// <summary>
        /// Uses the instance's own CacheWarehouse; the handles come back through EndExpandCache.
        /// </summary>
        public virtual IAsyncResult BeginExpandCache(ICacheRequest cacheRequest, AsyncCallback callback, object state)
        {
            return BeginExpandCache(cacheRequest, CacheWarehouse, callback, state);
        }

        /// <summary>
        /// The argument checks in ExpandCacheCallflow sit in an iterator body, so by C# iterator
        /// rules they run only once the callflow first advances it, not during this call.
        /// </summary>
        protected IAsyncResult BeginExpandCache(ICacheRequest cacheRequest, CacheWarehouse warehouse, AsyncCallback callback, object state)
        {
            return Callflow.BeginInvoke(ExpandCacheCallflow(cacheRequest, warehouse), callback, state);
        }

        /// <summary>
        /// Starts a fresh request sized by Context.MinimumCacheLength, whereas expansion is sized
        /// by Context.CacheExpansionLength.
        /// </summary>
        public virtual IAsyncResult BeginGetCache(ICacheRequest cacheRequest, AsyncCallback callback, object state)
        {
            return BeginGetCache(cacheRequest, CacheWarehouse, callback, state);
        }

        protected IAsyncResult BeginGetCache(ICacheRequest cacheRequest, CacheWarehouse warehouse, AsyncCallback callback, object state)
        {
            return Callflow.BeginInvoke(GetCacheStartupCallflow(cacheRequest, warehouse, Context.MinimumCacheLength(cacheRequest)), callback, state);
        }

        /// <summary>
        /// Unlike the cache calls, the range is checked here, before any callflow starts: a null
        /// range or one whose span is zero or negative throws straight to the caller.
        /// </summary>
        public IAsyncResult BeginGetRoadMap(IDateTimeRange rangeOfInterest, CancellationToken ct, AsyncCallback callback, object state)
        {
            Guard.NotNull(rangeOfInterest, "rangeOfInterest");

            if (rangeOfInterest.SpanBetweenBoundaries <= TimeSpan.Zero)
            {
                throw new ArgumentException("must represent a valid range value", "rangeOfInterest");
            }

            return Callflow.BeginInvoke(GetRoadMapCallflow(rangeOfInterest, ct), callback, state);
        }

        /// <summary>
        /// Refreshes the sequence warehouse for the range, then yields the warehouse's full
        /// sequence list. A failed refresh is only logged, so the caller still receives whatever
        /// sequences were already known. No lock is taken here.
        /// </summary>
        public IEnumerator<IContinuation> GetAllSequences(IDateTimeRange rangeOfInterest, CancellationToken ct)
        {
            var refreshRangeOfInterestCallFlowContinuation = Callflow.CreateContinuation(SequenceWarehouse.RefreshRangeOfInterestCallflow(rangeOfInterest, ct));

            yield return refreshRangeOfInterestCallFlowContinuation;

            try
            {
                refreshRangeOfInterestCallFlowContinuation.EndContinuation();
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "Unhandled exception while getting all sequences");
            }

            yield return new CallFlowReturn(SequenceWarehouse.GetAllSequences());
        }

        /// <summary>
        /// Expansion and get produce the same result type, so both share EndGetCache and its error
        /// handling.
        /// </summary>
        public List<Handle<CacheItem>> EndExpandCache(IAsyncResult asyncResult)
        {
            return EndGetCache(asyncResult);
        }

        /// <summary>
        /// This call will fetch the cache entries for the cache request.
        /// Be careful when calling this, all the results of the different steps in this call flow need to resolve before continuing.
        /// </summary>
        public List<Handle<CacheItem>> EndGetCache(IAsyncResult asyncResult)
        {
            // Any failure of the callflow is logged and replaced by an empty list, so callers see
            // an error the same way as a span with no cache; EndGetCacheWithException throws
            // instead.
            try
            {
                // The as cast gives null, not an exception, if the callflow returned some other
                // type.
                return ((ICallFlowAsyncResult)asyncResult).EndExecute() as List<Handle<CacheItem>>;
            }
            catch (Exception e)
            {
                Logger.TraceWarning(new TraceEntry("Unhandled exception caught during cache treatment. No result will be provided...")
                {
                    Exception = e
                });
                return new List<Handle<CacheItem>>();
            }
        }

        ///<summary>
        /// Ends the get road map.
        ///</summary>
        public List<SourceSequence> EndGetRoadMap(IAsyncResult asyncResult)
        {
            // Same pattern as EndGetCache: a failure is logged and an empty road map is returned.
            try
            {
                return ((ICallFlowAsyncResult)asyncResult).EndExecute() as List<SourceSequence>;
            }
            catch (Exception e)
            {
                Logger.TraceWarning(new TraceEntry("Unhandled exception caught during cache treatment. No result will be provided...")
                {
                    Exception = e
                });
                return new List<SourceSequence>();
            }
        }

        #endregion

        #region Cache Callflow

        /// <summary>
        /// Extends an existing cache in the request's direction. It finds the entry next to
        /// PartialRequestTime, moves the request time to that entry's far edge so new data
        /// continues it, then runs GetCacheCallflow with the expansion length, all under the read
        /// lock.
        /// </summary>
        private IEnumerator<IContinuation> ExpandCacheCallflow(ICacheRequest cacheRequest, CacheWarehouse cacheWarehouse)
        {
            Guard.NotNull(cacheRequest, "cacheRequest");
            Guard.NotNull(cacheRequest.RangeOfInterest, "RangeOfInterest");

            // A default DateTime means no request time was set; the range must also have a
            // non-zero span.
            if (cacheRequest.PartialRequestTime == default(DateTime))
            {
                throw new ArgumentException("must represent a valid time value", "cacheRequest");
            }

            if (cacheRequest.RangeOfInterest.SpanBetweenBoundaries == TimeSpan.Zero)
            {
                throw new ArgumentException("must represent a valid range value", "cacheRequest");
            }

            using (VerboseCallflowLockSession read = AcquireReadLock("Expand cache"))
            {
                // The wait for the read lock can be cut short by the request's token, which the
                // check just below handles by returning an empty list.
                yield return read.Lock().WithCancellation(cacheRequest.CancelToken);

                if (cacheRequest.CancelToken.IsCancellationRequested)
                {
                    yield return new CallFlowReturn(new List<Handle<CacheItem>>());
                }

                // Looks one second before the request time going forward and one second after
                // going backward, so an entry ending exactly at the request time is found.
                // Example: forward at 10:00:00 looks up 09:59:59; an entry with query range
                // 09:55:00 to 10:00:00 is found and the request time becomes 10:00:00, its end.
                Handle<CacheItem> currentItem = cacheWarehouse.GetCacheEntry(cacheRequest.PartialRequestTime.AddSeconds(cacheRequest.IsForward ? -1 : 1), cacheRequest.IsForward);

                if (currentItem != null)
                {
                    Logger.Info?.Trace($" >> Next request is an expansion of entry {currentItem}");
                    //we demand a cache that starts where the current item ended or viceversa
                    cacheRequest.PartialRequestTime = cacheRequest.IsForward ? currentItem.Value.QueryRange.EndTime : currentItem.Value.QueryRange.StartTime;
                    // The handle is only needed for its boundary, so it is released here instead
                    // of being returned.
                    currentItem.Release();
                }

                CallFlowContinuation continuation = Callflow.CreateContinuation(GetCacheCallflow(cacheRequest, cacheWarehouse, Context.CacheExpansionLength(cacheRequest)), true);

                yield return continuation;

                // Result is read only after EndContinuation, the order every nested callflow in
                // this class follows.
                continuation.EndContinuation();

                yield return new CallFlowReturn(continuation.Result);
            }
        }

        /// <summary>
        /// Entry point of a fresh cache request: it takes the read lock, returns an empty list if
        /// cancelled while waiting, rethrows a lock error through ThrowIfError, then hands over to
        /// GetCacheCallflow with the length chosen by BeginGetCache.
        /// </summary>
        private IEnumerator<IContinuation> GetCacheStartupCallflow(ICacheRequest cacheRequest, CacheWarehouse cacheWarehouse, TimeSpan expectedLength)
        {
            using (VerboseCallflowLockSession read = AcquireReadLock("Get cache startup"))
            {
                yield return read.Lock().WithCancellation(cacheRequest.CancelToken);

                if (cacheRequest.CancelToken.IsCancellationRequested)
                {
                    yield return new CallFlowReturn(new List<Handle<CacheItem>>());
                }

                // Raises any error the lock session recorded during the wait, before cache work
                // starts.
                read.ThrowIfError();

                CallFlowContinuation cc = Callflow.CreateContinuation(GetCacheCallflow(cacheRequest, cacheWarehouse, expectedLength), true);
                yield return cc;
                cc.EndContinuation();

                // GetCacheCallflow always ends by returning a List of handles, so this direct cast
                // matches its result.
                var cacheItems = (List<Handle<CacheItem>>)cc.Result;

                yield return new CallFlowReturn(cacheItems);
            };
        }

        /// <summary>
        /// Core lookup. It first tries a playable entry already in the warehouse, with a near-live
        /// retry slightly earlier; failing that, it moves the request time past an unplayable entry
        /// and collects several entries through GetMultipleCacheEntriesCallflow until
        /// expectedLength is covered. The result is sorted in playback order and the status is
        /// marked complete or cancelled.
        /// </summary>
        private IEnumerator<IContinuation> GetCacheCallflow(ICacheRequest cacheRequest, CacheWarehouse cacheWarehouse, TimeSpan expectedLength)
        {
            Guard.NotNull(cacheRequest.RangeOfInterest, "RangeOfInterest");

            if (cacheRequest.RangeOfInterest.SpanBetweenBoundaries == TimeSpan.Zero)
            {
                throw new ArgumentException("must represent a valid range value", "cacheRequest");
            }

            // Each request gets its own label, for example GETCACHE7, used to group its trace
            // lines.
            string
                debugContext = $"GETCACHE{Interlocked.Increment(ref m_cacheQueryId)}";

            // Status begins here
            cacheRequest.RequestStatus = new CacheRequestStatus(debugContext, cacheRequest.PartialRequestTime);

            if (Logger.Info != null)
            {
                Logger.Info?.TraceContext(debugContext,
                    $"{debugContext} > Requesting cache {(cacheRequest.IsForward ? "forward" : "backward")}, for time {Utilities.ToLogTime(cacheRequest.PartialRequestTime, true)} in range {cacheRequest.RangeOfInterest}");
            }

            // The request applies the limitation to itself; this method only logs when the request
            // reports a change.
            if (ApplyArchiveViewingLimitation(cacheRequest))
            {
                if (Logger.Info != null)
                {
                    Logger.Info?.TraceContext(debugContext, new TraceEntry($"{debugContext} > Request limited {(cacheRequest.IsForward ? "forward" : "backward")}, for time {Utilities.ToLogTime(cacheRequest.PartialRequestTime, true)} in range {cacheRequest.RangeOfInterest}...")
                        .SetDetailedMessage(m_archiveViewingLimitation.ToString()));
                }
            }

            // temp request time is the first time we ask to the cache
            DateTime
                tempRequestTime = cacheRequest.PartialRequestTime;
            var
                cacheItems = new List<Handle<CacheItem>>();

            Handle<CacheItem> cacheEntry = cacheWarehouse.GetPlaybableCache(cacheRequest.PartialRequestTime, cacheRequest.IsForward, cacheRequest.IsFirstRequest);
            if (cacheEntry == null)
            {
                //Special Analytics case for Near-Live:
                //We want to stay behind the time when data becomes available before the Archiver (by archiving latency).
                //We can adapt the RequestTime like we could with UnplayableCache and have Cache adapt RequestRange.
                if (Context.FirstCacheRequestAdjustment != TimeSpan.Zero && cacheRequest.IsFirstRequest && cacheRequest.IsForward &&
                    DateTimeHelper.Truncate(DateTime.UtcNow) - cacheRequest.PartialRequestTime < Context.NearliveThreshold)
                {
                    // Example: adjustment 10 s, threshold 30 s, now 12:00:00: a first forward
                    // request at 11:59:55 is 5 s behind now, so the lookup is retried at 11:59:45.
                    // Only the lookup time moves; PartialRequestTime keeps its value.
                    tempRequestTime = cacheRequest.PartialRequestTime.Subtract(Context.FirstCacheRequestAdjustment);
                    cacheEntry = cacheWarehouse.GetPlaybableCache(tempRequestTime, cacheRequest.IsForward, cacheRequest.IsFirstRequest);
                }
            }

            if (cacheEntry != null)
            {
                if (Logger.Debug != null)
                {
                    Logger.Debug?.TraceContext(debugContext, new TraceEntry($"\tFound an existing entry for time {Utilities.ToLogTime(tempRequestTime, true)} already in cache...")
                        .SetDetailedMessage($"Query range {cacheEntry.Value.QueryRange.ToString(true)}\r\n" +
                                            $"Data range {(cacheEntry.Value.IsDataEmpty ? "<Empty>" : cacheEntry.Value.DataRange.ToString(true))}"));
                }

                // An entry found directly is returned alone; no download or further collection
                // happens on this path.
                cacheItems.Add(cacheEntry);
            }
            else
            {
                // Runs before the multi-entry collection so that the collection starts past an
                // entry whose data does not cover the request time.
                AdaptRequestTimeWithUnplayableCache(cacheRequest, cacheWarehouse, debugContext);

                CallFlowContinuation c = Callflow.CreateContinuation(GetMultipleCacheEntriesCallflow(cacheRequest, cacheWarehouse, expectedLength, debugContext), true);
                yield return c;
                c.EndContinuation();

                var multipleResult = (GetCacheItemResult)c.Result;
                // Only the handles are kept; other state of the multi-entry result, such as
                // whether it is retryable, is dropped here.
                cacheItems.AddRange(multipleResult.CacheItemHandles);
            }

            // Forward results are ordered by ascending query start and backward results by
            // descending query end, so index 0 is the first entry to play. Example: backward
            // entries ending 10:00 and 10:05 come out as 10:05, then 10:00.
            cacheItems.Sort((x, y) => ((!cacheRequest.IsForward) ? (x.Value.QueryRange.EndTime.CompareTo(y.Value.QueryRange.EndTime) * -1) : x.Value.QueryRange.StartTime.CompareTo(y.Value.QueryRange.StartTime)));
            // The status only reflects whether the token is cancelled by now; items already
            // gathered are returned either way.
            if (cacheRequest.CancelToken.IsCancellationRequested)
            {
                cacheRequest.RequestStatus.SetCancelled();
            }
            else
            {
                cacheRequest.RequestStatus.SetComplete();
            }

            if (Logger.Info != null)
            {
                Logger.Info?.TraceContext(debugContext, new TraceEntry(cacheItems.Count > 0
                    ? $"{debugContext} > {cacheItems.Count} cache entries found..."
                    : cacheRequest.CancelToken.IsCancellationRequested
                        ? $"{debugContext} > GetCacheCallflow cancelled..."
                        : $"{debugContext} > No cache entry available...")
                    .SetDetailedMessage(cacheRequest.RequestStatus.ToString()));
            }

            yield return new CallFlowReturn(cacheItems);
        }

        /// <summary>
        /// Looks up the entry next to the request time. If its data range does not contain the
        /// request time, and the request is not sitting on the entry's starting edge (forward) or
        /// ending edge (backward) with data present, the request time jumps to the entry's far
        /// edge. Example: forward at 10:01, query range 10:00 to 10:05 with data from 10:03, moves
        /// the request to 10:05.
        /// </summary>
        private void AdaptRequestTimeWithUnplayableCache(ICacheRequest cacheRequest, CacheWarehouse cacheWarehouse, string debugContext)
        {
            //Check whether we got an incomplete one to adapt the request time 

            Handle<CacheItem> lastCacheItem = cacheWarehouse.GetCacheEntry(cacheRequest.PartialRequestTime, cacheRequest.IsForward);

            if (lastCacheItem != null)
            {
                bool borderCondition = cacheRequest.IsForward
                    ? cacheRequest.PartialRequestTime == lastCacheItem.Value.QueryRange.StartTime
                    : cacheRequest.PartialRequestTime == lastCacheItem.Value.QueryRange.EndTime;

                //When the request has no playable cache around it, we should adapt its request time
                //We don't stop anymore when validating item in the Data range because there is a possibility in analytics to have a
                //cache requested exactly over the boundaries of the current cache.
                borderCondition &= (lastCacheItem.Value.DataRange.SpanBetweenBoundaries != TimeSpan.Zero);

                // Example of the border case: a forward request at exactly 10:00, the entry's
                // query start, with non-empty data starting later, keeps its time even though the
                // data range does not contain it.
                if (!lastCacheItem.Value.DataRange.ContainsTime(cacheRequest.PartialRequestTime, cacheRequest.IsForward, !cacheRequest.IsForward)
                    && !borderCondition)
                {
                    DateTime
                        correspondingRequestTime = cacheRequest.IsForward ? lastCacheItem.Value.QueryRange.EndTime : lastCacheItem.Value.QueryRange.StartTime;

                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.TraceContext(debugContext, "\tGot an unplayable entry at time {0}. Request time will be set at {1}",
                            Utilities.ToLogTime(cacheRequest.PartialRequestTime),
                            Utilities.ToLogTime(correspondingRequestTime));
                    }

                    cacheRequest.PartialRequestTime = correspondingRequestTime;
                }

                // Released on every path, since only the entry's boundaries were needed.
                lastCacheItem.Release();
            }
        }

        /// <summary>
        /// Collects entries one after another from the request time in the request's direction.
        /// After refreshing the sequence warehouse for the range of interest, each pass asks
        /// GetSingleCacheEntryCallflow for the next entries, subtracts the span found from
        /// expectedLength and moves the request time to the far edge of the last one. It stops when
        /// the length is covered, nothing more comes, near-live data arrives or the token is
        /// cancelled.
        /// </summary>
        private IEnumerator<IContinuation> GetMultipleCacheEntriesCallflow(ICacheRequest cacheRequest, CacheWarehouse cacheWarehouse, TimeSpan expectedLength, String debugContext)
        {
            if (Logger.Debug != null)
            {
                Logger.Debug?.TraceContext(debugContext,
                    $"\tGetMultipleCacheEntries will refresh range of interest for {cacheRequest.RangeOfInterest}");
            }

            // The using scope records the refresh as an operation in the request status while it
            // runs.
            using (cacheRequest.RequestStatus.DoOperation("RefreshRangeOfInterest"))
            {
                //Prior to anything, update RangeOfInterest before doing request cache. We don't want to waste time then.
                CallFlowContinuation refreshContinuation = Callflow.CreateContinuation(SequenceWarehouse.RefreshRangeOfInterestCallflow(cacheRequest.RangeOfInterest, cacheRequest.CancelToken));
                yield return refreshContinuation;
                refreshContinuation.EndContinuation();
            }

            // Copied into a local so the loop condition reads the request's current token; it is
            // read again at the bottom of each pass.
            CancellationToken outerLoopCancellationToken = cacheRequest.CancelToken;
            if (outerLoopCancellationToken.IsCancellationRequested)
            {
                yield return new CallFlowReturn(GetCacheItemResult.Empty);
            }

            DateTime
                requestedTime = cacheRequest.PartialRequestTime;
            var
                cacheItems = new List<Handle<CacheItem>>();

            // Cleared when near-live data arrives, when an entry with an empty query range is met,
            // or when a duplicate entry is the last of its batch.
            bool
                keepFindingMore = true;

            // Counts passes that returned a batch; from the second such pass on, the request time
            // is moved before asking again, and the value also appears in the traces.
            int
                debugIterationCount = 0;

            //Looping until the requested length is reached or until success..
            do
            {
                if (debugIterationCount > 0)
                {
                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.TraceContext(debugContext,
                            $"\tRequesting more cache at time {Utilities.ToLogTime(requestedTime)}. Expected length left={expectedLength} (Iteration={debugIterationCount})");
                    }

                    // GetSingleCacheEntryCallflow reads PartialRequestTime, so the request itself
                    // carries the next time to ask for.
                    cacheRequest.PartialRequestTime = requestedTime;
                }

                CallFlowContinuation continuation = Callflow.CreateContinuation(GetSingleCacheEntryCallflow(debugContext, cacheRequest, cacheWarehouse, expectedLength), true);
                yield return continuation;
                continuation.EndContinuation();

                // Every path of GetSingleCacheEntryCallflow returns a GetCacheItemResult, so the
                // cast matches.
                GetCacheItemResult serverResult = (GetCacheItemResult)continuation.Result;

                // A retryable empty result before anything was collected does not end the loop:
                // keepFindingMore stays true and expectedLength is unchanged, so the same time is
                // asked again unless cancelled. Once entries are held, a retryable result falls
                // through to the checks below like any other.
                if (serverResult.CanRetryRequest && cacheItems.Count == 0)
                {
                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.TraceContext(debugContext,
                            $"\tNothing found in cache at time {Utilities.ToLogTime(requestedTime)}, request can be retried.");
                    }
                }
                else if (serverResult.CacheItemHandles == null || serverResult.CacheItemHandles.Count == 0)
                {
                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.TraceContext(debugContext,
                            $"\tNothing found in cache at time {Utilities.ToLogTime(requestedTime)}");
                    }
                    // Nothing more available: the loop ends and what was collected so far is
                    // returned.
                    break;
                }
                else
                {
                    // The shared state is still waiting from a previous near-live query, so this
                    // batch is the near-live answer and the loop ends after it.
                    if (m_nearLiveState.IsWaitingForNearLive)
                    {
                        if (Logger.Debug != null)
                        {
                            Logger.Debug?.TraceContext(debugContext,
                                $"\tWon't keep finding for more because we just got a result from near-live");
                        }

                        // We just got some data, earlier than nearlive.
                        keepFindingMore = false;
                    }

                    // Each visited handle ends up either kept in cacheItems or released.
                    foreach (Handle<CacheItem> cacheItemHandle in serverResult.CacheItemHandles)
                    {
                        // Only the part of an entry beyond the request time counts toward
                        // expectedLength. Example: forward, requested 10:02, entry query range
                        // 10:00 to 10:05: 3 minutes count, so an expected 5 minutes leaves 2. An
                        // entry starting at or after 10:02 counts its whole span.
                        TimeSpan
                            rangeFound;

                        //This is required if the expectedLength expends over the border of the first DataRange found.
                        //Now the expectedLength left = expectedLength - expandedRangeFound instead of expectedLength - DataRange.
                        if (cacheRequest.IsForward && requestedTime > cacheItemHandle.Value.QueryRange.StartTime)
                        {
                            rangeFound = cacheItemHandle.Value.QueryRange.EndTime - requestedTime;
                        }
                        else if (!cacheRequest.IsForward && requestedTime < cacheItemHandle.Value.QueryRange.EndTime)
                        {
                            rangeFound = requestedTime - cacheItemHandle.Value.QueryRange.StartTime;
                        }
                        else
                        {
                            rangeFound = cacheItemHandle.Value.QueryRange.SpanBetweenBoundaries;
                        }

                        // A zero-span query range would not move the request time, so collection
                        // stops with what was gathered before it.
                        if (cacheItemHandle.Value.QueryRange.SpanBetweenBoundaries == TimeSpan.Zero)
                        {
                            // empty entry found, should not have happened?
                            if (Logger.Warning != null)
                            {
                                Logger.Warning?.TraceContext(debugContext,
                                    new TraceEntry("\tEmpty cache entry found in the cache. Will deliver every found entries so far...")
                                    {
                                        DetailedMessage = $"Empty cache entry:\r\n{cacheItemHandle.Value.ToString(true)}"
                                    });
                            }

                            cacheItemHandle.Release("Released as timespan was zero.");
                            // just to make sure it is the last entry
                            expectedLength = TimeSpan.Zero;
                            keepFindingMore = false;
                            // Leaves the foreach; the zeroed expectedLength then ends the outer
                            // loop as well.
                            break;
                        }

                        if (Logger.Debug != null)
                        {
                            Logger.Debug?.TraceContext(debugContext,
                                $"\tFound an entry: Query range : <{cacheItemHandle.Value.QueryRange.ToString(true)}> " +
                                $"Data range : <{(cacheItemHandle.Value.IsDataEmpty ? "Empty" : cacheItemHandle.Value.DataRange.ToString(true))}>");
                        }

                        // Compute next requested time
                        requestedTime = cacheRequest.IsForward
                            ? cacheItemHandle.Value.QueryRange.EndTime
                            : cacheItemHandle.Value.QueryRange.StartTime;

                        // The new far edge equals the time just asked for, so the entry made no
                        // progress. Example: asked at 10:05, the entry found ends at 10:05. The
                        // check needs at least one kept entry, so the first entry is not dropped
                        // this way.
                        if (cacheItems.Count > 0 && requestedTime == cacheRequest.PartialRequestTime)
                        {
                            if (Logger.Debug != null)
                            {
                                Logger.Debug?.TraceContext(debugContext,
                                    $"\tSame cache found twice {Utilities.ToLogTime(requestedTime)}. This is normal in near live.");
                            }
                            // Same cache found twice, but,  continue the loop since the next cache will work
                            // This can only happen in near-live
                            cacheItemHandle.Release("Released as same cacheitem was found twice.");

                            // but also quit the loop if this is the last cache from the serverResult.CacheItemHandles
                            if (cacheItemHandle == serverResult.CacheItemHandles.Last())
                            {
                                // Reference comparison with the batch's final handle: a duplicate
                                // there means the next pass would start from the same time, so
                                // collection stops.
                                keepFindingMore = false;
                            }
                        }
                        else if (cacheItemHandle.Value.IsDataEmpty)
                        {
                            if (Logger.Debug != null)
                            {
                                Logger.Debug?.TraceContext(debugContext,
                                    new TraceEntry($"\tCache entry empty found over range {cacheItemHandle.Value.QueryRange}. Releasing it and retrying...")
                                    {
                                        DetailedMessage = cacheItemHandle.Value.ToString(true)
                                    });
                            }

                            // An entry with no data is neither returned nor counted against
                            // expectedLength, but requestedTime has already moved past it, so the
                            // next pass asks beyond it.
                            cacheItemHandle.Release("Released as cacheitem is empty");

                            // Fall-through to the end of the loop, updating the requested time in the right direction,
                            // in order to have the sequence warehouse recalculate ranges and sequences
                        }
                        else
                        {
                            // Kept handles are not released here; they go back to the caller in
                            // the result.
                            cacheItems.Add(cacheItemHandle);
                            expectedLength -= rangeFound;
                        }
                    }

                    debugIterationCount++;
                }

                // Also reached after the retry branch, where neither condition changed, so that
                // case loops on.
                if (!keepFindingMore || expectedLength <= TimeSpan.Zero)
                {
                    break;
                }

                outerLoopCancellationToken = cacheRequest.CancelToken;
            }
            while (!outerLoopCancellationToken.IsCancellationRequested);

            // Cancellation during the loop still returns the entries collected so far.
            yield return new CallFlowReturn(new GetCacheItemResult(cacheItems));
        }

        /// <summary>
        /// With the Conditional attribute, calls to this method are left out unless the calling
        /// build defines DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void CheckDebugException(Exception exception)
        {
            var deepestException = exception.GetDeepestException();

            // Only an innermost exception whose type name contains this namespace string is
            // rethrown; any other exception is ignored.
            if (deepestException.GetType().FullName.Contains("Microsoft.VisualStudio.TestTools.UnitTesting"))
            {
                // Re-throw the original exception from the client's threadpool to the main unit test's thread, in debug
                throw exception.GetDeepestException();
            }
        }

        /// <summary>
        /// Unlike EndGetCache, errors are not swallowed: the innermost exception of the chain is
        /// thrown to the caller, without the outer wrappers.
        /// </summary>
        internal IList<Handle<CacheItem>> EndGetCacheWithException(IAsyncResult asyncResult)
        {
            try
            {
                return ((ICallFlowAsyncResult)asyncResult).EndExecute() as List<Handle<CacheItem>>;
            }
            catch (Exception e)
            {
                throw e.GetDeepestException();
            }
        }

        #endregion

        /// <summary>
        /// Disposes the warehouses and locks under the write lock, so it first waits for running
        /// get, expand and road-map callflows that hold read sessions. The logger is disposed last,
        /// after the lock scope ends.
        /// </summary>
        virtual public IEnumerator<IContinuation> DisposeCallflow()
        {
            if (m_isDisposed)
            {
                yield break;
            }
            m_isDisposed = true;

            using (var write = AcquireWriteLock("Dispose"))
            {
                // No cancellation is attached, so disposal waits for as long as readers hold the
                // lock.
                yield return write.Lock();

                SequenceWarehouse.Dispose();

                CacheWarehouse.Dispose();

                m_requestCacheLock.Dispose();

                m_readerWriterLock.Dispose();
            }

            Logger.Dispose();
        }

        /// <summary>
        /// Builds the list of source sequences for a range: under the read lock it may clamp the
        /// range to the archive viewing limitation, refreshes the sequence warehouse for it, then
        /// returns the warehouse's road map for that range.
        /// </summary>
        private IEnumerator<IContinuation> GetRoadMapCallflow(IDateTimeRange rangeOfInterest, CancellationToken ct)
        {
            using (VerboseCallflowLockSession read = AcquireReadLock("Get roadmap"))
            {
                yield return read.Lock().WithCancellation(ct);

                if (ct.IsCancellationRequested)
                {
                    Logger.Debug?.Trace($"Requesting roadmap for range {rangeOfInterest.ToString(true)}> \r\nEmpty result since cancellation requested.");
                    yield return new CallFlowReturn(new List<SourceSequence>());
                }

                read.ThrowIfError();

                // Uses the same counter as cache requests, so road-map and cache labels come from
                // one sequence of numbers.
                string
                    debugContext = $"GETCACHE{Interlocked.Increment(ref m_cacheQueryId)}";

                if (Logger.Info != null)
                {
                    Logger.Info?.TraceContext(debugContext, $"\tRequesting roadmap for range {rangeOfInterest.ToString(true)}");
                }

                // This overload clamps the caller's range object in place, so the caller sees the
                // shortened range afterwards.
                if (ApplyArchiveViewingLimitation(rangeOfInterest))
                {
                    if (Logger.Info != null)
                    {
                        Logger.Info?.TraceContext(debugContext, $"\tRequesting roadmap for range {rangeOfInterest.ToString(true)}.\r\nLimited to {m_archiveViewingLimitation}");
                    }
                }

                CallFlowContinuation continuation;

                continuation = Callflow.CreateContinuation(SequenceWarehouse.RefreshRangeOfInterestCallflow(rangeOfInterest, ct));
                yield return continuation;
                continuation.EndContinuation();

                List<SourceSequence> res = SequenceWarehouse.GetRoadMap(rangeOfInterest);

                if (Logger.Info != null)
                {
                    Logger.Info?.TraceContext(debugContext,
                        $"\t{(res.Count > 0 ? $"{res.Count} sourcesequences in road map." : "No roadmap available.")}");
                }

                yield return new CallFlowReturn(res);
            }
        }

        /// <summary>
        /// By default nothing waits and no result is given; subclasses override this to delay
        /// before the next near-live query.
        /// </summary>
        protected virtual IEnumerator<IContinuation> Wait(ICacheRequest originalRequest, TimeSpan waitingPeriod)
        {
            yield break;
        }

        /// <summary>
        /// Decides whether a request is near-live: forward, less than NearliveThreshold behind now,
        /// and with either no sequence set or one shorter than the minimum the context asks for at
        /// this length. Example: threshold 30 s, now 12:00:00: a forward request at 11:59:40 with
        /// no sequence set is near-live, the same request at 11:59:00 is not.
        /// </summary>
        protected virtual bool WaitForNearLiveData(String debugContext, ICacheRequest originalRequest, TimeSpan expectedLength, SequenceSet sequenceSet)
        {
            DateTime
                now = DateTimeHelper.Truncate(DateTime.UtcNow);

            bool
                result = originalRequest.IsForward
                    && (now - originalRequest.PartialRequestTime) < Context.NearliveThreshold
                    && (sequenceSet == null || sequenceSet.CacheQueryRange.SpanBetweenBoundaries < Context.MinimumSequenceLengthToDownloadNearLive(expectedLength));

            if (result == false)
            {
                // This check is required because if we request earlier than near live, the NearLiveState will be reset
                m_nearLiveState.Reset();
            }

            // Everything below only traces why each condition held or failed; the result is
            // already fixed.
            if (Logger.IsDebugEnabled)
            {
                if (result)
                {
                    Logger.Debug?.TraceContext(debugContext,
                        new TraceEntry("\t(near live) since request is forward and inside nearlive threshold...")
                            .SetDetailedMessage($"Partial request time at {Utilities.ToLogTime(originalRequest.PartialRequestTime, true)} is inside nearlive threshold of {Utilities.ToLogSpan(Context.NearliveThreshold)} from now {Utilities.ToLogTime(now, true)}\r\n" +
                                                $"{(sequenceSet == null ? "No sequence set" : $"Sequence set is shorter than minimum sequence to download in near live ({sequenceSet.CacheQueryRange.ToString(true)} covers less than {Context.MinimumSequenceLengthToDownloadNearLive(expectedLength)})")}"));
                }
                else
                {
                    TraceEntry traceEntry = new TraceEntry($"\t(regular download) since request is {(originalRequest.IsForward ? "forward" : "backward")} and does not match near live condition...");
                    StringBuilder detailedMessage = new StringBuilder();

                    if (!originalRequest.IsForward)
                    {
                        detailedMessage.AppendLine($"Request is backward");
                    }

                    if (now - originalRequest.PartialRequestTime >= Context.NearliveThreshold)
                    {
                        detailedMessage.AppendLine($"Partial request time at {Utilities.ToLogTime(originalRequest.PartialRequestTime)} is outside nearlive threshold of {Utilities.ToLogSpan(Context.NearliveThreshold)} from now {Utilities.ToLogTime(now)}");
                    }

                    if (sequenceSet != null && sequenceSet.CacheQueryRange.SpanBetweenBoundaries >= Context.MinimumSequenceLengthToDownloadNearLive(expectedLength))
                    {
                        detailedMessage.AppendLine($"Sequence set is bigger than minimum sequence to download in near live ({sequenceSet.CacheQueryRange.ToString(true)} covers more than {Utilities.ToLogSpan(Context.MinimumSequenceLengthToDownloadNearLive(expectedLength))})");
                    }

                    Logger.Debug?.TraceContext(debugContext, traceEntry
                        .SetDetailedMessage(detailedMessage.ToString()));
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the next entries for the request time. Near-live requests wait if the shared
        /// state says so, then download from the request time up to now with cacheEmptyResult
        /// false. Other requests download the selected sequence set with cacheEmptyResult true, and
        /// if that yields only empty data while known sequences reach further, they explore onward
        /// through RequestAllEmptyDataCallflow.
        /// </summary>
        private IEnumerator<IContinuation> GetSingleCacheEntryCallflow(String debugContext, ICacheRequest originalRequest, CacheWarehouse cacheWarehouse, TimeSpan expectedLength)
        {
            var
                sequenceSet = SequenceWarehouse.SelectSequenceSet(Context, originalRequest.PartialRequestTime, originalRequest.IsForward, expectedLength);

            if (WaitForNearLiveData(debugContext, originalRequest, expectedLength, sequenceSet))
            {
                // Waiting is only needed while the state set after a previous near-live download
                // is still active.
                if (m_nearLiveState.IsWaitingForNearLive)
                {
                    TimeSpan
                        waitFor = m_nearLiveState.GetTimeToWait();
                    DateTime
                        now = DateTime.UtcNow;

                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.Trace(new TraceEntry($"\t (near-live) we must wait {waitFor.TotalSeconds:F2}s before querying the archiver...")
                        {
                            Context = debugContext
                        }.SetDetailedMessage($"Now: {Utilities.ToLogTime(now)}\r\n" +
                                $"Requested time: {Utilities.ToLogTime(originalRequest.PartialRequestTime)}\r\n" +
                                $"TimeSpan between: {Utilities.ToLogSpan(now - originalRequest.PartialRequestTime)}\r\n" +
                                $"Result span: {sequenceSet?.CacheQueryRange.SpanBetweenBoundaries.ToString() ?? "<null>"} vs expected of {expectedLength}")
                        );
                    }

                    using (originalRequest.RequestStatus.DoOperation("WaitingOnNearLiveData"))
                    {
                        yield return Callflow.CreateContinuation(Wait(originalRequest, waitFor));
                    }

                    // A cancel during the wait ends the call with an empty result before any
                    // download.
                    if (originalRequest.CancelToken.IsCancellationRequested)
                    {
                        yield return new CallFlowReturn(GetCacheItemResult.Empty);
                    }
                }

                // When the forward selection found nothing, a backward selection at the same time
                // supplies the source for the near-live download.
                var
                    nearLiveSequenceSet = sequenceSet ?? SequenceWarehouse.SelectSequenceSet(Context, originalRequest.PartialRequestTime, false, expectedLength);
                DateTime
                    truncatedNow = DateTimeHelper.Truncate(DateTime.UtcNow);
                // Example: request at 11:59:40, truncated now 12:00:00: the set covers 11:59:40 to
                // 12:00:00 with no sequences. With no source, or a request time not before now,
                // the set is null and RequestDownloadSequence searches for the next sequence
                // instead.
                SequenceSet
                    downloadSequenceSet = nearLiveSequenceSet == null || !(originalRequest.PartialRequestTime < truncatedNow)
                        ? null
                        : new SequenceSet(nearLiveSequenceSet.Source, false, false, new List<SourceSequence>(), originalRequest.PartialRequestTime, truncatedNow);

                if (Logger.Debug != null)
                {
                    Logger.Debug?.TraceContext(debugContext, $"\t (near-live) Attempting to get data for {downloadSequenceSet?.ToString() ?? "<none>"}");
                }

                // The last argument is cacheEmptyResult; it is false on this near-live path and
                // true on the regular path.
                CallFlowContinuation requestCacheContinuation = Callflow.CreateContinuation(RequestDownloadSequence(debugContext, originalRequest, cacheWarehouse, expectedLength, downloadSequenceSet, false));

                yield return requestCacheContinuation;

                requestCacheContinuation.EndContinuation();

                // Arms the shared state with Context.TimeToWaitInNearLive after every near-live
                // download; later passes read it through IsWaitingForNearLive and GetTimeToWait.
                m_nearLiveState.AwaitUntilNextQuery(Context.TimeToWaitInNearLive);

                GetCacheItemResult
                    result = (GetCacheItemResult)requestCacheContinuation.Result;

                if (originalRequest.CancelToken.IsCancellationRequested)
                {
                    // On cancel, the download result is returned as it is, without the retry
                    // check.
                    yield return new CallFlowReturn(result);
                }

                // An empty near-live result becomes retryable when the context allows it and the
                // last known sequence ends less than NearliveThreshold before now, so
                // GetMultipleCacheEntriesCallflow asks again instead of stopping. Example:
                // threshold 30 s, now 12:00:00, last sequence ending at 11:59:50 qualifies.
                if (result.CacheItemHandles.Count == 0 && Context.CanRetryNearLiveRequest(originalRequest) &&
                    nearLiveSequenceSet != null)
                {
                    if (nearLiveSequenceSet.Sequences.Last().Range.EndTime > DateTime.UtcNow.Subtract(Context.NearliveThreshold))
                    {
                        result = result.AsRetryable();
                    }
                }

                //Here we consider the result complete.
                yield return new CallFlowReturn(result);
            }
            else
            {
                if (Logger.Debug != null)
                {
                    Logger.Debug?.TraceContext(debugContext, $"\t Attempting to get data for sequence set: {sequenceSet?.ToString() ?? "<none>"}");
                }

                CallFlowContinuation requestDownloadContinuation = Callflow.CreateContinuation(RequestDownloadSequence(debugContext, originalRequest, cacheWarehouse, expectedLength, sequenceSet, true));

                yield return requestDownloadContinuation;

                requestDownloadContinuation.EndContinuation();

                // Exploration follows only when not cancelled, when the result says it may pursue
                // past empty data, and when the set's download range ends before its last sequence
                // does, so known recording lies beyond.
                GetCacheItemResult cacheItemResult = (GetCacheItemResult)requestDownloadContinuation.Result;

                //After the first download, we check if it is possible to request more.
                if (!originalRequest.CancelToken.IsCancellationRequested && cacheItemResult.CanPursueDownloadWithEmptyData(originalRequest)
                    && sequenceSet != null && sequenceSet.DownloadQueryRange.EndTime < sequenceSet.Sequences.Last().Range.EndTime)
                {
                    if (Logger.Info != null)
                    {
                        Logger.Info?.TraceContext(debugContext, $"\t Did not get any result from download. Attempting to fetch next data from server.");
                    }

                    CallFlowContinuation continueDownloadContinuation = Callflow.CreateContinuation(RequestAllEmptyDataCallflow(originalRequest, cacheWarehouse, expectedLength, cacheItemResult));

                    yield return continueDownloadContinuation;

                    continueDownloadContinuation.EndContinuation();

                    GetCacheItemResult continuedResult = (GetCacheItemResult)continueDownloadContinuation.Result;

                    // Union merges both handle lists and drops duplicates by equality, keeping the
                    // first result's handles first.
                    cacheItemResult = new GetCacheItemResult(cacheItemResult.CacheItemHandles.Union(continuedResult.CacheItemHandles));
                }

                yield return new CallFlowReturn(cacheItemResult);
            }
        }

        /// <summary>
        /// Looks past an all-empty download for the next real frame. It takes the sequence at the
        /// far edge of the previous result, peeks for the next frame between that edge and the
        /// sequence's end (its start, backward), sizes a download range of about expectedLength
        /// from the frame found, and requests cache for the matching sequence set. It returns an
        /// empty result when no sequence or set is found or when cancelled.
        /// </summary>
        private IEnumerator<IContinuation> RequestAllEmptyDataCallflow(ICacheRequest originalRequest, CacheWarehouse cacheWarehouse, TimeSpan expectedLength, GetCacheItemResult previousRequestResults)
        {
            //Trying to find next value in case we got nothing.
            DateTime
                startTime = DateTime.MinValue,
                limit = DateTime.MinValue;

            SourceSequence
                explorationSourceSequence;

            if (originalRequest.IsForward)
            {
                // Forward uses the last handle of the previous result, backward the first, which
                // is the edge nearest to the unexplored time.
                var previousDownloadResult = previousRequestResults.CacheItemHandles.Last().Value;
                explorationSourceSequence = SequenceWarehouse.SelectSequence(previousDownloadResult.QueryRange.EndTime, originalRequest.IsForward);
                if (explorationSourceSequence != null)
                {
                    // Example: previous query ended at 10:05 and the sequence runs 10:00 to 10:30,
                    // so the search runs from 10:05 to 10:30.
                    startTime = DateTimeHelper.Max(previousDownloadResult.QueryRange.EndTime, explorationSourceSequence.Range.StartTime);
                    limit = explorationSourceSequence.Range.EndTime;
                }
            }
            else
            {
                var previousDownloadResult = previousRequestResults.CacheItemHandles.First().Value;
                explorationSourceSequence = SequenceWarehouse.SelectSequence(previousDownloadResult.QueryRange.StartTime, originalRequest.IsForward);
                if (explorationSourceSequence != null)
                {
                    // Backward mirror: a previous query starting at 10:05 with a sequence from
                    // 09:40 to 10:30 gives a search from 09:40 to 10:05.
                    limit = DateTimeHelper.Min(previousDownloadResult.QueryRange.StartTime, explorationSourceSequence.Range.EndTime);
                    startTime = explorationSourceSequence.Range.StartTime;
                }
            }

            // No sequence beyond the previous result, so nothing is left to explore.
            if (explorationSourceSequence == null)
            {
                yield return new CallFlowReturn(GetCacheItemResult.Empty);
            }
            else
            {
                if (Logger.Debug != null)
                {
                    Logger.Debug?.Trace("PeekNextFrame: {0} -> {1}", Utilities.ToLogTime(startTime), Utilities.ToLogTime(limit));
                }

                CallFlowContinuation peekNextFrameContinuation;

                using (originalRequest.RequestStatus.DoOperation("Peek next frame"))
                {
                    peekNextFrameContinuation = Callflow.CreateContinuation(CacheWarehouse.PeekNextFrame(startTime, limit, explorationSourceSequence.PlaybackSource, originalRequest.IsForward, originalRequest.CancelToken));

                    yield return peekNextFrameContinuation;

                    peekNextFrameContinuation.EndContinuation();
                }

                if (originalRequest.CancelToken.IsCancellationRequested)
                {
                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.Trace("PeekNextFrame: Cancelled.");
                    }
                    yield return new CallFlowReturn(GetCacheItemResult.Empty);
                }

                DateTime? peekNextFrameResult = (DateTime?)peekNextFrameContinuation.Result;

                IDateTimeRange adaptedDownloadRange;

                if (peekNextFrameResult.HasValue)
                {
                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.Trace("PeekNextFrame result: next frame at {0}. We will request more!", Utilities.ToLogTime(peekNextFrameResult.Value));
                    }

                    if (originalRequest.IsForward)
                    {
                        // Example: frame found at 10:12, expectedLength 5 minutes, limit 10:30:
                        // the range is 10:05 to 10:17. The end is capped at the limit.
                        DateTime
                            newEndTime = DateTimeHelper.Min(peekNextFrameResult.Value.Add(expectedLength), limit); ;
                        adaptedDownloadRange = new DateTimeRange(startTime, newEndTime);
                    }
                    else
                    {
                        // Backward mirror: frame at 09:55 with 5 minutes and a start of 09:40
                        // gives 09:50 to 10:05; the start is capped at startTime.
                        DateTime
                            newStartTime = DateTimeHelper.Max(peekNextFrameResult.Value.Subtract(expectedLength), startTime); ;
                        adaptedDownloadRange = new DateTimeRange(newStartTime, limit);
                    }
                }
                else
                {
                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.Trace("PeekNextFrame result: no next frame. End of requests");
                    }

                    // With no next frame, the whole searched span becomes the download range.
                    adaptedDownloadRange = new DateTimeRange(startTime, limit);
                }

                // The sequence set covering the adapted range; null means no sequence there, and
                // the method ends with an empty result.
                var
                    adaptedSequenceSet = SequenceWarehouse.SelectSequenceSet(adaptedDownloadRange, originalRequest.IsForward);

                if (adaptedSequenceSet != null)
                {
                    // Moves the request time to the start (forward) or end (backward) of the
                    // adapted range, so later steps continue from there.
                    originalRequest.PartialRequestTime = originalRequest.IsForward ? adaptedDownloadRange.StartTime : adaptedDownloadRange.EndTime;

                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.Trace($"PeekNextFrame - requesting sequence set: {adaptedSequenceSet}");
                    }

                    CallFlowContinuation requestCacheContinuation;

                    using (originalRequest.RequestStatus.DoOperation("Requesting cache after exploration"))
                    {
                        // Requested with cacheEmptyResult true, as on the regular download path.
                        requestCacheContinuation = Callflow.CreateContinuation(cacheWarehouse.RequestCacheCallflow(adaptedSequenceSet, originalRequest, true));

                        yield return requestCacheContinuation;

                        requestCacheContinuation.EndContinuation();
                    }

                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.Trace($"PeekNextFrame - found {requestCacheContinuation.Result}");
                    }

                    yield return new CallFlowReturn(requestCacheContinuation.Result);
                }

                yield return new CallFlowReturn(GetCacheItemResult.Empty);
            }
        }

        /// <summary>
        /// Downloads one sequence set through the cache warehouse under the request-cache lock. A
        /// null set first triggers a search for the next sequence, a refresh of a widened range of
        /// interest and a new selection. A cached item lying before the set's start (forward) or
        /// after its end (backward) is returned instead of downloading; otherwise the request time
        /// is moved into the set and the warehouse is asked for it.
        /// </summary>
        private IEnumerator<IContinuation> RequestDownloadSequence(String debugContext, ICacheRequest originalRequest, CacheWarehouse cacheWarehouse, TimeSpan expectedLength, SequenceSet sequenceSet, bool cacheEmptyResult)
        {
            // Lock "request cache" sub-callflow
            // to prevent the 'no response' resulting from cancelling
            // before finishing; it's not optimal but it prevents a
            // crash
            using (VerboseCallflowLock callflowlock = new VerboseCallflowLock(m_requestCacheLock, Logger, "Get cache"))
            {
                using (originalRequest.RequestStatus.DoOperation("Request Cache Lock"))
                {
                    // The wait for the lock can be cut short by the token; the check right after
                    // handles that case.
                    yield return callflowlock.Lock().WithCancellation(originalRequest.CancelToken);
                }

                var outerLoopCancellationToken = originalRequest.CancelToken;
                if (outerLoopCancellationToken.IsCancellationRequested)
                {
                    yield return new CallFlowReturn(GetCacheItemResult.Empty);
                }

                GetCacheItemResult result = null;
                outerLoopCancellationToken = originalRequest.CancelToken;


                // Checked again so that, when cancelled, all download steps are skipped and the
                // method ends with an empty result.
                if (!outerLoopCancellationToken.IsCancellationRequested)
                {
                    if (sequenceSet == null)
                    {
                        if (Logger.Info != null)
                        {
                            Logger.Info?.TraceContext(debugContext,
                                "\t No sequence set. Looking for next sequence.");
                        }

                        // Find next
                        CallFlowContinuation findNextSequenceCallflow;

                        using (originalRequest.RequestStatus.DoOperation("Find Next Sequence"))
                        {
                            findNextSequenceCallflow = Callflow.CreateContinuation(
                        SequenceWarehouse.FindNextSequenceCallflow(
                            originalRequest.PartialRequestTime,
                            originalRequest.IsForward,
                            originalRequest.CancelToken));

                            yield return findNextSequenceCallflow;

                            findNextSequenceCallflow.EndContinuation();
                        }

                        // Null means no further sequence was found in that direction; the set then
                        // stays null and only a following cached item, if any, can be returned.
                        SourceSequence
                            sourceSequence = (SourceSequence)findNextSequenceCallflow.Result;

                        if (sourceSequence != null)
                        {
                            // expand the 'range' in which the source
                            // sequence is located by several minutes
                            IDateTimeRange
                                refreshRange = new DateTimeRange(
                                    originalRequest.IsForward
                                        ? originalRequest.RangeOfInterest.StartTime
                                        : sourceSequence.Range.EndTime -
                                          Context.RangeOfInterestExpansion,
                                    originalRequest.IsForward
                                        ? sourceSequence.Range.StartTime + Context.RangeOfInterestExpansion
                                        : originalRequest.RangeOfInterest.EndTime);

                            // The range is cut at the current time; if that puts the start after
                            // the end, both become now, a zero-length range.
                            if (refreshRange.EndTime > DateTime.UtcNow)
                            {
                                refreshRange.EndTime = DateTime.UtcNow;

                                if (refreshRange.StartTime > refreshRange.EndTime)
                                {
                                    refreshRange.StartTime = refreshRange.EndTime;
                                }
                            }

                            if (Logger.Info != null)
                            {
                                Logger.Info?.TraceContext(debugContext,
                                    $"\t Expanding range of interest to {refreshRange.ToString(true)}");
                            }

                            using (originalRequest.RequestStatus.DoOperation("Refresh Expanded Range of Interest"))
                            {
                                CallFlowContinuation refreshRangeCallflow =
                                    Callflow.CreateContinuation(
                                        SequenceWarehouse.RefreshRangeOfInterestCallflow(
                                            refreshRange,
                                            originalRequest.CancelToken));

                                yield return refreshRangeCallflow;

                                refreshRangeCallflow.EndContinuation();
                            }

                            // Finally now we should have a sequence set that is not empty
                            sequenceSet = SequenceWarehouse.SelectSequenceSet(
                                Context,
                                originalRequest.PartialRequestTime,
                                originalRequest.IsForward,
                                expectedLength);
                            if (Logger.Info != null)
                            {
                                Logger.Info?.TraceContext(debugContext,
                                    new TraceEntry("\t Sequence set updated with next sequence...")
                                        .SetDetailedMessage(sequenceSet?.ToString()));
                            }
                        }
                    }

                    // The cached item next to the request time in its direction, or null; below it
                    // is either returned, released or wrapped in the result.
                    Handle<CacheItem> item = cacheWarehouse.GetFollowingItem(originalRequest.PartialRequestTime, originalRequest.IsForward);

                    if (sequenceSet != null)
                    {
                        if (item != null)
                        {
                            // A cached item starting at or before the set (forward), or ending at
                            // or after it (backward), is reached first, so it is returned without
                            // downloading. Example: forward item from 10:00 and set from 10:02:
                            // the item is returned.
                            if ((originalRequest.IsForward && item.Value.QueryRange.StartTime <= sequenceSet.CacheQueryRange.StartTime)
                                || (!originalRequest.IsForward && item.Value.QueryRange.EndTime >= sequenceSet.CacheQueryRange.EndTime)
                                )
                            {
                                if (Logger.Debug != null)
                                {
                                    Logger.Debug?.TraceContext(debugContext,
                                        new TraceEntry(
                                            "\t Found a cache item prior to next expected download sequence...\r\n" +
                                            $" SeekTime={Utilities.ToLogTime(originalRequest.PartialRequestTime)}, SequenceSet={sequenceSet}")
                                            .SetDetailedMessage(item.Value.ToString(true)));
                                }

                                yield return new CallFlowReturn(new GetCacheItemResult(item));
                            }

                            item.Release();
                        }

                        // A forward request before the set's start jumps to it, a backward request
                        // after its end falls back to it. Example: forward at 10:00 with a set
                        // from 10:02 moves to 10:02.
                        if (originalRequest.IsForward && originalRequest.PartialRequestTime < sequenceSet.CacheQueryRange.StartTime)
                        {
                            originalRequest.PartialRequestTime = sequenceSet.CacheQueryRange.StartTime;
                        }
                        else if (!originalRequest.IsForward && originalRequest.PartialRequestTime > sequenceSet.CacheQueryRange.EndTime)
                        {
                            originalRequest.PartialRequestTime = sequenceSet.CacheQueryRange.EndTime;
                        }

                        if (Logger.Debug != null)
                        {
                            Logger.Debug?.TraceContext(debugContext,
                                $"\t Requesting data from CacheWarehouse for {sequenceSet}");
                        }

                        CallFlowContinuation
                            requestCacheContinuation;

                        using (originalRequest.RequestStatus.DoOperation("Requesting cache"))
                        {
                            requestCacheContinuation = Callflow.CreateContinuation(cacheWarehouse.RequestCacheCallflow(sequenceSet, originalRequest, cacheEmptyResult), true);

                            yield return requestCacheContinuation;

                            requestCacheContinuation.EndContinuation();
                        }

                        // The as cast gives null for another result type, and the final return
                        // then substitutes an empty result.
                        result = requestCacheContinuation.Result as GetCacheItemResult;
                        result?.CacheItemHandles.ForEach(r => { });
                    }
                    else
                    {
                        // With no set to download, a following cached item is the only possible
                        // answer.
                        if (item != null)
                        {
                            result = new GetCacheItemResult(item);
                        }
                    }

                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.TraceContext(debugContext, $"\t {nameof(RequestDownloadSequence)} > Completed");
                    }
                }
                else
                {
                    if (Logger.Debug != null)
                    {
                        Logger.Debug?.TraceContext(debugContext, $"\t {nameof(RequestDownloadSequence)} > Cancelled");
                    }
                }

                yield return new CallFlowReturn(result ?? GetCacheItemResult.Empty);
            }
        }

        /// <summary>
        /// Returns true only when a limitation is configured and the request reports that applying
        /// it changed something; the request does the clamping itself.
        /// </summary>
        private bool ApplyArchiveViewingLimitation(ICacheRequest request)
        {
            bool archiveViewingLimitationIsSet = (m_archiveViewingLimitation != TimeSpan.MaxValue);
            if (archiveViewingLimitationIsSet)
            {
                archiveViewingLimitationIsSet = request.ApplyArchiveViewingLimitation(m_archiveViewingLimitation);
            }

            return archiveViewingLimitationIsSet;
        }

        /// <summary>
        /// Clamps the range in place so neither edge is earlier than now minus the limitation, and
        /// returns true whenever a limitation is configured, even if nothing moved. Example:
        /// limitation 24 hours, now day 10 at 12:00: a range from day 8 00:00 to day 9 18:00
        /// becomes day 9 12:00 to day 9 18:00; if both edges were older, both become day 9 12:00.
        /// </summary>
        protected bool ApplyArchiveViewingLimitation(IDateTimeRange dateTimeRange)
        {
            bool archiveViewingLimitationIsSet = (m_archiveViewingLimitation != TimeSpan.MaxValue);

            if (archiveViewingLimitationIsSet)
            {
                DateTime
                    limitTime = DateTime.UtcNow - m_archiveViewingLimitation;
                if (dateTimeRange.StartTime < limitTime)
                {
                    FeatureLog.ArchiveViewingLimitation.Debug?.Trace(
                        "Applying ArchiveViewingLimitation in PlaybackCache, changing StartTime from {0} to {1}",
                        Utilities.ToLogTime(dateTimeRange.StartTime), Utilities.ToLogTime(limitTime));

                    dateTimeRange.StartTime = limitTime;
                }

                if (dateTimeRange.EndTime < limitTime)
                {
                    FeatureLog.ArchiveViewingLimitation.Debug?.Trace(
                        "Applying ArchiveViewingLimitation in PlaybackCache, changing EndTime from {0} to {1}",
                        Utilities.ToLogTime(dateTimeRange.EndTime), Utilities.ToLogTime(limitTime));

                    dateTimeRange.EndTime = limitTime;
                }
            }

            return archiveViewingLimitationIsSet;
        }
        /// <summary>
        /// Each call creates a new session on the shared lock; callers wait for it by yielding
        /// Lock() inside a using block around their work.
        /// </summary>
        private VerboseCallflowLockSession AcquireReadLock(string usage)
        {
            return new VerboseCallflowLockSession(m_readerWriterLock.CreateReadSession(), Logger, usage);
        }

        /// <summary>
        /// Same as the read session but on the writer side; the extra true is passed to the verbose
        /// session wrapper.
        /// </summary>
        private VerboseCallflowLockSession AcquireWriteLock(string usage)
        {
            return new VerboseCallflowLockSession(m_readerWriterLock.CreateWriteSession(), Logger, usage, true);
        }
    }
}
