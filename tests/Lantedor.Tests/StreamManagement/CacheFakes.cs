/*
 * Test doubles that let a PlaybackCache run without an archiver. They supply a fixed context,
 * sequence and cache providers backed by in-memory data, their expiry policies, a cache item that
 * records when it is erased, and helpers that build sources and sequences. The cache gets the
 * sequences of a range from TestSequenceProvider and asks TestCacheProvider to download or expand
 * items for a sequence set. Both providers count their calls, so tests can tell a refetch from a
 * cache hit. TestCacheExpiryPolicy lets a test mark items invalid and raise Expiry on demand. Each
 * callflow here yields one CallFlowReturn carrying its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor.Concurrency;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.Playback.Cache;
using Lantedor.StreamManagement.Playback.Data;

namespace Lantedor.Tests.StreamManagement
{
    /// <summary>
    /// The settings a playback cache runs with in these tests: two-minute downloads, no near-live wait.
    /// </summary>
    internal sealed class TestCacheContext : ICacheContext
    {
        /// <summary>
        /// Two minutes for every request; PlaybackCacheTests expect first downloads two minutes
        /// long, matching this value.
        /// </summary>
        public TimeSpan MinimumCacheLength(ICacheRequest request) => TimeSpan.FromMinutes(2);

        /// <summary>
        /// Also two minutes; in the tests an expansion at the end of a one-to-three-minute item
        /// yields one to five.
        /// </summary>
        public TimeSpan CacheExpansionLength(ICacheRequest request) => TimeSpan.FromMinutes(2);

        public TimeSpan RangeOfInterestExpansion => TimeSpan.FromMinutes(10);

        public int CacheQueryTimeout => 10000;

        public TimeSpan ExpansionThreshold => TimeSpan.FromSeconds(5);

        public TimeSpan MinimumSequenceLength => TimeSpan.FromSeconds(1);

        public bool IsFullExpansion => false;

        public TimeSpan MinimumSequenceLengthToDownload => TimeSpan.FromSeconds(10);

        public TimeSpan TimeToWaitInNearLive => TimeSpan.FromSeconds(1);

        public TimeSpan NearliveThreshold => TimeSpan.FromSeconds(30);

        /// <summary>
        /// Zero, so first requests are not shifted.
        /// </summary>
        public TimeSpan FirstCacheRequestAdjustment => TimeSpan.Zero;

        public TimeSpan MinimumSequenceLengthToDownloadNearLive(TimeSpan expectedLength) => TimeSpan.FromSeconds(10);

        /// <summary>
        /// No near-live request is ever retried.
        /// </summary>
        public bool CanRetryNearLiveRequest(ICacheRequest cacheRequest) => false;
    }

    internal sealed class TestSequenceExpiryPolicy : ISequenceExpiryPolicy
    {
        /// <summary>
        /// Required by the interface; this class never raises it.
        /// </summary>
        public event EventHandler<SourceChangedEventArgs> SourceChanged;

        public TimeSpan SequenceLifeTime => TimeSpan.FromHours(1);
    }

    /// <summary>
    /// Answers sequence queries from a fixed list, and counts them.
    /// </summary>
    internal sealed class TestSequenceProvider : ISequenceProvider
    {
        /// <summary>
        /// Copied from the params array, so later changes to that array do not change the answers.
        /// </summary>
        private readonly List<SourceSequence> m_sequences;

        /// <summary>
        /// Takes any number of sequences; with none, every query answers an empty list.
        /// </summary>
        public TestSequenceProvider(params SourceSequence[] sequences)
        {
            m_sequences = sequences.ToList();
        }

        public TestSequenceExpiryPolicy Policy { get; } = new TestSequenceExpiryPolicy();

        public ISequenceExpiryPolicy ExpiryPolicy => Policy;

        /// <summary>
        /// Counts list queries, so a test can prove that a second request was served without
        /// querying again.
        /// </summary>
        public int ListQueries { get; private set; }

        /// <summary>
        /// As an iterator, the counter increments only when the enumerator is first advanced, not
        /// when this method is called.
        /// </summary>
        public IEnumerator<IContinuation> GetSequenceListCallflow(ICacheContext context, IDateTimeRange range, CancellationToken ct)
        {
            ListQueries++;
            // Overlap uses strict comparisons, so a sequence that only touches the range is
            // excluded; for example, a sequence from 10:00 to 10:10 and a range from 10:10 to
            // 10:20 give nothing.
            yield return new CallFlowReturn(m_sequences.Where(s => s.Range.EndTime > range.StartTime && s.Range.StartTime < range.EndTime).ToList());
        }

        public IEnumerator<IContinuation> GetNearestSequenceCallflow(ICacheContext context, DateTime boundary, bool isForward, CancellationToken ct)
        {
            // Returns every sequence on the chosen side of the boundary, not only the nearest:
            // forward keeps those starting at or after it, backward those ending at or before it.
            yield return new CallFlowReturn(m_sequences.Where(s => isForward ? s.Range.StartTime >= boundary : s.Range.EndTime <= boundary).ToList());
        }
    }

    internal sealed class TestCacheExpiryPolicy : ICacheExpiryPolicy
    {
        /// <summary>
        /// Raised only through RaiseExpiry.
        /// </summary>
        public event EventHandler Expiry;

        /// <summary>
        /// The default marks nothing invalid; tests replace it to force eviction.
        /// </summary>
        public Func<CacheItem, bool> IsInvalid { get; set; } = item => false;

        public ICollection<CacheItem> GetInvalidEntries(ICollection<CacheItem> cache)
        {
            // Filters with the current predicate into a new list and leaves the given collection
            // as it was.
            return cache.Where(IsInvalid).ToList();
        }

        public void RaiseExpiry()
        {
            Expiry?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// "Downloads" a sequence set as one item holding all its data, and grows items the same way.
    /// </summary>
    internal sealed class TestCacheProvider : ICacheProvider
    {
        public TestCacheExpiryPolicy Policy { get; } = new TestCacheExpiryPolicy();

        public ICacheExpiryPolicy ExpiryPolicy => Policy;

        /// <summary>
        /// Counts new items only; growing an item is counted in Expansions.
        /// </summary>
        public int Downloads { get; private set; }

        public int Expansions { get; private set; }

        public IEnumerator<IContinuation> GetCacheItemCallflow(ICacheRequest request, SequenceSet sequenceSet, ICacheContext context, bool cacheEmptyResults)
        {
            Downloads++;
            // The set's download range becomes the item's data range and its cache query range the
            // item's query range.
            var item = new TestCacheItem(sequenceSet.Source, sequenceSet.DownloadQueryRange, sequenceSet.CacheQueryRange);
            yield return new CallFlowReturn(new GetCacheItemResult(item.GetHandle()));
        }

        public IEnumerator<IContinuation> ExpandCacheItemCallflow(ICacheRequest request, SequenceSet sequenceSet, Handle<CacheItem> cacheItemToExpand, ICacheContext context, bool cacheEmptyResults)
        {
            Expansions++;
            CacheItem item = cacheItemToExpand.Value;
            // Keeps the item's start and moves both ends to the set's ends; the same item is
            // changed and handed back.
            item.QueryRange = new DateTimeRange(item.QueryRange.StartTime, sequenceSet.CacheQueryRange.EndTime);
            item.DataRange = new PrecisionDateTimeRange(item.DataRange.StartTime, sequenceSet.DownloadQueryRange.EndTime);
            yield return new CallFlowReturn(new GetCacheItemResult(cacheItemToExpand));
        }

        public IEnumerator<IContinuation> PeekNextFrame(DateTime startTime, DateTime limit, IPlaybackSource playbackSource, bool isForward, CancellationToken ct)
        {
            // Never reports a next frame.
            yield return new CallFlowReturn(null);
        }
    }

    internal sealed class TestCacheItem : CacheItem
    {
        /// <summary>
        /// Copies both ranges, so later changes to the set's ranges cannot alter the item; a null
        /// data range stays null.
        /// </summary>
        public TestCacheItem(IPlaybackSource source, PrecisionDateTimeRange dataRange, IDateTimeRange queryRange)
            : base(source, dataRange == null ? null : new PrecisionDateTimeRange(dataRange), new DateTimeRange(queryRange))
        {
        }

        public bool IsErased { get; private set; }

        /// <summary>
        /// Every item reports the same size.
        /// </summary>
        public override long Size => 1000;

        /// <summary>
        /// Never merges, so each download stays a separate item.
        /// </summary>
        public override bool TryMerge(CacheItem cacheItem) => false;

        /// <summary>
        /// Records the erase so tests can see when the cache let the item go, and reports success.
        /// </summary>
        public override bool Erase()
        {
            IsErased = true;
            return true;
        }
    }

    internal static class Sources
    {
        /// <summary>
        /// The one video source that every test sequence belongs to.
        /// </summary>
        public static readonly Source Video = new Source { SourceGuid = new Guid("11111111-0000-0000-0000-000000000001") };

        public static GenericPlaybackSource Archiver(int number, bool isPreferred = false)
        {
            // Only the first part of the guid varies, so distinct numbers give distinct archivers.
            return new GenericPlaybackSource(new Guid(number, 0, 0, new byte[8])) { IsPreferredSource = isPreferred };
        }

        public static SourceSequence Sequence(IPlaybackSource playbackSource, DateTime start, DateTime end, bool isEncrypted = false)
        {
            // Each sequence is tied to the shared Video source.
            return new SourceSequence(playbackSource, Video, new DateTimeRange(start, end), isEncrypted);
        }
    }
}
