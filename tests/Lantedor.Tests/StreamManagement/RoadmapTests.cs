/*
 * Covers roadmap building for playback. TimeWindowEnumerator cuts a range into windows at every
 * sequence boundary, and SourceSwitchRoadmapBuilder takes those windows in order between
 * StartBuilding and Build and picks one source per stretch. Further tests check sequence
 * flattening and joining, the seek-time sets built from a Roadmap, nearest-sequence lookup, and
 * the SequenceBin, which keeps sequences across calls. The last tests run a Dijkstra search over a
 * small hand-built weighted graph, including excluded nodes and unreachable or unknown targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.StreamManagement.Playback.Cache;
using Lantedor.StreamManagement.WeightedGraph;
using Lantedor.StreamManagement.WeightedGraph.Weight;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class RoadmapTests
    {
        private static readonly DateTime s_t0 = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        private static DateTime At(int minutes) => s_t0.AddMinutes(minutes);

        /// <summary>
        /// Each call builds a new CacheContext for a fixed camera name, so tests share no cache
        /// state.
        /// </summary>
        private static CacheContext Context() => new CacheContext(new TestCacheContext(), "camera");

        /// <summary>
        /// Groups sequences into per-source linked lists, the shape the enumerator and the bin
        /// take, and a source appears only if it has at least one sequence.
        /// </summary>
        private static Dictionary<IPlaybackSource, LinkedList<SourceSequence>> BySource(params SourceSequence[] sequences)
        {
            return sequences.GroupBy(s => s.PlaybackSource).ToDictionary(g => g.Key, g => new LinkedList<SourceSequence>(g));
        }

        /// <summary>
        /// Runs the whole pipeline: the covered range spans from the earliest start to the latest
        /// end, and windows go to the builder in enumeration order before Build is called with two
        /// nulls.
        /// </summary>
        private static LinkedList<SourceSequence> BuildRoadmap(params SourceSequence[] sequences)
        {
            // At least one sequence is needed, because Min and Max throw on an empty array.
            var range = new DateTimeRange(sequences.Min(s => s.Range.StartTime), sequences.Max(s => s.Range.EndTime));
            var builder = new SourceSwitchRoadmapBuilder(Context());
            builder.StartBuilding();
            foreach (TimeWindow window in new TimeWindowEnumerator().GetTimeWindows(BySource(sequences), range))
            {
                builder.AddTimeWindow(window.Range, window.Sequences.ToList());
            }
            return builder.Build(null, null);
        }

        [Fact]
        public void TimeWindows_SplitTheRangeWhereSequencesStartOrEnd()
        {
            var a = Sources.Archiver(1);
            var b = Sources.Archiver(2);
            // a covers 0–10 and b covers 5–15, so the boundaries at 5 and 10 split 0–15 into three
            // windows holding one, two and one sequence.
            List<TimeWindow> windows = new TimeWindowEnumerator().GetTimeWindows(
                BySource(Sources.Sequence(a, At(0), At(10)), Sources.Sequence(b, At(5), At(15))), new DateTimeRange(At(0), At(15)));

            Assert.Equal(new[] { new DateTimeRange(At(0), At(5)), new DateTimeRange(At(5), At(10)), new DateTimeRange(At(10), At(15)) }, windows.Select(w => w.Range));
            Assert.Equal(new[] { 1, 2, 1 }, windows.Select(w => w.Sequences.Count));
        }

        [Fact]
        public void TimeWindows_SourceWithoutSequences_IsLeftOut()
        {
            var sequences = BySource(Sources.Sequence(Sources.Archiver(1), At(0), At(10)));
            // The source added by hand with an empty list must yield no window of its own, which
            // leaves a single window for 0–10.
            sequences.Add(Sources.Archiver(2), new LinkedList<SourceSequence>());

            Assert.Single(new TimeWindowEnumerator().GetTimeWindows(sequences, new DateTimeRange(At(0), At(10))));
        }

        [Fact]
        public void Roadmap_KeepsOneSourceRatherThanSwitching()
        {
            var a = Sources.Archiver(1);
            var b = Sources.Archiver(2);

            // b alone covers the full 0–15, so a single b sequence is expected instead of a
            // followed by b with a switch at minute 10.
            LinkedList<SourceSequence> roadmap = BuildRoadmap(Sources.Sequence(a, At(0), At(10)), Sources.Sequence(b, At(0), At(15)));

            Assert.Equal(new DateTimeRange(At(0), At(15)), roadmap.Single().Range);
            Assert.Same(b, roadmap.Single().PlaybackSource);
        }

        [Fact]
        public void Roadmap_PrefersThePreferredSource_ThenSwitchesWhereItEnds()
        {
            var preferred = Sources.Archiver(1, isPreferred: true);
            var other = Sources.Archiver(2);

            // The coverage is the same as in the previous test, but the preferred flag makes
            // archiver 1 win 0–10, and the roadmap moves to the other source only where the
            // preferred one ends.
            LinkedList<SourceSequence> roadmap = BuildRoadmap(Sources.Sequence(preferred, At(0), At(10)), Sources.Sequence(other, At(0), At(15)));

            Assert.Equal(new[] { new DateTimeRange(At(0), At(10)), new DateTimeRange(At(10), At(15)) }, roadmap.Select(s => s.Range));
            Assert.Equal(new IPlaybackSource[] { preferred, other }, roadmap.Select(s => s.PlaybackSource));
        }

        [Fact]
        public void Flatten_MergesCompatibleOverlaps_AndCutsIncompatibleOnes()
        {
            var a = Sources.Archiver(1);
            // The first two overlap at 3–5 and merge into 0–8. The encrypted 7–12 overlaps that
            // but cannot merge, so the merged piece is cut back to 7 and the encrypted one is kept
            // whole.
            List<SourceSequence> flat = SourceSequence.Flatten(new[]
            {
                Sources.Sequence(a, At(0), At(5)),
                Sources.Sequence(a, At(3), At(8)),
                Sources.Sequence(a, At(7), At(12), isEncrypted: true),
            });

            Assert.Equal(new[] { new DateTimeRange(At(0), At(7)), new DateTimeRange(At(7), At(12)) }, flat.Select(s => s.Range));
            // Empty input gives an empty list, not an exception.
            Assert.Empty(SourceSequence.Flatten(new SourceSequence[0]));
        }

        [Fact]
        public void TryCombine_BridgesGapsOfUpToFiveSeconds()
        {
            var a = Sources.Archiver(1);
            SourceSequence first = Sources.Sequence(a, At(0), At(1));

            // A four-second gap after minute 1 is bridged, and the result spans 0–2.
            Assert.True(first.TryCombine(Sources.Sequence(a, At(1).AddSeconds(4), At(2)), out SourceSequence combined));
            Assert.Equal(new DateTimeRange(At(0), At(2)), combined.Range);
            // A six-second gap is refused, and so are a sequence from another archiver and a
            // restricted sequence, even when the restricted one's gap could be bridged.
            Assert.False(first.TryCombine(Sources.Sequence(a, At(1).AddSeconds(6), At(2)), out _));
            Assert.False(first.TryCombine(Sources.Sequence(Sources.Archiver(2), At(1), At(2)), out _));
            Assert.False(first.TryCombine(new SourceSequence(a, Sources.Video, new DateTimeRange(At(1).AddSeconds(4), At(2)), isRestricted: true), out _));
        }

        [Fact]
        public void SequenceSet_StartsAtTheSeekTime_AndTakesTheExpectedLength()
        {
            var roadmap = new Roadmap();
            // One source covers 0–10, and every set below asks for two minutes with the same
            // five-second argument.
            roadmap.SetCompleteContent(new[] { Sources.Sequence(Sources.Archiver(1), At(0), At(10)) });

            SequenceSet forward = SequenceSet.Build(roadmap.FindNearest(At(4), true), At(4), true, TimeSpan.FromMinutes(2), TimeSpan.FromSeconds(5));
            SequenceSet backward = SequenceSet.Build(roadmap.FindNearest(At(4), false), At(4), false, TimeSpan.FromMinutes(2), TimeSpan.FromSeconds(5));
            SequenceSet nearStart = SequenceSet.Build(roadmap.FindNearest(At(0).AddSeconds(2), true), At(0).AddSeconds(2), true, TimeSpan.FromMinutes(2), TimeSpan.FromSeconds(5));

            // Forward from minute 4 the query range runs to 6, and backward it runs from 2, two
            // minutes on either side of the seek time.
            Assert.Equal(new DateTimeRange(At(4), At(6)), forward.CacheQueryRange);
            Assert.Equal(new DateTimeRange(At(2), At(4)), backward.CacheQueryRange);
            // Seeking forward two seconds past the sequence start puts the query start at the
            // sequence start, while the end is still seek time plus two minutes: 2 + 120 = 122
            // seconds.
            Assert.Equal(new DateTimeRange(At(0), At(0).AddSeconds(122)), nearStart.CacheQueryRange);
        }

        [Fact]
        public void SequenceBin_JoinsASequenceWithBothNeighbours_AndBoundsABackwardSetByItsSequences()
        {
            var a = Sources.Archiver(1);
            // The bin is disposable, so each test scopes it with using.
            using (var bin = new SequenceBin(Context()))
            {
                bin.AddSequences(new DateTimeRange(At(0), At(30)), new[] { Sources.Sequence(a, At(0), At(10)), Sources.Sequence(a, At(20), At(30)) });

                // The stored sequences are 0–10 and 20–30, yet a backward set over 5–25 is
                // expected to query exactly 5–25.
                Assert.Equal(new DateTimeRange(At(5), At(25)), bin.GetSequenceSet(new DateTimeRange(At(5), At(25)), false).CacheQueryRange);

                // 10–20 touches both stored neighbours, so all three are expected to join into one
                // 0–30 sequence for a.
                bin.AddSequences(new DateTimeRange(At(0), At(30)), new[] { Sources.Sequence(a, At(10), At(20)) });

                Assert.Equal(new DateTimeRange(At(0), At(30)), bin.GetAllSequences()[a].Single().Range);
            }
        }

        [Fact]
        public void SequenceBin_ExpandedToTheLeft_KeepsTheRoadmapInTimeOrder()
        {
            var a = Sources.Archiver(1);
            using (var bin = new SequenceBin(Context()))
            {
                // Building the roadmap after this first batch gives the bin an existing roadmap
                // before earlier data arrives, and the batch includes a second archiver at 25–30.
                bin.AddSequences(new DateTimeRange(At(20), At(30)), new[] { Sources.Sequence(a, At(20), At(30)), Sources.Sequence(Sources.Archiver(2), At(25), At(30)) });
                bin.GetRoadMap(new DateTimeRange(At(20), At(30)));
                // Everything in this batch lies before what is stored, so the bin expands to the
                // left.
                bin.AddSequences(new DateTimeRange(At(0), At(20)), new[] { Sources.Sequence(a, At(0), At(5)), Sources.Sequence(a, At(10), At(15)) });

                // The starts must read 0, 10, 20 in order, which means the new sequences go ahead
                // of the existing ones.
                Assert.Equal(new[] { At(0), At(10), At(20) }, bin.GetRoadMap(new DateTimeRange(At(0), At(30))).Select(s => s.Range.StartTime));
            }
        }

        [Fact]
        public void FindNearest_SkipsTheSequenceThatEndsAtTheTime()
        {
            var roadmap = new Roadmap();
            var a = Sources.Archiver(1);
            roadmap.SetCompleteContent(new[] { Sources.Sequence(a, At(0), At(5)), Sources.Sequence(a, At(8), At(10)) });

            // Forward from minute 5, the 0–5 sequence that ends there is skipped and 8–10 is
            // returned.
            Assert.Equal(At(8), roadmap.FindNearest(At(5), true).Value.Range.StartTime);
            // Backward from minute 8, the 8–10 sequence that starts there is skipped and 0–5 is
            // returned.
            Assert.Equal(At(0), roadmap.FindNearest(At(8), false).Value.Range.StartTime);
            // Forward from the last end nothing is left, so the result is null.
            Assert.Null(roadmap.FindNearest(At(10), true));
        }

        [Fact]
        public void Dijkstra_FindsTheLightestPath()
        {
            var graph = new WeightedGraph<string, int>();
            foreach (string name in new[] { "root", "a", "b", "target" })
            {
                graph.AddNodeToGraph(new Node<string, int>(name));
            }
            // The path through a weighs 1 + 5 = 6 and the path through b weighs 4 + 1 = 5.
            graph.Nodes["root"].AddConnectedNode(graph.Nodes["a"], new BasicWeight(1));
            graph.Nodes["root"].AddConnectedNode(graph.Nodes["b"], new BasicWeight(4));
            graph.Nodes["a"].AddConnectedNode(graph.Nodes["target"], new BasicWeight(5));
            graph.Nodes["b"].AddConnectedNode(graph.Nodes["target"], new BasicWeight(1));

            var dijkstra = new DijkstraAlgorithm<string, int>(graph);

            // The lighter path through b is expected, and excluding b through the set argument
            // leaves the path through a.
            Assert.Equal(new[] { "root", "b", "target" }, dijkstra.FindOptimalPath("root", "target").Select(n => n.Context));
            Assert.Equal(new[] { "root", "a", "target" }, dijkstra.FindOptimalPath("root", "target", new HashSet<string> { "b" }).Select(n => n.Context));
        }

        [Fact]
        public void Dijkstra_UnreachableTarget_Throws_UnknownNode_GivesNoPath()
        {
            var graph = new WeightedGraph<string, int>();
            graph.AddNodeToGraph(new Node<string, int>("root"));
            graph.AddNodeToGraph(new Node<string, int>("island"));
            var dijkstra = new DijkstraAlgorithm<string, int>(graph);

            // A node that is in the graph but not connected throws UnreachableNodeException, while
            // a name not in the graph gives an empty path without throwing.
            Assert.Throws<UnreachableNodeException>(() => dijkstra.FindOptimalPath("root", "island"));
            Assert.Empty(dijkstra.FindOptimalPath("root", "nowhere"));
        }
    }
}
