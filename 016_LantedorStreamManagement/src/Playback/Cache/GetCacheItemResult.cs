namespace Lantedor.StreamManagement.Playback.Cache
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using Diagnostics.Logging;

    #endregion

    /// <summary>
    /// Result of the download for a specific range, cache item is the handled we were provided as a result.
    /// for a given range, but we could leave with cache item that gets larger or get a cache item that has previous
    /// frames in our range was trimmed down.
    /// </summary>
    public class GetCacheItemResult
    {
        /// <summary>
        /// Can this request be retried?
        /// </summary>
        public bool CanRetryRequest { get; protected set; }

        /// <summary>
        /// Handles are owned by whoever holds the result; they must be released, as
        /// ClearEmptyResults and the warehouse do.
        /// </summary>
        readonly List<Handle<CacheItem>> m_cacheItemHandles = new List<Handle<CacheItem>>();

        /// <summary>
        /// The handle we were provided, should always be valid.
        /// </summary>
        public List<Handle<CacheItem>> CacheItemHandles
        {
            get { return m_cacheItemHandles; }
        }

        public GetCacheItemResult(Handle<CacheItem> cacheItem)
            : this(new[]{cacheItem})
        {
        }

        public GetCacheItemResult(IEnumerable<Handle<CacheItem>> cacheItemHandle)
        {
            m_cacheItemHandles.AddRange(cacheItemHandle);
        }

        private GetCacheItemResult()
        {
        }

        /// <summary>
        /// Shared instance with no items; it must not be changed, because every caller receives the
        /// same list.
        /// </summary>
        public static readonly GetCacheItemResult Empty = new GetCacheItemResult();

        /// <summary>
        /// Cache result retryable
        /// </summary>
        /// <returns>Get Cache Item result</returns>
        public virtual GetCacheItemResult AsRetryable()
        {
            // A new result around the same handles; both now refer to them, so they must be
            // released only once.
            return new GetCacheItemResult(m_cacheItemHandles) { CanRetryRequest = true };
        }

        /// <summary>
        /// Release and remove all of the cache items empty result
        /// </summary>
        public void ClearEmptyResults()
        {
            var i = 0;

            // The index moves on only when nothing was removed, so the item that shifts into the
            // freed slot is still checked.
            while (i < m_cacheItemHandles.Count)
            {
                var cacheItemHandle = m_cacheItemHandles[i];

                if (cacheItemHandle.Value.IsDataEmpty)
                {
                    cacheItemHandle.Release();
                    m_cacheItemHandles.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }
        }

        /// <summary>
        /// Checks if the result should be tried again since we did not if data at the time we were doing our request in which case, try again usually after removing the empty result we had.
        /// </summary>
        /// <param name="originalRequest">Original request made to the download manager</param>
        public virtual bool CanPursueDownloadWithEmptyData(ICacheRequest originalRequest)
        {
            // With no items there is nothing to look at, so the request is not continued.
            if (CacheItemHandles.Count == 0)
            {
                return false;
            }

            // Only the last item decides: it is either empty, or its data stops short of the
            // request time in the playback direction.
            CacheItem lastReceivedCacheItem = CacheItemHandles.Last().Value;
            return lastReceivedCacheItem.IsDataEmpty
                 || (originalRequest.IsForward && lastReceivedCacheItem.DataRange.EndTime <= originalRequest.Time)
                 || (!originalRequest.IsForward && lastReceivedCacheItem.DataRange.StartTime >= originalRequest.Time);
        }

        public override string ToString()
        {
            return string.Format("{0} cache entries.\r\n{1}", m_cacheItemHandles.Count, m_cacheItemHandles.Select(c=>c.Value).StringJoin("\r\n"));
        }
    }

    /// <summary>
    /// Specialized down result to be returned when we actually were capable of downloading data during the request.
    /// </summary>
    public class DownloadCacheItemResult : GetCacheItemResult
    {
        /// <summary>
        /// Specifies if the data was contiguous
        /// </summary>
        public bool WasDataDownloaded { get; private set; }

        /// <summary>
        /// Constructor for only one cache items downloaded
        /// </summary>
        /// <param name="cacheItems">List of cache items received</param>
        /// <param name="wasDataDownloaded">Indicates if data was downloaded</param>
        public DownloadCacheItemResult(IEnumerable<Handle<CacheItem>> cacheItems, bool wasDataDownloaded) : base(cacheItems)
        {
            WasDataDownloaded = wasDataDownloaded;
        }

        /// <summary>
        /// Cache result retryable
        /// </summary>
        /// <returns>Get Cache Item result</returns>
        public override GetCacheItemResult AsRetryable()
        {
            return new DownloadCacheItemResult(CacheItemHandles, WasDataDownloaded) { CanRetryRequest = true };
        }

        /// <summary>
        /// Check is it's necessary to request again data because the recieved cache item is empty.
        /// </summary>
        /// <param name="originalRequest">Original request made to the download manager</param>
        public override bool CanPursueDownloadWithEmptyData(ICacheRequest originalRequest)
        {
            // When nothing was downloaded, the request may always go on, whatever the items hold.
            return !WasDataDownloaded || base.CanPursueDownloadWithEmptyData(originalRequest);
        }
    }
}
