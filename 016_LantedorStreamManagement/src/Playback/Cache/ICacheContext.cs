using System;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Context for caching
    /// </summary>
    public interface ICacheContext
    {
        /// <summary>
        /// Gets the minimum length of cache process at once.
        /// </summary>
        /// <returns>the minimum cache length time span.</returns>
        TimeSpan MinimumCacheLength(ICacheRequest request);

        /// <summary>
        /// Gets the maximum cache length process at once.
        /// </summary>
        /// <returns>The cache length time span.</returns>
        TimeSpan CacheExpansionLength(ICacheRequest request);

        /// <summary>
        /// Gets the expansion of cacheable sequences
        /// </summary>
        /// <value>The cache expansion.</value>
        TimeSpan RangeOfInterestExpansion { get; }

        /// <summary>
        /// Gets the cache query timeout.
        /// </summary>
        /// <value>The cache query timeout.</value>
        int CacheQueryTimeout { get; }

        /// <summary>
        /// Gets the expansion threshold indicating the remaining amount of time left to start expanding.
        /// </summary>
        TimeSpan ExpansionThreshold { get; }

        /// <summary>
        /// Gets the minimum sequence length.
        /// </summary>
        /// <value>The minimum sequence length.</value>
        TimeSpan MinimumSequenceLength { get; }

        /// <summary>
        /// Gets a value indicating whether it is a full cache expansion or not.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is full cache expansion; otherwise, <c>false</c>.
        /// </value>
        bool IsFullExpansion { get; }

        /// <summary>
        /// Gets the minimum length an item must have to be downloaded
        /// </summary>
        /// <value>The minimum length to download.</value>
        TimeSpan MinimumSequenceLengthToDownload { get; }

        /// <summary>
        /// Gets the time to wait in live.
        /// </summary>
        /// <value>The time to wait in live.</value>
        TimeSpan TimeToWaitInNearLive { get; }

        /// <summary>
        /// Gets the near live threshold.
        /// </summary>
        /// <value>The near live threshold.</value>
        TimeSpan NearliveThreshold { get; }

        /// <summary>
        /// Gets the time adjustment that should be applied to the first cache request, when starting.
        /// This is needed to account for the time spend within the RtspStreamer between the time we start the
        /// cache request and the time we actually ask for data from that cache request.
        /// </summary>
        /// <value>The first cache request adjustment.</value>
        TimeSpan FirstCacheRequestAdjustment { get; }

        /// <summary>
        /// Takes the expected length and returns the minimum sequence length to download when near
        /// live.
        /// </summary>
        TimeSpan MinimumSequenceLengthToDownloadNearLive(TimeSpan expectedLength);
        /// <summary>
        /// Decides whether a near-live cache request may be issued again.
        /// </summary>
        bool CanRetryNearLiveRequest(ICacheRequest cacheRequest);
    }
}
