using System;
using System.Threading;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Defines the cache request.
    /// </summary>
    public interface ICacheRequest
    {
        /// <summary>
        /// Gets the time.
        /// </summary>
        /// <value>The time.</value>
        DateTime Time { get; }
      

        /// <summary>
        /// Gets or sets the partial request time.
        /// </summary>
        /// <value>The partial request time.</value>
        DateTime PartialRequestTime { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is first request.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is first request; otherwise, <c>false</c>.
        /// </value>
        bool IsFirstRequest { get; }

        /// <summary>
        /// Gets the range of interest.
        /// </summary>
        /// <value>The range of interest.</value>
        IDateTimeRange RangeOfInterest { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is forward.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is forward; otherwise, <c>false</c>.
        /// </value>
        bool IsForward { get; }

        /// <summary>
        /// Gets the time spend since the session started.
        /// </summary>
        TimeSpan ElapsedTimeSinceStart { get; }

        /// <summary>
        /// Gets the cancelation token.
        /// </summary>
        CancellationToken CancelToken { get; }

        /// <summary>
        /// Applies the archive viewing limitation.
        /// </summary>
        /// <param name="archiveViewingLimitation">The archive viewing limitation.</param>
        bool ApplyArchiveViewingLimitation(TimeSpan archiveViewingLimitation);

        /// <summary>
        /// Gets or sets the status of the request.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        CacheRequestStatus RequestStatus { get; set; }
    }
}
