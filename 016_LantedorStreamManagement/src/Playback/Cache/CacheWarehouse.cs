namespace Lantedor.StreamManagement.Playback.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Diagnostics.Logging;
    using Concurrency;
    using Utils;

    /// <summary>
    /// The core class that the outside world interacts with. It contains a collection of cache items and allows
    /// users to find which cache item a user is asking about.
    /// </summary>
    public class CacheWarehouse : IDisposable
    {
        #region Private Members

        /// <summary>
        /// All items owned by this warehouse; disposed with it, so nothing may use them after
        /// Dispose.
        /// </summary>
        private readonly CacheItemCollection m_cacheItemCollection;
        private readonly ICacheProvider m_cacheProvider;
        private readonly CacheContext m_context;
        private readonly IInstanceLogger m_logger;
        private bool m_isDisposed;

        #endregion

        #region Events

        /// <summary>
        /// A change to the boundaries of the stored data has occurred. Cached results may now be available.
        /// </summary>
        public event EventHandler<CacheBoundariesChangedEventArgs> CacheBoundariesChanged; 

        #endregion

        #region Constructors

        internal CacheWarehouse(CacheContext context, ICacheProvider cacheProvider)
        {
            m_context = context;
            m_cacheProvider = cacheProvider;
            // Subscribed for the lifetime of the warehouse and removed in Dispose; without the
            // removal the provider's policy would keep this instance reachable and keep calling
            // into a disposed collection.
            m_cacheProvider.ExpiryPolicy.Expiry += OnCacheForcedExpiry;
            m_cacheItemCollection = new CacheItemCollection(m_context);
            m_logger = GlobalLogManager.CreateInstanceLogger(this, context.FriendlyName);
        }

        #endregion
  
        #region Public methods

        /// <summary>
        /// Release the references in m_cacheItemCollection
        /// </summary>
        public void Dispose()
        {
            // Dispose may be called more than once; the flag makes later calls do nothing so the
            // collection and logger are not disposed twice.
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposed = true;

            m_cacheProvider.ExpiryPolicy.Expiry -= OnCacheForcedExpiry;
            m_cacheItemCollection.Dispose();
            m_logger.Dispose();
        }

        private void OnCacheForcedExpiry(object sender, EventArgs e)
        {
            m_logger.TraceInformation("Expiry policy triggered a forced expiry. Deleting expired cache right away");
            // Runs on whatever thread raises the policy event, so deletion must not rely on being
            // called from a request.
            DeleteExpiredCache();
        }

        /// <summary>
        /// Add new CacheItems to the CacheWarehouse
        /// </summary>
        /// <param name="cacheItems">New cache items</param>
        /// <param name="incremental">True if this is an incremental change, false otherwise</param>
        public void Fill(List<CacheItem> cacheItems, bool incremental)
        {
            // Items are added one at a time so that one refused item does not stop the rest; only
            // accepted items contribute boundaries.
            m_logger.Info.Maybe(logger => logger.Trace("Fill > Filling cache of {0} cache items (Incremental={1})", cacheItems.Count, incremental));

            var boundaries = new List<IDateTimeRange>();
            foreach (var cacheItem in cacheItems)
            {
                try
                {
                    // Added with no sequence set, unlike downloaded items, which are added with
                    // the request's sequence set.
                    m_cacheItemCollection.Add(cacheItem, null);
                    boundaries.AddRange(cacheItem.ComputeVisibleFrameRange());
                }
                catch (Exception e)
                {
                    m_logger.TraceWarning(new TraceEntry("Cache item was refused on deserialization...") { Exception = e}.SetDetailedMessage(cacheItem.ToString()));

                    // free the memory used by the cache item and dispose it
                    cacheItem.Erase();
                    // A refused item is erased and disposed here, so the caller must not use it
                    // afterwards, yet it is still listed in the debug output below.
                    cacheItem.Dispose();
                }
            }

            // Raised even when every item was refused, in which case the boundaries list is empty.
            CacheBoundariesChanged.Raise(this, new CacheBoundariesChangedEventArgs(boundaries, incremental));

            if (m_logger.IsDebugEnabled)
            {
                var b = new StringBuilder();
                foreach (var cacheItem in cacheItems)
                {
                    b.AppendLine(cacheItem.ToString());
                }

                m_logger.Debug.Maybe(logger=>logger.Trace(new TraceEntry(string.Format("{0} new cache item(s) added...", cacheItems.Count)).SetDetailedMessage(b.ToString())));
            }
        }

        /// <summary>
        /// Get the clusters of data contained in the CacheWarehouse
        /// </summary>
        /// <returns>List of the boundaries of each cluster</returns>
        public List<IDateTimeRange> GetBoundaries()
        {
            return m_cacheItemCollection.GetBoundaries();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public IEnumerator<IContinuation> RequestCacheCallflow(SequenceSet originalSequenceSet, ICacheRequest originalRequest, bool cacheEmptyResults)
        {
            // Works on a copy whose query range starts as the original cache query range, so the
            // caller's sequence set is left as it was while this method narrows it.
            var adaptedSequenceSet = new SequenceSet(originalSequenceSet, originalSequenceSet.CacheQueryRange);
            var isForward = originalRequest.IsForward;
            // Expired items are dropped first so they can neither answer the request nor be picked
            // for expansion.
            DeleteExpiredCache();

            m_logger.Info.Maybe(logger => logger.Trace("Requesting cache entry for SequenceSet ({0}) at seek time {1}", adaptedSequenceSet, originalRequest.PartialRequestTime.ToLogTime()));
            Handle<CacheItem> availableCacheItem;

            bool isItemExpandable;
            // Loops while a stored item is found but has no data in the requested direction: the
            // request time moves past that item's query range and the lookup is tried again. The
            // loop exits either by yielding a found item or once no item covers the time.
            do
            {
                availableCacheItem = GetCacheEntry(originalRequest.PartialRequestTime, isForward, out isItemExpandable);
                if (availableCacheItem != null)
                {
                    if (availableCacheItem.Value.IsDataEmpty == false)
                    {
                        // Forward, data ending at or before the request time is of no use;
                        // backward, data starting at or after it. Empty items are handed back as
                        // they are.
                        if ((isForward && availableCacheItem.Value.DataRange.EndTime <= originalRequest.PartialRequestTime) ||
                            (!isForward && availableCacheItem.Value.DataRange.StartTime >= originalRequest.PartialRequestTime))
                        {
                            m_logger.Debug.Maybe(logger => logger.Trace(new TraceEntry("Existing cache found but does not contain interesting data. Partial request time will be updated to {0}...", (isForward ? availableCacheItem.Value.QueryRange.EndTime : availableCacheItem.Value.QueryRange.StartTime).ToLogTime(true))
                                                                    .SetDetailedMessage(availableCacheItem.Value.ToString(true))));

                            // Cache was found to not contain data being asked for...
                            originalRequest.PartialRequestTime = isForward ? availableCacheItem.Value.QueryRange.EndTime : availableCacheItem.Value.QueryRange.StartTime;
                            // The handle is released before the next lookup because it is not
                            // returned to the caller.
                            availableCacheItem.Release();
                            continue;
                        }
                    }

                    m_logger.Debug.Maybe(logger => logger.Trace(new TraceEntry("No cache to update. Cache entry already exists and will be provided...")
                                                            .SetDetailedMessage(availableCacheItem.Value.ToString(true))));

                    // The handle's ownership passes to the caller through the result.
                    yield return new CallFlowReturn(new GetCacheItemResult(availableCacheItem));
                    yield break;
                }
            } while (availableCacheItem != null);

            //Determines if there is an expandable cache item for the request, and adapt the request to fit correctly
            var cacheItemToExpand = AdaptSequenceSetToExistingCache(adaptedSequenceSet, originalRequest.PartialRequestTime, isItemExpandable);

            //Case of a Gap in a Seek
            //If DownloadQueryRange is too small, were going to expand the DownloadQueryRange by a buffer (expandIfNeeded), 
            //so the repository server doesn't get flooded with requests.
            if (adaptedSequenceSet.DownloadQueryRange.SpanBetweenBoundaries < m_context.MinimumSequenceLengthToDownload)
            {
                // The first choice is released because the query range is widened and the
                // adaptation is done again.
                cacheItemToExpand?.Release();

                if (isForward)
                {
                    adaptedSequenceSet.CacheQueryRange.EndTime = adaptedSequenceSet.DownloadQueryRange.EndTime;
                    // Pads the query to the minimum length on the side away from playback. For
                    // example, with a 10 s minimum and a 4 s query span, a forward request moves
                    // the start back by 6 s.
                    adaptedSequenceSet.CacheQueryRange.StartTime -= m_context.MinimumSequenceLengthToDownload - adaptedSequenceSet.CacheQueryRange.SpanBetweenBoundaries;
                }
                else
                {
                    adaptedSequenceSet.CacheQueryRange.StartTime = adaptedSequenceSet.DownloadQueryRange.StartTime;
                    adaptedSequenceSet.CacheQueryRange.EndTime += m_context.MinimumSequenceLengthToDownload - adaptedSequenceSet.CacheQueryRange.SpanBetweenBoundaries;
                }


                m_logger.Debug.Maybe(logger => logger.Trace(new TraceEntry("Download query range was smaller than the minimum length to download. Expanding it to fit...")
                                                .SetDetailedMessage(string.Format("DownloadQueryRange was : {0}\r\nCache Query range is now : {1}",
                                                adaptedSequenceSet.DownloadQueryRange, adaptedSequenceSet.CacheQueryRange))));

                //Update the cache item to expand, in case we're still after a gap
                cacheItemToExpand = AdaptSequenceSetToExistingCache(adaptedSequenceSet, originalRequest.PartialRequestTime, isItemExpandable);
            }

            m_logger.Info.Maybe(logger => logger.Trace("Updating cache {0} at time {1}", isForward ? "forward" : "backward", adaptedSequenceSet));

            CallFlowContinuation continuation;
            // Growing an existing item is preferred when one was found; otherwise a new item is
            // downloaded.
            if (cacheItemToExpand != null)
            {
                continuation = Callflow.CreateContinuation(m_cacheProvider.ExpandCacheItemCallflow(originalRequest, adaptedSequenceSet, cacheItemToExpand, m_context.UserContext, cacheEmptyResults), m_context.CacheQueryTimeout);
            }
            else
            {
                continuation = Callflow.CreateContinuation(m_cacheProvider.GetCacheItemCallflow(originalRequest, adaptedSequenceSet, m_context.UserContext, cacheEmptyResults), m_context.CacheQueryTimeout);
            }

            yield return continuation;
            // The result is read only after the continuation has ended; a null result is treated
            // the same as an empty one.
            continuation.EndContinuation();
            var downloadedCacheItems = (GetCacheItemResult)continuation.Result;
            
            if (downloadedCacheItems == null || downloadedCacheItems.CacheItemHandles.Count == 0)
            {
                // Nothing came back, so the handle kept for expansion must be released here or it
                // would never be released.
                cacheItemToExpand?.Release();

                m_logger.Info.Maybe(logger => logger.Trace("Request returned no elements. {0}", originalRequest.CancelToken.IsCancellationRequested ? "Cancelled." : "No cache was found."));

                yield return new CallFlowReturn(GetCacheItemResult.Empty);
                yield break;
            }
   
            m_logger.Info.Maybe(logger => logger.Trace("Downloaded {0} item(s)", downloadedCacheItems.CacheItemHandles.Count));

            // If the provider returned only new items, the neighbour was not grown and its handle
            // is no longer needed.
            if (cacheItemToExpand != null && !downloadedCacheItems.CacheItemHandles.Contains(cacheItemToExpand))
            {
                cacheItemToExpand.Release("Releasing since we choose to not expand, we downloaded a completely new cache item.");
            }

            foreach (var cacheItem in downloadedCacheItems.CacheItemHandles)
            {
                // The grown item is already in the collection; adding it again would duplicate it.
                if (cacheItem != cacheItemToExpand)
                {
                    m_logger.Debug.Maybe(logger => logger.Trace(new TraceEntry("Adding new CacheItem to CacheItemCollection...").SetDetailedMessage(cacheItem.Value.ToString(true))));

                    // the cache item that was downloaded is now sitting in our request sequence set.
                    m_cacheItemCollection.Add(cacheItem.Value, adaptedSequenceSet);
                }

                // Raised for every returned item, grown or new, as an incremental change.
                CacheBoundariesChanged.Raise(this, new CacheBoundariesChangedEventArgs(cacheItem.Value.ComputeVisibleFrameRange(), true));
            }

            yield return new CallFlowReturn(downloadedCacheItems);
        }

        public IEnumerator<IContinuation> PeekNextFrame(DateTime startTime, DateTime limit, IPlaybackSource playbackSource, bool isForward, CancellationToken ct)
        {
            return m_cacheProvider.PeekNextFrame(startTime, limit, playbackSource, isForward, ct);
        }
        #endregion

        #region Debug methods

        /// <summary>
        /// Print the CacheWarehouse to the Debug output
        /// </summary>
        [UserCommand("Playback cache commands")]
        [DebugMethod(DisplayName = "DisplayCacheWarehouse", Description = "Display data contains in the cachewarehouses.")]
        public void DisplayCacheWarehouse()
        {
            var debugInfo = DebugMethodContext.Output;
            try
            {
                debugInfo.Append(m_cacheItemCollection.ToString(true));
            }
            catch (Exception e)
            {
                debugInfo.AppendFormat("Exception in DisplayCacheWarehouse.  Description: {0}", e.Message);
            }
        }

        /// <summary>
        /// Print the content of a specified cache Item (which number was obtainted with the method "DisplayCacheWarehouse") to the Debug output 
        /// </summary>
        [UserCommand("Playback cache commands")]
        [DebugMethod(DisplayName = "DisplayCacheItem", Description = "Display data contains a specified cache item (number obtained via \"DisplayCacheWarehouse\")")]
        public void DisplayCacheWarehouse(int cacheItemNumber)
        {
            var debugInfo = DebugMethodContext.Output;
            try
            {
                debugInfo.Append(m_cacheItemCollection.ToString(cacheItemNumber));
            }
            catch (Exception e)
            {
                debugInfo.AppendFormat("Exception in DisplayCacheWarehouse.  Description: {0}", e.Message);
            }
        }

        /// <summary>
        /// Clear The content of the cache
        /// </summary>
        [UserCommand("Playback cache commands")]
        [DebugMethod(DisplayName = "Clear cache", Description = "Clears the content of the cachewarehouses.")]
        public void ClearCacheWarehouse()
        {
            try
            {
                ClearCacheWarehouse(false);
                DebugMethodContext.Output.AppendFormat("Cache cleared");
            }
            catch (Exception e)
            {
                DebugMethodContext.Output.AppendFormat("Failed clearing cache.\r\n{0}", e);
            }
        }

        /// <summary>
        /// Clear The content of the cache
        /// </summary>
        /// <param name="keepPersistent">True if persistent cache should be kept. False otherwise</param>
        public void ClearCacheWarehouse(bool keepPersistent)
        {
            try
            {
                m_cacheItemCollection.Clear(keepPersistent);
                var boundaries = m_cacheItemCollection.GetBoundaries();
                CacheBoundariesChanged.Raise(this, new CacheBoundariesChangedEventArgs(boundaries, false));
            }
            catch (Exception e)
            {
                m_logger.Warning.Maybe(logger => logger.Trace(e, "Failed to clear cache..."));
            }
        } 

        #endregion

        #region Diet method

        /// <summary>
        /// Returns the number of bytes the collection freed. The boundaries event is raised only
        /// when that number is above zero.
        /// </summary>
        internal long Diet(double percentage)
        {
            var byteFreed = m_cacheItemCollection.Diet(percentage);

            m_logger.Info.Maybe(
                logger => logger.Trace(
                    "Was requested to free {0:0.00}%. Was able to free {1} bytes",
                    percentage * 100,
                    byteFreed));

            // If some bytes were effectively freed, raise cache changed event
            if (byteFreed > 0)
            {
                var boundaries = m_cacheItemCollection.GetBoundaries();
                CacheBoundariesChanged.Raise(this, new CacheBoundariesChangedEventArgs(boundaries, false));

                // The check is on the information level, but the message is written at debug
                // level, so it is built and then dropped when only information is enabled.
                if (m_logger.IsInformationEnabled)
                {
                    // Min and Max would throw on an empty list, so an empty cache is logged as
                    // "<empty>".
                    var entireCacheRange = boundaries.Count > 0
                                        ? new DateTimeRange(
                                            boundaries.Min(boundary => boundary.StartTime),
                                            boundaries.Max(boundary => boundary.EndTime))
                                        : null;

                    var b = new StringBuilder();
                    foreach (var boundary in boundaries)
                    {
                        b.AppendLine(boundary.ToString());
                    }

                    m_logger.Debug.Maybe(logger => logger.Trace(new TraceEntry(string.Format("Diet of {0} bytes changed boundaries. New boundaries: {1}", byteFreed, entireCacheRange ?? (object)"<empty>")).SetDetailedMessage(b.ToString())));                    
                }
            }

            return byteFreed;
        }
        #endregion

        #region Cache Item test methods


        /// <summary>
        /// Gets the cache entry at the given time
        /// </summary>
        /// <param name="time">Time at which to retrieve the cache entry</param>
        /// <param name="isForward">Is the entry for forward playback</param>
        /// <returns>The cache entry found at the given time or null if none</returns>
        internal Handle<CacheItem> GetCacheEntry(DateTime time, bool isForward)
        {
            // This overload clears expired items first; the protected overload used inside the
            // request loop does not, because the request has already done so.
            DeleteExpiredCache();

            bool ignored;
            return GetCacheEntry(time, isForward, out ignored);
        }

        /// <summary>
        /// Gets the cache entry at the given time
        /// </summary>
        /// <param name="time">Time at which to retrieve the cache entry</param>
        /// <param name="isForward">Is the entry for forward playback</param>
        /// <param name="isItemExpandable">True if the item is expandable, false otherwise</param>
        /// <returns>The cache entry found at the given time or null if none</returns>
        protected virtual Handle<CacheItem> GetCacheEntry(DateTime time, bool isForward, out bool isItemExpandable)
        {
            var cacheItem = m_cacheItemCollection.GetCacheItem(time, isForward);
            // When no item is found, this counts as expandable, so a new download may still grow a
            // neighbour.
            isItemExpandable = cacheItem == null || cacheItem.Value.CanExpand;
            return cacheItem;
        }


        public virtual Handle<CacheItem> GetFollowingItem(DateTime time, bool isForward)
        {
            return m_cacheItemCollection.FindFollowingItem(time, isForward);
        }

        public virtual Handle<CacheItem> GetPlaybableCache(DateTime time, bool isForward, bool isFirstRequest)
        {
            return m_cacheItemCollection.FindPlayableItem(time, isForward, isFirstRequest);
        } 
        #endregion
 
        #region Private methods

        /// <summary>
        /// Modifies the sequence set to adapt it to existing cache according to forward / backward 
        /// </summary>
        /// <param name="sequenceSet">Sequence set to be updated</param>
        /// <param name="seekTime">Time from which the updated query will be played</param>
        /// <param name="isItemExpandable">True if the cache item is still expandable</param>
        /// <returns>Cache item in the cache collection that is expandable</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private Handle<CacheItem> AdaptSequenceSetToExistingCache(SequenceSet sequenceSet, DateTime seekTime, bool isItemExpandable)
        {
            m_logger.Info.Maybe(logger => logger.Trace("AdaptSequenceSetToExistingCache > Adapting {0} at {1} (Expandable={2}", sequenceSet, seekTime.ToLogTime(true), isItemExpandable));
            // Gaps of the query range that no stored item covers.
            var nonCachedRanges = m_cacheItemCollection.ExcludeCachedRanges(sequenceSet.CacheQueryRange).ToList();
            m_logger.Debug.Maybe(logger => logger.Trace(new TraceEntry(string.Format("Computing the non-cached ranges inside {0} returned {1} possible ranges...", sequenceSet.CacheQueryRange, nonCachedRanges.Count()))
                                                        .SetDetailedMessage(nonCachedRanges.StringJoin("\r\n"))));
            IDateTimeRange downloadQueryRange;

            // Find range containing our request
            try
            {
                // Exactly one gap must contain the seek time; none or several throws, is logged
                // with the full cache content, and is rethrown so the request fails.
                downloadQueryRange = nonCachedRanges.Single(nonCachedRange => nonCachedRange.ContainsTime(seekTime));
            }
            catch (Exception e)
            {
                var msg = string.Format("Could not find a non-cached range containing our seek time ({0})...", seekTime.ToLogTime(true));

                var b = new StringBuilder();
                b.AppendLine(string.Format("sequenceSet.DownloadQueryRange: {0}", sequenceSet.DownloadQueryRange.ToString(true)));
                b.AppendLine(string.Format("sequenceSet.CacheQueryRange: {0}", sequenceSet.CacheQueryRange.ToString(true)));
                b.AppendLine("Non cached ranges:");
                b.AppendLine(nonCachedRanges.Select(x=>x.ToString(true)).StringJoin("\r\n\t"));
                b.AppendLine("Full cache content:");
                b.AppendLine(m_cacheItemCollection.ToString());
                
                m_logger.TraceWarning(new TraceEntry(msg) { DetailedMessage = b.ToString(), Exception = e});
                throw new Exception(msg, e);
            }

            // The Precision range will hold our range minus any cache that we're using for the boundaries.
            var updatedDownloadQueryRange = new PrecisionDateTimeRange(downloadQueryRange.StartTime, downloadQueryRange.EndTime);

            // Check what precedes our updatedDownloadQueryRange's StartTime in cache...
            var previousExpandableCacheItem = m_cacheItemCollection.GetPreviousExpandableCacheItem(updatedDownloadQueryRange.StartTime);
            // The handle found before the gap is kept as the item to expand, subject to the checks
            // at the end of this method.
            if (previousExpandableCacheItem != null)
            {
                var initialSequenceSetQuery = new DateTimeRange(sequenceSet.CacheQueryRange);
                var initialDownloadSequenceSetQuery = new PrecisionDateTimeRange(updatedDownloadQueryRange);

                sequenceSet.CacheQueryRange.StartTime = previousExpandableCacheItem.Value.QueryRange.EndTime;
                // Download resumes at the end of the neighbour's data, which may come before the
                // end of its query range; an empty neighbour has only its query range to use.
                updatedDownloadQueryRange.StartTime = previousExpandableCacheItem.Value.IsDataEmpty
                                                            ? previousExpandableCacheItem.Value.QueryRange.EndTime
                                                            : previousExpandableCacheItem.Value.DataRange.EndTime;

                // Also if the cache is for the same source and we have a timestamp, use it as starting timestamp
                if (previousExpandableCacheItem.Value.Source.Equals(sequenceSet.Source) && previousExpandableCacheItem.Value.IsDataEmpty == false)
                {
                    // The RTP timestamp is carried over only from data of the same source, because
                    // timestamps from another source would not line up.
                    updatedDownloadQueryRange.StartRtpTimestamp = previousExpandableCacheItem.Value.DataRange.StopRtpTimestamp;
                }

                m_logger.Debug.Maybe(logger =>
                    logger.Trace(new TraceEntry("Expanding sequence set with previous cache item...").SetDetailedMessage(
                        string.Format("Query range start {0} will become {1}\r\n", initialSequenceSetQuery.StartTime.ToLogTime(), sequenceSet.CacheQueryRange.StartTime.ToLogTime()) +
                        string.Format("Range to download {0} will become {1}{2}", initialDownloadSequenceSetQuery.StartTime.ToLogTime(), updatedDownloadQueryRange.StartTime.ToLogTime(), updatedDownloadQueryRange.StartRtpTimestamp.HasValue ? string.Format(" ({0}", updatedDownloadQueryRange.StartRtpTimestamp) : ""))));
            }

            // Check what follows our updatedDownloadQueryRange's EndTime in cache...
            var followingExpandableCacheItem = m_cacheItemCollection.GetNextExpandableCacheItem(updatedDownloadQueryRange.EndTime);
            if (followingExpandableCacheItem != null)
            {
                var initialSequenceSetQuery = new DateTimeRange(sequenceSet.CacheQueryRange);
                var initialDownloadSequenceSetQuery = new PrecisionDateTimeRange(updatedDownloadQueryRange);

                // Only times are set here; the neighbour is not expanded, so its handle is
                // released straight away.
                sequenceSet.CacheQueryRange.EndTime = followingExpandableCacheItem.Value.QueryRange.StartTime;
                updatedDownloadQueryRange.EndTime = followingExpandableCacheItem.Value.QueryRange.StartTime;

                // Also if the cache is for the same source and we have a timestamp, use it as starting timestamp
                if (followingExpandableCacheItem.Value.Source.Equals(sequenceSet.Source) && followingExpandableCacheItem.Value.IsDataEmpty == false)
                {
                    updatedDownloadQueryRange.StopRtpTimestamp = followingExpandableCacheItem.Value.DataRange.StartRtpTimestamp;
                }

                followingExpandableCacheItem.Release();

                m_logger.Debug.Maybe(logger => 
                    logger.Trace(new TraceEntry("Expanding sequence set to next cache item...").SetDetailedMessage(
                        string.Format("Query range end {0} will become {1}", initialSequenceSetQuery.EndTime.ToLogTime(), sequenceSet.CacheQueryRange.StartTime.ToLogTime()) +
                        string.Format("Range to download {0} will become {1}{2}", initialDownloadSequenceSetQuery.EndTime.ToLogTime(), updatedDownloadQueryRange.EndTime.ToLogTime(), updatedDownloadQueryRange.StopRtpTimestamp.HasValue ? string.Format(" ({0})", updatedDownloadQueryRange.StopRtpTimestamp) : ""))));
            }

            // If we found modified the query range
            if (updatedDownloadQueryRange.Equals(sequenceSet.DownloadQueryRange) == false)
            {
                m_logger.Info.Maybe(logger => logger.Trace("Sequence set was trimmed according to existing cache ({0} turned to {1})", sequenceSet.DownloadQueryRange, updatedDownloadQueryRange));
                sequenceSet.DownloadQueryRange = updatedDownloadQueryRange;
            }

            // Make sure that previous cache item can still be expanded with the update
            if (previousExpandableCacheItem != null)
            {
                // The neighbour before the gap is returned for expansion only when expansion is
                // allowed and it shares the request's source; otherwise the range stays narrowed
                // but the download will create a new item.
                if (isItemExpandable == false || previousExpandableCacheItem.Value.Source.Equals(sequenceSet.Source) == false)
                {
                    previousExpandableCacheItem.Release();
                    previousExpandableCacheItem = null;
                }
            }

            return previousExpandableCacheItem;
        }

        /// <summary>
        /// Deletes the entries from the cachewarehouse with an expire date in the past.
        /// </summary>
        private void DeleteExpiredCache()
        {
            // the lock is taken inside the delete method to make sure we are the only critical part of the deletion.
            var numberDeleted = m_cacheItemCollection.DeleteExpiredCache(m_cacheProvider.ExpiryPolicy.GetInvalidEntries);

            if (numberDeleted > 0)
            {
                // raising event for new Boundaries
                CacheBoundariesChanged.Raise(this,new CacheBoundariesChangedEventArgs(m_cacheItemCollection.GetBoundaries(), false));
            }
        } 
        #endregion Private methods
    }
}
