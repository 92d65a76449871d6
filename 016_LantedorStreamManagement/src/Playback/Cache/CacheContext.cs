/*
 * Exposes a wrapped ICacheContext without changing it. Each property and method here forwards to
 * the UserContext given to the constructor, and the only data this class adds is a FriendlyName
 * label. Nothing is cached or adjusted, so every value reflects the wrapped object at the moment
 * of the call.
 */
using System;

namespace Lantedor.StreamManagement.Playback.Cache
{
    public class CacheContext : ICacheContext
    {
        public int CacheQueryTimeout
        {
            get
            {
                return UserContext.CacheQueryTimeout;
            }
        }

        public TimeSpan ExpansionThreshold
        {
            get
            {
                return UserContext.ExpansionThreshold;
            }
        }

        public bool IsFullExpansion
        {
             get
            {
                return UserContext.IsFullExpansion;
            }
        }

        public TimeSpan MinimumSequenceLength
        {
            get
            {
                return UserContext.MinimumSequenceLength;
            }
        }

        public TimeSpan MinimumSequenceLengthToDownload
        {
            get
            {
                return UserContext.MinimumSequenceLengthToDownload;
            }
        }

        public TimeSpan FirstCacheRequestAdjustment
        {
            get
            {
                return UserContext.FirstCacheRequestAdjustment;
            }
        }

        /// <summary>
        /// The expectedLength argument is passed through unchanged, and the length comes entirely
        /// from the wrapped context.
        /// </summary>
        public TimeSpan MinimumSequenceLengthToDownloadNearLive(TimeSpan expectedLength)
        {
            return UserContext.MinimumSequenceLengthToDownloadNearLive(expectedLength);
        }

        /// <summary>
        /// Whether a near-live request may be retried is decided entirely by the wrapped context,
        /// which receives the same request object.
        /// </summary>
        public bool CanRetryNearLiveRequest(ICacheRequest cacheRequest)
        {
            return UserContext.CanRetryNearLiveRequest(cacheRequest);
        }

        public TimeSpan NearliveThreshold
        {
            get
            {
                return UserContext.NearliveThreshold;
            }
        }

        public TimeSpan RangeOfInterestExpansion
        {
            get
            {
                return UserContext.RangeOfInterestExpansion;
            }
        }

        public TimeSpan TimeToWaitInNearLive
        {
            get
            {
                return UserContext.TimeToWaitInNearLive;
            }
        }

        internal string FriendlyName { get; }
        internal ICacheContext UserContext { get; }
        /// <summary>
        /// Only code in the same assembly can create this wrapper. The userContext argument is
        /// stored without a null check, so a null here makes each forwarding member throw
        /// NullReferenceException when it is first called, not during construction.
        /// </summary>
        internal CacheContext(ICacheContext userContext, string friendlyName)
        {
            UserContext = userContext;
            FriendlyName = friendlyName;
        }

        /// <summary>
        /// The request object is handed unchanged to the wrapped context.
        /// </summary>
        public TimeSpan CacheExpansionLength(ICacheRequest request)
        {
            return UserContext.CacheExpansionLength(request);
        }

        public TimeSpan MinimumCacheLength(ICacheRequest request)
        {
            return UserContext.MinimumCacheLength(request);
        }
    }
}
