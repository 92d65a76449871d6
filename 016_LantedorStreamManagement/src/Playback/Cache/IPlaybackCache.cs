using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Concurrency;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Playback cache offering roadmap and cache retrieval through Begin/End pairs and callflows.
    /// </summary>
    public interface IPlaybackCache
    {
        /// <summary>
        /// Requests the roadmap for the specified range of interest.
        /// </summary>
        /// <param name="rangeOfInterest">The range of interest.</param>
        /// <param name="ct">The ct.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        IAsyncResult BeginGetRoadMap(IDateTimeRange rangeOfInterest, CancellationToken ct, AsyncCallback callback,
                                     object state);

        /// <summary>
        /// Ends the get roadmap.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns>The roadmap</returns>
        List<SourceSequence> EndGetRoadMap(IAsyncResult asyncResult);

        /// <summary>
        /// Callflow variant that gathers every sequence overlapping the range of interest.
        /// </summary>
        IEnumerator<IContinuation> GetAllSequences(IDateTimeRange rangeOfInterest, CancellationToken ct);

        /// <summary>
        /// Gets the cache.
        /// </summary>
        /// <param name="cacheRequest">The cache request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        IAsyncResult BeginGetCache(ICacheRequest cacheRequest, AsyncCallback callback, object state);

        /// <summary>
        /// Ends the get cache.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        List<Handle<CacheItem>> EndGetCache(IAsyncResult asyncResult);

        /// <summary>
        /// Provides a callback to dispose all cache content prior to releasing all locks.
        /// It forbids any further use of the instance ouside this callback.
        /// </summary>
        IEnumerator<IContinuation> DisposeCallflow();
    }
}
