using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Decides which cache items are no longer valid and raises Expiry when entries should be
    /// purged.
    /// </summary>
    public interface ICacheExpiryPolicy
    {
        /// <summary>
        /// Gets the invalid entries.
        /// </summary>
        /// <param name="cache">The cache.</param>
        ICollection<CacheItem> GetInvalidEntries(ICollection<CacheItem> cache);

        /// <summary>
        /// Listeners should then ask GetInvalidEntries for what to remove.
        /// </summary>
        event System.EventHandler Expiry;
    }
}
