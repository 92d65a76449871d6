/*
 * Builds a weighted graph from successive time windows and finds the best chain of source
 * sequences through it. StartBuilding must run first, then AddTimeWindow once per window in time
 * order, then Build. Each call to AddTimeWindow adds one node per candidate sequence and links
 * every node from the previous window to each new node. Build attaches a root and a target node
 * (artificial ones when none are given), runs Dijkstra over SourceSwitch weights, drops the
 * artificial nodes, merges neighbouring compatible sequences and discards pieces that are too
 * short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.WeightedGraph;

namespace Lantedor.StreamManagement.Playback.Cache
{
    internal sealed class SourceSwitchRoadmapBuilder : IDisposable
    {
        private readonly CacheContext m_context;
        private readonly IInstanceLogger m_logger;

        /// <summary>
        /// Nodes of the first window added since StartBuilding; AddRootNode links the root to each
        /// of them.
        /// </summary>
        private List<Node<SourceSequence, SourceSwitch>> m_firstNodes;
        private WeightedGraph<SourceSequence, SourceSwitch> m_graph;
        /// <summary>
        /// Nodes of the most recently added window; the next window's nodes are linked from these.
        /// </summary>
        private List<Node<SourceSequence, SourceSwitch>> m_graphEdges;
        private bool m_isDisposed;

        internal SourceSwitchRoadmapBuilder(CacheContext context)
        {
            m_context = context;
            m_logger = GlobalLogManager.CreateInstanceLogger(this, context.FriendlyName);
        }

        public void Dispose()
        {
            // Repeated calls do nothing, so the logger is disposed once.
            if (m_isDisposed) return;

            m_isDisposed = true;
            m_logger.Dispose();
        }

        /// <summary>
        /// Adds different time windows and all possibilities that are between them
        /// </summary>
        /// <param name="timeWindow">Time windows</param>
        /// <param name="possibilities">List of source sequence that overlap the time window</param>
        public void AddTimeWindow(IDateTimeRange timeWindow, IList<SourceSequence> possibilities)
        {
            // Without a prior StartBuilding there is no graph, so the window is logged as an
            // assertion failure and ignored.
            if (m_graph == null)
            {
                m_logger.Assert(m_graph != null, "Weight graph is not set inside the roadmap builder.");
                return;
            }

            m_logger.Debug?.Trace($"Adding time window {timeWindow.ToString(true)} with possibilities {possibilities.StringJoin(" | ")}");
            AddNodesToGraphEdges(timeWindow, possibilities);
        }

        /// <summary>
        /// Entry point to find the optimal path between the root and the target node in the current graph.
        /// </summary>
        /// <param name="root">Initial node of the walk.</param>
        /// <param name="target">Final node of the walk.</param>
        public LinkedList<SourceSequence> Build(SourceSequence root, SourceSequence target)
        {
            if (m_graph == null || m_graph.Nodes.Count == 0)
            {
                m_logger.Info?.Trace("No optimal sequences found. Nothing was given to the roadmap builder.");
                return new LinkedList<SourceSequence>();
            }

            // With a single node there is nothing to choose, so no root, target, merge or
            // minimum-length filter is applied.
            if (m_graph.Nodes.Count == 1)
            {
                m_logger.Info?.Trace("No optimal sequence to compute, only one node in the graph.");
                var linkedList = new LinkedList<SourceSequence>();
                linkedList.AddLast(m_graph.Nodes.First().Key);
                return linkedList;
            }

            m_logger.Info?.Trace("Starting computation of optimal roadmap. Consider activating logs of the SourceSwitchRoadmapBuilder for detailed algorithm of source switch selection. ");
            // Root is added before target; AddTargetNode replaces m_graphEdges, so windows added
            // after Build would be linked from the target node.
            var rootNode = AddRootNode(root);
            var targetNode = AddTargetNode(target);

            var dijkstraAlgorithm = new DijkstraAlgorithm<SourceSequence, SourceSwitch>(m_graph, m_logger);
            var optimalPath = dijkstraAlgorithm.FindOptimalPath(rootNode, targetNode);

            //If root or target were not given by the client, drop the artificial source nodes and combine the result
            var resultNodes = new LinkedList<SourceSequence>();
            // Artificial nodes all share the single s_artificialNode instance, so the reference
            // match drops them from the result.
            foreach (var node in optimalPath.Where(node => !object.Equals(node.Context.PlaybackSource, s_artificialNode)))
            {
                var newSource = node.Context;
                // Consecutive path entries with the same playback source, Source and encryption
                // are merged, e.g. 10:00–10:05 followed by 10:05–10:10 becomes one 10:00–10:10
                // sequence; unrestricted ones up to five seconds apart merge too.
                SourceSequence combinedSequence;
                //Merge overlapping sequence together
                if (resultNodes.Count > 0 && resultNodes.Last.Value.TryCombine(newSource, out combinedSequence))
                {
                    resultNodes.RemoveLast();
                    resultNodes.AddLast(combinedSequence);
                    m_logger.Debug?.Trace($"(Expand) {newSource} >> {combinedSequence}");
                }
                //Otherwise, add it as is.
                else
                {
                    resultNodes.AddLast(newSource);
                    m_logger.Debug?.Trace($"(Add) {newSource} >>");
                }
            }

            // Filtering after the merge keeps short pieces that were absorbed into a longer
            // neighbour and drops only isolated short sequences.
            resultNodes = new LinkedList<SourceSequence>(resultNodes.Where(node => node.Range.SpanBetweenBoundaries >= CacheConfiguration.Default.MinimumSequenceLengthDuringSwitch));

            m_logger.Info?.Trace(
                new TraceEntry("Optimal roadmap computed - {0} nodes were built...", resultNodes.Count)
                .SetDetailedMessage(resultNodes.StringJoin("\r\n"))
            );

            return resultNodes;
        }

        /// <summary>
        /// Initializes build session.
        /// This creates new unitialized graph, graph edges and first nodes.
        /// </summary>
        public void StartBuilding()
        {
            // Clearing both lists makes the next AddTimeWindow call count as the first window
            // again.
            m_graphEdges = null;
            m_firstNodes = null;
            m_graph = new WeightedGraph<SourceSequence, SourceSwitch>();
        }

        /// <summary>
        /// Updates current graph with additional nodes.
        /// </summary>
        private void AddNodesToGraphEdges(IDateTimeRange window, IEnumerable<SourceSequence> sourceSequences)
        {
            var newGraphEdges = new List<Node<SourceSequence, SourceSwitch>>();

            foreach (var sourceSequence in sourceSequences)
            {
                var newNode = new Node<SourceSequence, SourceSwitch>(sourceSequence);
                m_graph.AddNodeToGraph(newNode);

                // On the first window there is no previous layer, so its nodes get no incoming
                // edges here; AddRootNode links them later.
                if (m_graphEdges != null)
                {
                    foreach (var oldNode in m_graphEdges)
                    {
                        // The edge weight is how many milliseconds of this window the new sequence
                        // covers, e.g. a window of 10:00–10:10 and a sequence of 10:05–10:20 give
                        // 300000.
                        var intersectionTimeSpan = DateTimeRangeHelper.GetCoveredTimeSpan(window, sourceSequence.Range);
                        oldNode.AddConnectedNode(newNode, new SourceSwitchWeight(sourceSequence, intersectionTimeSpan.TotalMilliseconds, m_context.NearliveThreshold));
                    }
                }

                newGraphEdges.Add(newNode);
            }

            m_graphEdges = newGraphEdges;

            // Only the first call after StartBuilding sets the first layer; later windows leave it
            // unchanged.
            if (m_firstNodes == null)
            {
                m_firstNodes = newGraphEdges;
            }
        }


        /// <summary>
        /// Asserts we build at least one node in the graph to ensure a path can be found.
        /// Adds a new node inside the graph based on the given sequence, or create an artificial sequence
        /// </summary>
        /// <param name="root">given sequence to use, otherwise set to null to create an artifical one</param>
        private Node<SourceSequence, SourceSwitch> AddRootNode(SourceSequence root)
        {
            if (root == null)
            {
                m_logger.Debug?.Trace("No root node indicated. Creating an artifical node to find out real optimal first node");
                // A one-second range at DateTime.MinValue puts the artificial root before every
                // real sequence.
                root = new SourceSequence(s_artificialNode, new Data.Source(), new DateTimeRange(DateTime.MinValue, DateTime.MinValue.AddSeconds(1)));
                // SourceSequence equality compares playback source, range and encryption, so an
                // artificial root from an earlier Build is found and reused.
                var firstPair = m_graph.Nodes.FirstOrDefault(o => o.Key.Equals(root));
                if (firstPair.Key != null)
                {
                    return firstPair.Value;
                }
            }
            else
            {
                m_logger.Debug?.Trace("Root node is {0}. Updating hierarchy level of every source switch", root);
                var oldRootRange = new DateTimeRange(root.Range);
                // When the root overlaps the first window and ends later than every first node,
                // its end is clipped to the latest end among them; the caller's sequence is
                // changed in place.
                if (m_firstNodes.Any(n => DateTimeRangeHelper.IsOverlaping(n.Context.Range, root.Range)))
                {
                    var firstNodeEndTime = m_firstNodes.Max(n => n.Context.Range.EndTime);
                    if (firstNodeEndTime < root.Range.EndTime)
                    {
                        root.Range.EndTime = firstNodeEndTime;
                    }
                }
                if (!oldRootRange.Equals(root.Range))
                {
                    m_logger.Info?.Trace(
                        new TraceEntry("The root node was modified from {0} to {1} because of overlaps with the first nodes...",
                            oldRootRange.ToString(true), root.Range.ToString(true)
                        ).SetDetailedMessage(m_firstNodes.Select(n => n.Context.Range.ToString(true)).StringJoin("\r\n"))
                    );
                }
                var rootPair = m_graph.Nodes.FirstOrDefault(o => o.Key.Equals(root));
                if (rootPair.Key != null)
                {
                    return rootPair.Value;
                }
            }

            // A new root is linked to every first node, each weighted by that sequence's full span
            // in milliseconds.
            var rootNode = new Node<SourceSequence, SourceSwitch>(root);

            m_graph.AddNodeToGraph(rootNode);
            foreach (var runningFirstNode in m_firstNodes)
            {
                var sequence = runningFirstNode.Context;
                rootNode.AddConnectedNode(runningFirstNode, new SourceSwitchWeight(sequence, sequence.Range.SpanBetweenBoundaries.TotalMilliseconds, m_context.NearliveThreshold));
            }
            return rootNode;
        }

        /// <summary>
        /// Helper for finding an optimal segment. It can end anywhere inside the lastly added
        /// edge graph.
        /// </summary>
        /// <returns>Node that ends the walk; an artificial one covering any segment end when no target is given.</returns>
        private Node<SourceSequence, SourceSwitch> AddTargetNode(SourceSequence target)
        {
            if (target == null)
            {
                m_logger.Debug?.Trace("No target node indicated. Creating an artifical node to find out real optimal last node");
                // A one-second range ending at DateTime.MaxValue puts the artificial target after
                // every real sequence.
                target = new SourceSequence(s_artificialNode, new Data.Source(), new DateTimeRange(DateTime.MaxValue.AddSeconds(-1), DateTime.MaxValue));
                var firstPair = m_graph.Nodes.FirstOrDefault(o => o.Key.Equals(target));
                if (firstPair.Key != null)
                {
                    return firstPair.Value;
                }
            }
            else
            {
                m_logger.Debug?.Trace("Target node is {0}", target);
                var targetPair = m_graph.Nodes.FirstOrDefault(o => o.Key.Equals(target));
                if (targetPair.Key != null)
                {
                    return targetPair.Value;
                }
            }

            // The target is added as its own window, so every node of the last window links to it,
            // weighted by how much of the target's range each covers.
            AddNodesToGraphEdges(target.Range, new[] { target });

            // After that call the last layer holds only the target node.
            return m_graphEdges.Single();
        }

        /// <summary>
        /// Artificial source.
        /// </summary>
        private class ArtificialSource : IPlaybackSource
        {
            private static readonly Guid s_artificalGuid = new Guid("{ADDEDFEE-FEED-FACE-BEEF-AFADEDFACADE}");

            /// <inheritdoc />
            public Guid Id => s_artificalGuid;

            /// <inheritdoc />
            public bool IsPreferredSource => false;

            /// <inheritdoc />
            public bool OnSameServer(IPlaybackSource other)
            {
                // Artificial sources count only other artificial sources as the same server or
                // equal, and never as preferred.
                return other is ArtificialSource;
            }

            public bool Equals(IPlaybackSource other)
            {
                return other is ArtificialSource;
            }
        }

        private static readonly IPlaybackSource s_artificialNode = new ArtificialSource();
    }
}
