namespace Lantedor.StreamManagement.Playback.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The cache items of a warehouse, ordered by the start of their query ranges, which never
    /// overlap. Lookups hand out handles on the items; an item taken out of the collection is
    /// erased once its last handle is released.
    /// </summary>
    internal sealed class CacheItemCollection : IDisposable
    {
        #region Nested Types

        private sealed class Entry
        {
            public Entry(CacheItem item, SequenceSet sequenceSet)
            {
                Item = item;
                SequenceSet = sequenceSet;
            }

            public CacheItem Item { get; }

            /// <summary>
            /// The sequence set the item was downloaded for; null for items filled in directly.
            /// </summary>
            public SequenceSet SequenceSet { get; }
        }

        #endregion

        #region Fields

        private readonly object m_syncRoot = new object();
        private readonly List<Entry> m_entries = new List<Entry>();
        private readonly CacheContext m_context;
        private bool m_isDisposed;

        #endregion

        public CacheItemCollection(CacheContext context)
        {
            m_context = context;
        }

        public int Count
        {
            get
            {
                lock (m_syncRoot)
                {
                    return m_entries.Count;
                }
            }
        }

        /// <summary>
        /// Adds an item. An item already held is left as it is; an item without a query range, with
        /// an empty one, or overlapping a held item is refused (ArgumentException).
        /// </summary>
        public void Add(CacheItem cacheItem, SequenceSet sequenceSet)
        {
            Guard.ArgumentNotNull(cacheItem, nameof(cacheItem));

            lock (m_syncRoot)
            {
                if (m_isDisposed)
                    throw new ObjectDisposedException(nameof(CacheItemCollection));

                if (m_entries.Any(entry => ReferenceEquals(entry.Item, cacheItem)))
                    return;

                IDateTimeRange queryRange = cacheItem.QueryRange;
                if (queryRange == null || queryRange.SpanBetweenBoundaries <= TimeSpan.Zero)
                    throw new ArgumentException($"A cache item needs a query range longer than zero ({queryRange?.ToString(true) ?? "<null>"}).", nameof(cacheItem));

                Entry overlapping = m_entries.FirstOrDefault(entry => DateTimeRangeHelper.IsOverlaping(entry.Item.QueryRange, queryRange));
                if (overlapping != null)
                    throw new ArgumentException($"The cache item {queryRange.ToString(true)} overlaps the cached item {overlapping.Item.QueryRange.ToString(true)}.", nameof(cacheItem));

                int index = m_entries.FindIndex(entry => entry.Item.QueryRange.StartTime > queryRange.StartTime);
                m_entries.Insert(index < 0 ? m_entries.Count : index, new Entry(cacheItem, sequenceSet));
            }
        }

        /// <summary>
        /// The item whose query range holds the time: from its start (included) to its end
        /// (excluded) forward, the other way backward.
        /// </summary>
        public Handle<CacheItem> GetCacheItem(DateTime time, bool isForward)
        {
            lock (m_syncRoot)
            {
                return TakeHandle(m_entries.FirstOrDefault(entry => entry.Item.QueryRange.ContainsTime(time, isForward, !isForward)));
            }
        }

        /// <summary>
        /// The item that holds data playable at the time in that direction. On a first request, an
        /// item whose data starts after the time (ends before it, backward) within its query range
        /// is playable too: playing starts at its first frame.
        /// </summary>
        public Handle<CacheItem> FindPlayableItem(DateTime time, bool isForward, bool isFirstRequest)
        {
            lock (m_syncRoot)
            {
                return TakeHandle(m_entries.FirstOrDefault(entry =>
                {
                    CacheItem item = entry.Item;
                    if (item.IsDataEmpty || !item.QueryRange.ContainsTime(time, isForward, !isForward))
                        return false;

                    if (item.DataRange.ContainsTime(time, isForward, !isForward))
                        return true;

                    return isFirstRequest && (isForward ? time < item.DataRange.StartTime : time > item.DataRange.EndTime);
                }));
            }
        }

        /// <summary>
        /// The nearest item at or ahead of the time in that direction: forward the first item
        /// ending after it, backward the last item starting before it.
        /// </summary>
        public Handle<CacheItem> FindFollowingItem(DateTime time, bool isForward)
        {
            lock (m_syncRoot)
            {
                Entry entry = isForward
                    ? m_entries.FirstOrDefault(e => e.Item.QueryRange.EndTime > time)
                    : m_entries.LastOrDefault(e => e.Item.QueryRange.StartTime < time);
                return TakeHandle(entry);
            }
        }

        /// <summary>
        /// The expandable item whose query range ends at the time.
        /// </summary>
        public Handle<CacheItem> GetPreviousExpandableCacheItem(DateTime time)
        {
            lock (m_syncRoot)
            {
                return TakeHandle(m_entries.FirstOrDefault(entry => entry.Item.CanExpand && entry.Item.QueryRange.EndTime == time));
            }
        }

        /// <summary>
        /// The expandable item whose query range starts at the time.
        /// </summary>
        public Handle<CacheItem> GetNextExpandableCacheItem(DateTime time)
        {
            lock (m_syncRoot)
            {
                return TakeHandle(m_entries.FirstOrDefault(entry => entry.Item.CanExpand && entry.Item.QueryRange.StartTime == time));
            }
        }

        /// <summary>
        /// The parts of the range that no item's query range covers, in time order.
        /// </summary>
        public IEnumerable<IDateTimeRange> ExcludeCachedRanges(IDateTimeRange range)
        {
            lock (m_syncRoot)
            {
                IEnumerable<IDateTimeRange> remaining = range.SpanBetweenBoundaries > TimeSpan.Zero ? new IDateTimeRange[] { new DateTimeRange(range) } : new IDateTimeRange[0];
                foreach (Entry entry in m_entries)
                {
                    IDateTimeRange cached = entry.Item.QueryRange;
                    remaining = remaining.SelectMany(part => DateTimeRangeHelper.Except(part, cached)).ToList();
                }
                return remaining.ToList();
            }
        }

        /// <summary>
        /// The spans of data held, with touching or overlapping spans joined.
        /// </summary>
        public List<IDateTimeRange> GetBoundaries()
        {
            List<IDateTimeRange> visible;
            lock (m_syncRoot)
            {
                visible = m_entries.Where(entry => !entry.Item.IsDataEmpty)
                                   .SelectMany(entry => entry.Item.ComputeVisibleFrameRange())
                                   .OrderBy(r => r.StartTime)
                                   .ToList();
            }

            var boundaries = new List<IDateTimeRange>();
            foreach (IDateTimeRange range in visible)
            {
                IDateTimeRange union = boundaries.Count > 0 ? DateTimeRangeHelper.Union(boundaries[boundaries.Count - 1], range) : null;
                if (union != null)
                    boundaries[boundaries.Count - 1] = union;
                else
                    boundaries.Add(new DateTimeRange(range));
            }
            return boundaries;
        }

        /// <summary>
        /// Takes out the items that the policy finds invalid; returns how many were taken out.
        /// </summary>
        public int DeleteExpiredCache(Func<ICollection<CacheItem>, ICollection<CacheItem>> getInvalidEntries)
        {
            lock (m_syncRoot)
            {
                if (m_entries.Count == 0)
                    return 0;

                ICollection<CacheItem> invalid = getInvalidEntries(m_entries.Select(entry => entry.Item).ToList());
                if (invalid == null || invalid.Count == 0)
                    return 0;

                return RemoveWhere(entry => invalid.Contains(entry.Item)).Count;
            }
        }

        /// <summary>
        /// Takes out every item, or every item that does not persist.
        /// </summary>
        public void Clear(bool keepPersistent)
        {
            lock (m_syncRoot)
            {
                RemoveWhere(entry => !keepPersistent || !entry.Item.IsPersistent);
            }
        }

        /// <summary>
        /// Frees about the given share (0 to 1) of the bytes held, taking out the least recently
        /// used items that no one holds; returns the bytes freed.
        /// </summary>
        public long Diet(double percentage)
        {
            lock (m_syncRoot)
            {
                long total = m_entries.Sum(entry => entry.Item.Size);
                long target = (long)(total * percentage);
                long freed = 0;

                foreach (Entry entry in m_entries.Where(e => !e.Item.IsInUse).OrderBy(e => e.Item.LastUsage).ToList())
                {
                    if (freed >= target)
                        break;

                    freed += entry.Item.Size;
                    m_entries.Remove(entry);
                    entry.Item.EraseWhenReleased();
                }

                return freed;
            }
        }

        public void Dispose()
        {
            lock (m_syncRoot)
            {
                if (m_isDisposed)
                    return;

                m_isDisposed = true;
                RemoveWhere(entry => true);
            }
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// The items, numbered from 1 (the numbers that ToString(int) takes).
        /// </summary>
        public string ToString(bool detailed)
        {
            var sb = new StringBuilder();
            lock (m_syncRoot)
            {
                sb.AppendLine("{0} cache item(s)", m_entries.Count);
                int number = 1;
                foreach (Entry entry in m_entries)
                {
                    sb.AppendLine("#{0} {1}{2}", number++, entry.Item.QueryRange.ToString(true), entry.Item.IsDataEmpty ? " (no data)" : string.Empty);
                    if (detailed)
                    {
                        sb.Append(entry.Item.ToString(true));
                        if (entry.SequenceSet != null)
                            sb.AppendLine(" {0}", entry.SequenceSet);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The details of one item, by its number (from 1).
        /// </summary>
        public string ToString(int cacheItemNumber)
        {
            lock (m_syncRoot)
            {
                if (cacheItemNumber < 1 || cacheItemNumber > m_entries.Count)
                    throw new ArgumentOutOfRangeException(nameof(cacheItemNumber), $"There are {m_entries.Count} cache items.");

                Entry entry = m_entries[cacheItemNumber - 1];
                return entry.Item.ToString(true) + (entry.SequenceSet != null ? " " + entry.SequenceSet : string.Empty);
            }
        }

        private static Handle<CacheItem> TakeHandle(Entry entry)
        {
            if (entry == null)
                return null;

            entry.Item.Touch();
            return entry.Item.GetHandle();
        }

        private List<Entry> RemoveWhere(Func<Entry, bool> predicate)
        {
            List<Entry> removed = m_entries.Where(predicate).ToList();
            foreach (Entry entry in removed)
            {
                m_entries.Remove(entry);
                entry.Item.EraseWhenReleased();
            }
            return removed;
        }
    }
}
