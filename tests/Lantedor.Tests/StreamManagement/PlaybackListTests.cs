/*
 * Exercises the playback sequence helpers on small timelines counted in minutes from a fixed UTC
 * origin. The helpers covered are overlap accumulation by encryption, gap filling, containment
 * merging, range subtraction and the pairing of motion events into sequences. It also drives the
 * per-camera sequence list cache: per-source sequence lists go in through ProcessNewData, and the
 * tests then check the switch points, the source lookup for a time and the sub-ranges the cache
 * still asks for. Each test builds its own inputs, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.StreamManagement.Playback.Managers;
using Lantedor.Video.IO;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class PlaybackListTests
    {
        /// <summary>
        /// All test times are minute offsets from this origin, so every expected range can be
        /// written as a pair of At values.
        /// </summary>
        private static readonly DateTime s_t0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        private static DateTime At(int minutes) => s_t0.AddMinutes(minutes);

        /// <summary>
        /// Encryption defaults to off, so only the tests that care about overlap precedence opt in.
        /// </summary>
        private static Sequence Sequence(int start, int end, bool encrypted = false)
        {
            return new Sequence { StartTime = At(start), EndTime = At(end), Encrypted = encrypted };
        }

        /// <summary>
        /// Projects sequences to start/end tuples so a whole list can be compared in order with a
        /// single Assert.Equal.
        /// </summary>
        private static IEnumerable<(DateTime, DateTime)> Ranges(IEnumerable<Sequence> sequences) => sequences.Select(s => (s.StartTime, s.EndTime));

        [Fact]
        public void AccumulateByEncryption_EncryptedVideoWinsTheOverlap()
        {
            // Plain 0–10 overlaps encrypted 5–15, and the expected result cuts the plain one back
            // to 5 and keeps the encrypted one whole.
            List<Sequence> result = new[] { Sequence(0, 10), Sequence(5, 15, encrypted: true) }.AccumulateByEncryption().ToList();

            Assert.Equal(new[] { (At(0), At(5)), (At(5), At(15)) }, Ranges(result));
            Assert.Equal(new[] { false, true }, result.Select(s => s.Encrypted));
        }

        [Fact]
        public void Fill_TakesTheGapsFromTheSecondList()
        {
            // The gaps 5–10 and 15–20 in the first list are expected to be filled with pieces of
            // the second list's 0–20 span, giving four contiguous ranges.
            IList<Sequence> filled = new List<Sequence> { Sequence(0, 5), Sequence(10, 15) }.Fill(new List<Sequence> { Sequence(0, 20) });

            Assert.Equal(new[] { (At(0), At(5)), (At(5), At(10)), (At(10), At(15)), (At(15), At(20)) }, Ranges(filled));
            // A filled piece keeps the encryption flag of the list it came from: the original 0–5
            // stays plain, and the gap taken from the encrypted list is encrypted.
            IList<Sequence> encrypted = new List<Sequence> { Sequence(0, 5) }.Fill(new List<Sequence> { Sequence(0, 20, encrypted: true) });
            Assert.Equal(new[] { false, true }, encrypted.Select(s => s.Encrypted));
        }

        [Fact]
        public void Accumulate_KeepsTheEndOfASequenceThatHoldsTheNextOne_AndLeavesTheInputAlone()
        {
            Sequence outer = Sequence(0, 20);

            // The predicate merges whenever the next start is at or before the current end, and
            // 5–10 lies inside 0–20, so the merge must keep end 20 instead of taking the inner end
            // 10.
            List<Sequence> result = new[] { outer, Sequence(5, 10) }.Accumulate((x, y) => y.StartTime <= x.EndTime).ToList();

            Assert.Equal(new[] { (At(0), At(20)) }, Ranges(result));
            // Had the merge written the inner end into the first input, this would read 10, so the
            // inputs are expected to stay untouched.
            Assert.Equal(At(20), outer.EndTime);
        }

        [Fact]
        public void RemoveOverlapingRange_CutsWhatTheSecondListCovers()
        {
            // Trace: 0–10 minus 3–5 leaves 0–3 and 5–10, and 12–14 minus 13–20 leaves 12–13.
            IList<Sequence> result = new List<Sequence> { Sequence(0, 10), Sequence(12, 14) }.RemoveOverlapingRange(new List<Sequence> { Sequence(3, 5), Sequence(13, 20) });

            Assert.Equal(new[] { (At(0), At(3)), (At(5), At(10)), (At(12), At(13)) }, Ranges(result));
        }

        [Fact]
        public void GetSequences_PairsMotionStartsAndEnds()
        {
            // Judging by the expected output, a third argument of 1 opens a sequence and 0 closes
            // it, and the MotionDetected event at minute 3 does not close the sequence opened at
            // minute 2.
            var events = new IG64Event[]
            {
                new Event(ArchiverEventType.MotionWithG64, At(1), 0, null, null),
                new Event(ArchiverEventType.EncryptedMotionWithG64, At(2), 1, null, null),
                new Event(ArchiverEventType.MotionDetected, At(3), 0, null, null),
                new Event(ArchiverEventType.EncryptedMotionWithG64, At(4), 0, null, null),
                new Event(ArchiverEventType.MotionWithG64, At(5), 1, null, null),
            };

            List<Sequence> sequences = events.GetSequences().ToList();

            // A close with no earlier open yields a default start, and an open left unclosed at
            // the end yields a default end. Only the pair bounded by encrypted-motion events is
            // encrypted.
            Assert.Equal(new[] { (default(DateTime), At(1)), (At(2), At(4)), (At(5), default(DateTime)) }, Ranges(sequences));
            Assert.Equal(new[] { false, true, false }, sequences.Select(s => s.Encrypted));
        }

        [Fact]
        public void SequenceListCache_FindsTheArchiverOfEachTime()
        {
            var cache = new PlaybackSequenceListCache<string>("camera");
            var first = new PlaybackSource<string>("rtsp://archiver1/");
            var second = new PlaybackSource<string>("rtsp://archiver2/");

            // The first source covers 0–10, and the second covers 10–20 plus a zero-length
            // sequence at 25, which lies outside the 0–20 range passed in.
            cache.ProcessNewData(new Dictionary<PlaybackSource<string>, List<Sequence>>
            {
                { first, new List<Sequence> { Sequence(0, 10) } },
                { second, new List<Sequence> { Sequence(10, 20), Sequence(25, 25) } },
            }, new DateTimeRange(At(0), At(20)));

            var switches = new PlaybackSourceSwitchCollection<string>(cache.ArchiverSwitchInfos);

            Assert.Equal(2, cache.SequencesBySource.Count);
            // Exactly one switch is expected, anchored at minute 10 where the first source's
            // coverage ends and the second's begins.
            Assert.Equal(At(10), cache.ArchiverSwitchInfos.Single().AnchorTime);
            // Ranges that lie wholly inside one source's coverage resolve to that source.
            Assert.Equal(first, switches.FindSourceForTime(new DateTimeRange(At(5), At(6)), true));
            Assert.Equal(second, switches.FindSourceForTime(new DateTimeRange(At(12), At(13)), true));
            Assert.Equal(new DateTimeRange(At(0), At(20)), cache.CurrentDataRange);
        }

        [Fact]
        public void SequenceListCache_AsksOnlyForWhatItLacks()
        {
            var cache = new PlaybackSequenceListCache<string>("camera");
            // An empty cache is expected to request the whole range asked for, as one piece.
            Assert.Equal(new DateTimeRange(At(0), At(20)), cache.GetOptimizedRangeToGet(new DateTimeRange(At(0), At(20))).Single().Range);

            cache.ProcessNewData(new Dictionary<PlaybackSource<string>, List<Sequence>>
            {
                { new PlaybackSource<string>("rtsp://archiver1/"), new List<Sequence> { Sequence(0, 20) } },
            }, new DateTimeRange(At(0), At(20)));

            // After 0–20 is loaded, 5–15 is already covered, so nothing is requested.
            Assert.Empty(cache.GetOptimizedRangeToGet(new DateTimeRange(At(5), At(15))));
            // For 15–30 only the uncovered tail 20–30 is requested, and the known 15–20 is trimmed
            // off.
            Assert.Equal(new DateTimeRange(At(20), At(30)), cache.GetOptimizedRangeToGet(new DateTimeRange(At(15), At(30))).Single().Range);
        }
    }
}
