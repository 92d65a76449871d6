/*
 * Event data that carries a newly created CacheItem and an AlreadyAdded flag, which has a public
 * setter and so can be changed after construction.
 */
namespace Lantedor.StreamManagement.Playback.Cache
{
    using System;

    public class LiveCacheItemCreatedEventArgs : EventArgs
    {
        public CacheItem CacheItem { get; private set; }

        public bool AlreadyAdded { get; set; }

        /// <summary>
        /// Leaves AlreadyAdded at its default of false.
        /// </summary>
        public LiveCacheItemCreatedEventArgs(CacheItem cacheItem)
        {
            CacheItem = cacheItem;
        }
        public LiveCacheItemCreatedEventArgs(CacheItem cacheItem, bool alreadyAdded)
        {
            CacheItem = cacheItem;
            AlreadyAdded = alreadyAdded;
        }
    }
}
