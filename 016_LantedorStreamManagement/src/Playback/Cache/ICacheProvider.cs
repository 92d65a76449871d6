using System;
using System.Collections.Generic;
using System.Threading;

using Lantedor.Concurrency;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Builds and expands cache items for a request over a set of sequences, running as callflows.
    /// </summary>
    public interface ICacheProvider
    {
        /// <summary>
        /// Gets the expiry policy.
        /// </summary>
        ICacheExpiryPolicy ExpiryPolicy { get; }

        /// <summary>
        /// Gets the cache item callFlow.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="sequenceSet">The SequenceSet</param>
        /// <param name="context">The context.</param>
        /// <param name="cacheEmptyResults">Whether empty results must be cached.</param>
        IEnumerator<IContinuation> GetCacheItemCallflow(ICacheRequest request, SequenceSet sequenceSet, ICacheContext context, bool cacheEmptyResults);

        /// <summary>
        /// Expands the cache item.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="sequenceSet">The SequenceSet</param>
        /// <param name="cacheItemToExpand">The cache item to expand.</param>
        /// <param name="context">The context.</param>
        /// <param name="cacheEmptyResults">Whether empty results must be cached.</param>
        IEnumerator<IContinuation> ExpandCacheItemCallflow(ICacheRequest request, SequenceSet sequenceSet, Handle<CacheItem> cacheItemToExpand, ICacheContext context, bool cacheEmptyResults);

        /// <summary>
        /// Looks for the first frame from startTime toward limit in one source, in the given
        /// direction; stops when ct is cancelled.
        /// </summary>
        IEnumerator<IContinuation> PeekNextFrame(DateTime startTime, DateTime limit, IPlaybackSource playbackSource, bool isForward, CancellationToken ct);
    }
}
