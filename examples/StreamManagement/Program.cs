/*
 * Sets up in-memory collaborators for a PlaybackCache and queries it. The collaborators are two
 * archivers, a sequence provider holding three recorded sequences, a downloader that turns each
 * requested sequence set into a cache item, and fixed settings. Main fills the recordings and
 * hands them, the downloader and the settings to the cache. It then prints the roadmap of one hour
 * and the cache items returned for three play positions, releasing each item's handle, and
 * disposes the cache. Last, it prints a serialized archiver sequence search for the same camera
 * and hour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor;
using Lantedor.Concurrency;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.Playback;
using Lantedor.StreamManagement.Playback.Cache;
using Lantedor.StreamManagement.Playback.Data;

namespace StreamManagementExample
{
    static class Program
    {
        /// <summary>
        /// One archiver: its recordings of the camera.
        /// </summary>
        sealed class Archiver : IPlaybackSource
        {
            public Archiver(string name, bool isPreferred)
            {
                Name = name;
                IsPreferredSource = isPreferred;
            }

            public string Name { get; }

            /// <summary>
            /// A new Guid is drawn for each instance, so ids differ between archivers and between
            /// runs.
            /// </summary>
            public Guid Id { get; } = Guid.NewGuid();

            public bool IsPreferredSource { get; }

            /// <summary>
            /// Both this and Equals compare references, so each archiver counts as its own server
            /// and as distinct from the other, whatever their names.
            /// </summary>
            public bool OnSameServer(IPlaybackSource other) => ReferenceEquals(this, other);

            public bool Equals(IPlaybackSource other) => ReferenceEquals(this, other);

            public override string ToString() => Name;
        }

        /// <summary>
        /// The recordings of both archivers, as the sequence searches would return them.
        /// </summary>
        sealed class Recordings : ISequenceProvider, ISequenceExpiryPolicy
        {
            /// <summary>
            /// Main fills this list before the cache is queried, and both search callflows read it
            /// afresh on every call.
            /// </summary>
            public List<SourceSequence> Sequences { get; } = new List<SourceSequence>();

            /// <summary>
            /// Returns itself, so the five-minute SequenceLifeTime below is the expiry policy the
            /// cache gets.
            /// </summary>
            public ISequenceExpiryPolicy ExpiryPolicy => this;

            public event EventHandler<SourceChangedEventArgs> SourceChanged;

            public TimeSpan SequenceLifeTime => TimeSpan.FromMinutes(5);

            /// <summary>
            /// Finishes in a single step, returning every sequence that overlaps the range and
            /// ignoring the context and the token. The comparisons are strict, so touching ranges
            /// do not count: for start+20 to start+30, main's first sequence (ends at +20) and
            /// second (starts at +30) are left out and only the backup's is returned.
            /// </summary>
            public IEnumerator<IContinuation> GetSequenceListCallflow(ICacheContext context, IDateTimeRange range, CancellationToken ct)
            {
                yield return new CallFlowReturn(Sequences.Where(s => s.Range.EndTime > range.StartTime && s.Range.StartTime < range.EndTime).ToList());
            }

            /// <summary>
            /// Forward returns every sequence starting at or after the boundary, backward every one
            /// ending at or before it, in list order. With a boundary of start+20, forward gives
            /// main's +30 sequence and backward gives main's first sequence only.
            /// </summary>
            public IEnumerator<IContinuation> GetNearestSequenceCallflow(ICacheContext context, DateTime boundary, bool isForward, CancellationToken ct)
            {
                yield return new CallFlowReturn(Sequences.Where(s => isForward ? s.Range.StartTime >= boundary : s.Range.EndTime <= boundary).ToList());
            }
        }

        /// <summary>
        /// "Downloads" a sequence set: the video item covers what was asked for.
        /// </summary>
        sealed class Downloader : ICacheProvider, ICacheExpiryPolicy
        {
            public ICacheExpiryPolicy ExpiryPolicy => this;

            public event EventHandler Expiry;

            /// <summary>
            /// Always an empty list, so this policy never reports a cache item as invalid.
            /// </summary>
            public ICollection<CacheItem> GetInvalidEntries(ICollection<CacheItem> cache) => new List<CacheItem>();

            /// <summary>
            /// Builds a Video whose data range is the set's download range and whose query range is
            /// its cache range, and returns its handle in one step; this provider never fails.
            /// </summary>
            public IEnumerator<IContinuation> GetCacheItemCallflow(ICacheRequest request, SequenceSet sequenceSet, ICacheContext context, bool cacheEmptyResults)
            {
                Console.WriteLine("  downloading {0} from {1}", sequenceSet.DownloadQueryRange, sequenceSet.Source);
                var item = new Video(sequenceSet.Source, sequenceSet.DownloadQueryRange, sequenceSet.CacheQueryRange);
                yield return new CallFlowReturn(new GetCacheItemResult(item.GetHandle()));
            }

            /// <summary>
            /// Ignores the item to expand and makes a new item for the whole sequence set, as a
            /// first download would.
            /// </summary>
            public IEnumerator<IContinuation> ExpandCacheItemCallflow(ICacheRequest request, SequenceSet sequenceSet, Handle<CacheItem> cacheItemToExpand, ICacheContext context, bool cacheEmptyResults)
            {
                return GetCacheItemCallflow(request, sequenceSet, context, cacheEmptyResults);
            }

            /// <summary>
            /// Completes at once with a null result, whatever the position, limit or direction.
            /// </summary>
            public IEnumerator<IContinuation> PeekNextFrame(DateTime startTime, DateTime limit, IPlaybackSource playbackSource, bool isForward, CancellationToken ct)
            {
                yield return new CallFlowReturn(null);
            }
        }

        sealed class Video : CacheItem
        {
            public Video(IPlaybackSource source, PrecisionDateTimeRange dataRange, IDateTimeRange queryRange)
                : base(source, new PrecisionDateTimeRange(dataRange), new DateTimeRange(queryRange))
            {
            }

            /// <summary>
            /// TotalSeconds is cut to whole seconds before the multiplication: a two-minute query
            /// range gives 120 × 250000 = 30000000, and a 1.9-second range gives 250000.
            /// </summary>
            public override long Size => (long)QueryRange.SpanBetweenBoundaries.TotalSeconds * 250000;

            /// <summary>
            /// Always refuses, so this item never merges with another cache item.
            /// </summary>
            public override bool TryMerge(CacheItem cacheItem) => false;

            /// <summary>
            /// Does nothing and always reports success.
            /// </summary>
            public override bool Erase() => true;
        }

        /// <summary>
        /// Every value is fixed, and the methods that take a request ignore it, so all requests get
        /// the same settings.
        /// </summary>
        sealed class Settings : ICacheContext
        {
            public TimeSpan MinimumCacheLength(ICacheRequest request) => TimeSpan.FromMinutes(2);

            public TimeSpan CacheExpansionLength(ICacheRequest request) => TimeSpan.FromMinutes(2);

            public TimeSpan RangeOfInterestExpansion => TimeSpan.FromMinutes(10);

            public int CacheQueryTimeout => 30000;

            public TimeSpan ExpansionThreshold => TimeSpan.FromSeconds(5);

            public TimeSpan MinimumSequenceLength => TimeSpan.FromSeconds(1);

            public bool IsFullExpansion => false;

            public TimeSpan MinimumSequenceLengthToDownload => TimeSpan.FromSeconds(10);

            public TimeSpan TimeToWaitInNearLive => TimeSpan.FromSeconds(1);

            public TimeSpan NearliveThreshold => TimeSpan.FromSeconds(30);

            public TimeSpan FirstCacheRequestAdjustment => TimeSpan.Zero;

            public TimeSpan MinimumSequenceLengthToDownloadNearLive(TimeSpan expectedLength) => TimeSpan.FromSeconds(10);

            public bool CanRetryNearLiveRequest(ICacheRequest cacheRequest) => false;
        }

        static void Main()
        {
            DateTime now = DateTime.UtcNow;
            // The current UTC hour with minutes and seconds dropped, minus three hours: at
            // 14:37:12 UTC, start is 11:00:00 UTC.
            DateTime start = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc).AddHours(-3);
            var camera = new Source { SourceGuid = Guid.NewGuid() };
            var main = new Archiver("main archiver", true);
            var backup = new Archiver("backup archiver", false);
            var recordings = new Recordings();
            // Main records minutes 0–20 and 30–60, leaving a gap from 20 to 30 that only the
            // backup, which records 0–60, covers.
            recordings.Sequences.Add(new SourceSequence(main, camera, new DateTimeRange(start, start.AddMinutes(20))));
            recordings.Sequences.Add(new SourceSequence(main, camera, new DateTimeRange(start.AddMinutes(30), start.AddMinutes(60))));
            recordings.Sequences.Add(new SourceSequence(backup, camera, new DateTimeRange(start, start.AddMinutes(60))));

            var cache = new PlaybackCache("Lobby camera", new Settings(), new Downloader(), recordings);
            var hour = new DateTimeRange(start, start.AddMinutes(60));

            Console.WriteLine("Roadmap of {0}:", hour);
            foreach (SourceSequence sequence in cache.EndGetRoadMap(cache.BeginGetRoadMap(hour, CancellationToken.None, null, null)))
            {
                Console.WriteLine("  {0} from {1}", sequence.Range, sequence.PlaybackSource);
            }

            // Minutes 10 and 11 fall inside main's first sequence, while minute 25 falls in main's
            // gap, where only the backup has video.
            foreach (int minute in new[] { 10, 11, 25 })
            {
                Console.WriteLine("Playing from {0}:", Utilities.ToLogTime(start.AddMinutes(minute)));
                // The range of interest runs from 20 minutes before start to 80 minutes after it,
                // wider than the recorded hour on both sides.
                var request = new CacheRequest(start.AddMinutes(minute), new DateTimeRange(start.AddMinutes(-20), start.AddMinutes(80)), true, true);
                foreach (Handle<CacheItem> item in cache.EndGetCache(cache.BeginGetCache(request, null, null)))
                {
                    Console.WriteLine("  video {0} from {1}", item.Value.QueryRange, item.Value.Source);
                    // Each handle the cache returns is released once printed, and all of them are
                    // released before the cache is disposed below.
                    item.Release();
                }
            }
            // Runs the dispose callflow to completion on this thread, after the last request.
            Callflow.ExecuteNow(cache.DisposeCallflow());

            var criteria = new SequenceSearchCriteria(camera.SourceGuid);
            // Limits the search to sequences starting within the hour from start, for the camera's
            // guid.
            criteria.SetStartTimeRange(start, TimeSpan.FromHours(1));
            Console.WriteLine("Archive search request:");
            // Serializes a sequence-type search with request number 1 for the NStream feature
            // version and prints the text.
            Console.WriteLine(ArchiverRequestMessage.Serialize(new ArchiverSearchMessage(1, criteria) { Type = ArchiverSearchType.Sequence }, Lantedor.VideoSurveillance.Common.FeatureVersions.NStream));
        }
    }
}
