/*
 * Holds one cached piece of playback data: its source, the requested time range, the range that
 * actually holds data, whether it is complete, and when it was last used. These fields are data
 * contract members. Subclasses supply size, merging and erasure, and their Modified override runs
 * whenever these setters, Complete or Touch change state. Consumers hold handles from GetHandle.
 * After EraseWhenReleased, NotifyOnNoHandle erases and disposes the item once no handles remain.
 */
namespace Lantedor.StreamManagement.Playback.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.Serialization;
    using System.Text;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Utils;

    [DataContract]
    public abstract class CacheItem : Loggable, IHandlable<CacheItem>
    {
        [DataMember]
        private IPrecisionDateTimeRange m_dataRange;

        [DataMember]
        private bool m_isFileCompleted;

        [DataMember]
        private DateTime m_lastUsage;

        [DataMember]
        private IPlaybackSource m_source;

        [DataMember]
        private IDateTimeRange m_queryRange;

        /// <summary>
        /// Counts the live handles behind HandleCount and IsInUse. It is not a data member, unlike
        /// the fields above.
        /// </summary>
        private readonly HandleStore<CacheItem> m_handleStore;

        /// <summary>
        /// Set only by EraseWhenReleased and read by NotifyOnNoHandle. It is not a data member.
        /// </summary>
        private bool m_eraseOnLastHandle;

        [DataMember]
        public bool CanExpand { get; set; }

        public abstract long Size { get; }

        public abstract bool TryMerge(CacheItem cacheItem);

        public abstract bool Erase();

        protected int HandleCount
        {
            get
            {
                return m_handleStore.HandleCount();
            }
        }

        public virtual List<IDateTimeRange> Boundaries
        {
            get
            {
                // By default the query range is the only boundary.
                return QueryRange.ObjectToList();
            }
        }

        public virtual IPrecisionDateTimeRange DataRange
        {
            get
            {
                // With no data yet, this returns a new range copied from the query bounds, so
                // callers never get null. For example, a query of 10:00–10:05 yields a fresh
                // 10:00–10:05 range on each call, and changes made to it are not kept. IsDataEmpty
                // tells this fallback apart from real data.
                return m_dataRange == null
                           ? new PrecisionDateTimeRange(m_queryRange.StartTime, m_queryRange.EndTime)
                           : m_dataRange;
            }

            set
            {
                m_dataRange = value;
                Modified();
            }
        }

        public bool IsDataEmpty
        {
            get
            {
                return m_dataRange == null;
            }
        }

        public virtual DateTime LastUsage
        {
            get
            {
                return m_lastUsage;
            }

            protected set
            {
                m_lastUsage = value;
                Modified();
            }
        }

        public virtual IPlaybackSource Source
        {
            get
            {
                return m_source;
            }

            set
            {
                m_source = value;
                Modified();
            }
        }

        public virtual IDateTimeRange QueryRange
        {
            get
            {
                return m_queryRange;
            }

            set
            {
                m_queryRange = value;
                Modified();
            }
        }

        public bool IsFileCompleted
        {
            get
            {
                return m_isFileCompleted;
            }
        }

        public bool IsInUse
        {
            get
            {
                return HandleCount > 0;
            }
        }

        public virtual bool IsPersistent
        {
            get
            {
                return true;
            }
        }

        public void EraseWhenReleased()
        {
            Logger.Debug?.Trace($"EraseWhenReleased ({m_dataRange})");

            m_eraseOnLastHandle = true;

            // If nothing holds a handle, the item is erased at once. Otherwise erasure waits for a
            // later NotifyOnNoHandle call.
            if (HandleCount == 0)
            {
                NotifyOnNoHandle();
            }
        }

        protected CacheItem()
        {
            m_handleStore = new HandleStore<CacheItem>(this, CacheConfiguration.Default.TrackCacheItemAllocation);
            // New items may grow unless a caller turns this off.
            CanExpand = true;
        }

        protected CacheItem(IPlaybackSource source, PrecisionDateTimeRange dataRange, IDateTimeRange queryRange)
            : this()
        {
            // Each setter calls Modified, so a subclass override runs here while later fields are
            // still unset. During the first two calls QueryRange is still null.
            Source = source;
            DataRange = dataRange;
            QueryRange = queryRange;

            Logger.Debug?.Trace($"Constructing ({m_dataRange})");
        }

        protected override void OnDispose()
        {
            Logger.Debug?.Trace($"Dispose ({m_dataRange}), m_eraseOnLastHandle = {m_eraseOnLastHandle}");

            base.OnDispose();
        }

        public void NotifyOnNoHandle()
        {
            Logger.Debug?.Trace($"NotifyOnNoHandle ({m_dataRange}), m_eraseOnLastHandle = {m_eraseOnLastHandle}");

            if (m_eraseOnLastHandle)
            {
                // The result of Erase is ignored, and the item is disposed either way.
                Erase();
                Dispose();
            }
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public virtual string ToString(bool detailed)
        {
            var sb = new StringBuilder();
            sb.AppendFormat(" Source:         {0}\r\n", Source);
            sb.AppendFormat(" Complete:       {0}\r\n", IsFileCompleted);
            sb.AppendFormat(" QueryRange:     {0} ({1})\r\n", QueryRange, QueryRange.SpanBetweenBoundaries);
            // The check on the raw field keeps the query-based fallback from being printed as if
            // it were data.
            sb.AppendFormat(" DataRange:      {0}\r\n", m_dataRange != null ? DataRange.ToString() : "null");
            sb.AppendFormat("                 {0}\r\n", m_dataRange != null ? DataRange.SpanBetweenBoundaries.ToString() : "<empty>");
            sb.AppendFormat(" LastUsage:      {0}\r\n", LastUsage.ToLogTime(true));
            sb.AppendFormat(" Reference count:{0}\r\n", HandleCount);
            return sb.ToString();
        }

        internal void Complete()
        {
            Logger.Debug?.Trace($"Completing ({m_dataRange})");

            m_isFileCompleted = true;
            // The getter runs first. If no data range was set, the query fallback is frozen, so
            // IsDataEmpty becomes false after completion. Modified then fires twice: once from the
            // setter and once below.
            DataRange = new ImmutablePrecisionDateTimeRange(DataRange);
            Modified();
        }

        public virtual void Touch()
        {
            Logger.Debug?.Trace($"Touch ({m_dataRange})");

            // The timestamp is in UTC. The LastUsage setter already calls Modified, so the call
            // below is a second one.
            LastUsage = DateTime.UtcNow;
            Modified();
        }

        protected virtual void Modified()
        {
        }

        /// <summary>
        /// Calls to Validate are removed from non-DEBUG builds, and the result of ValidateItem is
        /// discarded.
        /// </summary>
        [Conditional("DEBUG")]
        public void Validate()
        {
            ValidateItem();
        }

        public virtual bool ValidateItem()
        {
            return true;
        }

        public virtual Handle<CacheItem> GetHandle()
        {
            Logger.Debug?.Trace($"GetHandle ({m_dataRange})");

            return m_handleStore.GetHandle();
        }

        public virtual List<IDateTimeRange> ComputeVisibleFrameRange()
        {
            // Without an override, the visible range is DataRange, which may be the query
            // fallback.
            return new List<IDateTimeRange> { DataRange };
        }
    }
}
