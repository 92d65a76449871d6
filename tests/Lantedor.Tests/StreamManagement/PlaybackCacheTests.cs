/*
 * Drives PlaybackCache against the fakes: one archiver holding one ten-minute recording,
 * two-minute downloads, and call counters on both providers. Each request runs through a Begin/End
 * pair with a sixty-minute range of interest around the recording. The tests then check the query
 * ranges returned, when a provider is called again, and when items are erased or expired. Times
 * are offsets from s_start, so a request time of s_start plus one minute is one minute into the
 * recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor.Concurrency;
using Lantedor.StreamManagement.Playback.Cache;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class PlaybackCacheTests
    {
        // Two hours back, so nothing is near live; the recording lasts ten minutes.
        private static readonly DateTime s_start = new DateTime(DateTime.UtcNow.Ticks - DateTime.UtcNow.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc).AddHours(-2);

        private readonly GenericPlaybackSource m_archiver = Sources.Archiver(1);
        private readonly TestCacheProvider m_cacheProvider = new TestCacheProvider();
        private readonly TestSequenceProvider m_sequenceProvider;
        private readonly PlaybackCache m_cache;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty cache and
        /// zeroed counters.
        /// </summary>
        public PlaybackCacheTests()
        {
            m_sequenceProvider = new TestSequenceProvider(Sources.Sequence(m_archiver, s_start, s_start.AddMinutes(10)));
            m_cache = new PlaybackCache("camera", new TestCacheContext(), m_cacheProvider, m_sequenceProvider);
        }

        private static CacheRequest Request(DateTime time, bool isForward = true)
        {
            // The range of interest runs from twenty minutes before the recording to forty after
            // its start, covering all of it.
            return new CacheRequest(time, new DateTimeRange(s_start.AddMinutes(-20), s_start.AddMinutes(40)), isForward, true);
        }

        private List<Handle<CacheItem>> GetCache(CacheRequest request)
        {
            // Begin is called with no callback or state, and End is called at once.
            return m_cache.EndGetCache(m_cache.BeginGetCache(request, null, null));
        }

        [Fact]
        public void GetCache_DownloadsTheExpectedLengthOnce_ThenServesItFromTheCache()
        {
            List<Handle<CacheItem>> first = GetCache(Request(s_start.AddMinutes(1)));

            Assert.Single(first);
            // Forward at s+1 gives s+1 to s+3, the two-minute minimum from the request time.
            Assert.Equal(new DateTimeRange(s_start.AddMinutes(1), s_start.AddMinutes(3)), first[0].Value.QueryRange);
            Assert.Same(m_archiver, first[0].Value.Source);

            List<Handle<CacheItem>> second = GetCache(Request(s_start.AddMinutes(2)));

            // s+2 lies inside the first item, so the same item comes back with no new download or
            // list query.
            Assert.Same(first[0].Value, second.Single().Value);
            Assert.Equal(1, m_cacheProvider.Downloads);
            Assert.Equal(1, m_sequenceProvider.ListQueries);
        }

        [Fact]
        public void ExpandCache_GrowsTheItemThatEndsAtTheRequestTime()
        {
            CacheItem item = GetCache(Request(s_start.AddMinutes(1))).Single().Value;

            var expansion = Request(s_start.AddMinutes(3));
            // s+3 is where the first item ends, so that item is expected to grow to s+5 rather
            // than be downloaded again.
            List<Handle<CacheItem>> expanded = m_cache.EndExpandCache(m_cache.BeginExpandCache(expansion, null, null));

            Assert.Same(item, expanded.Single().Value);
            Assert.Equal(new DateTimeRange(s_start.AddMinutes(1), s_start.AddMinutes(5)), item.QueryRange);
            Assert.Equal(1, m_cacheProvider.Expansions);
            Assert.Equal(1, m_cacheProvider.Downloads);
        }

        [Fact]
        public void GetCache_Backward_DownloadsTheLengthBeforeTheRequestTime()
        {
            CacheItem item = GetCache(Request(s_start.AddMinutes(9), false)).Single().Value;

            // Backward at s+9 gives the two minutes before it, s+7 to s+9.
            Assert.Equal(new DateTimeRange(s_start.AddMinutes(7), s_start.AddMinutes(9)), item.QueryRange);
        }

        [Fact]
        public void GetCache_OutsideEveryRecording_ReturnsNothing()
        {
            // s+30 is after the recording ends at s+10, so nothing is downloaded.
            Assert.Empty(GetCache(Request(s_start.AddMinutes(30))));
            Assert.Equal(0, m_cacheProvider.Downloads);
        }

        [Fact]
        public void GetCache_NextRecordingNotListedByTheRefresh_CompletesWithNothing()
        {
            // The next recording starts ahead of the clock, so the refresh, capped at now, does not list it.
            DateTime ahead = DateTime.UtcNow.AddHours(1);
            // Its own cache, whose only recording starts an hour after now.
            var cache = new PlaybackCache("camera", new TestCacheContext(), m_cacheProvider, new TestSequenceProvider(Sources.Sequence(m_archiver, ahead, ahead.AddMinutes(10))));
            CacheRequest request = Request(s_start.AddMinutes(1));

            Assert.Empty(cache.EndGetCache(cache.BeginGetCache(request, null, null)));
            // The request's status text shows that it completed rather than being left pending.
            Assert.Contains(" is Completed ***", request.RequestStatus.ToString());
        }

        [Fact]
        public void GetCache_CancelledRequest_ReturnsNothingAndDownloadsNothing()
        {
            // The token is cancelled before the request starts.
            var request = new CacheRequest(s_start.AddMinutes(1), new DateTimeRange(s_start.AddMinutes(-20), s_start.AddMinutes(40)), true, true, new CancellationToken(true));

            Assert.Empty(GetCache(request));
            Assert.Equal(0, m_cacheProvider.Downloads);
        }

        [Fact]
        public void GetRoadMap_ReturnsTheSequencesOfTheRange()
        {
            List<SourceSequence> roadmap = m_cache.EndGetRoadMap(m_cache.BeginGetRoadMap(new DateTimeRange(s_start.AddMinutes(-20), s_start.AddMinutes(40)), CancellationToken.None, null, null));

            // The sequence comes back with its full range, not clipped to the requested one.
            Assert.Equal(new DateTimeRange(s_start, s_start.AddMinutes(10)), roadmap.Single().Range);
        }

        [Fact]
        public void GetRoadMap_EmptyRange_ThrowsBeforeAnyQuery()
        {
            // An empty range throws straight from Begin, before the sequence provider is queried.
            Assert.Throws<ArgumentException>(() => m_cache.BeginGetRoadMap(new DateTimeRange(s_start, s_start), CancellationToken.None, null, null));
            Assert.Equal(0, m_sequenceProvider.ListQueries);
        }

        [Fact]
        public void GetAllSequences_GroupsTheSequencesBySource()
        {
            // ExecuteNow runs the callflow to its end; the result is keyed by playback source.
            var result = (Dictionary<IPlaybackSource, SortedSet<SourceSequence>>)Callflow.ExecuteNow(m_cache.GetAllSequences(new DateTimeRange(s_start.AddMinutes(-20), s_start.AddMinutes(40)), CancellationToken.None));

            Assert.Equal(s_start, result[m_archiver].Single().Range.StartTime);
        }

        [Fact]
        public void DisposeCallflow_ErasesTheItemsOnceTheirHandlesAreReleased()
        {
            Handle<CacheItem> handle = GetCache(Request(s_start.AddMinutes(1))).Single();
            var item = (TestCacheItem)handle.Value;

            // Disposing while a handle is still held leaves the item intact.
            Callflow.ExecuteNow(m_cache.DisposeCallflow());
            Assert.False(item.IsErased);

            // Releasing the last handle lets the pending erase run.
            handle.Release();
            Assert.True(item.IsErased);
        }

        [Fact]
        public void ForcedExpiry_DropsTheInvalidItems_SoTheyAreDownloadedAgain()
        {
            // The handle is released first, so the item is not held when it expires.
            GetCache(Request(s_start.AddMinutes(1))).Single().Release();
            m_cacheProvider.Policy.IsInvalid = item => true;
            // With every item marked invalid, raising Expiry makes the cache drop them, so the
            // same request downloads again and the count becomes two.
            m_cacheProvider.Policy.RaiseExpiry();

            GetCache(Request(s_start.AddMinutes(1)));

            Assert.Equal(2, m_cacheProvider.Downloads);
        }
    }
}
