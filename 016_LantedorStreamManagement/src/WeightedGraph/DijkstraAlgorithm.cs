using System;
using System.Collections.Generic;
using System.Linq;

using Lantedor.Diagnostics.Logging;

using Lantedor.StreamManagement.WeightedGraph.Weight;

namespace Lantedor.StreamManagement.WeightedGraph
{
    /// <summary>
    /// Implementation of the Dijkstra algorithm.
    /// </summary>
    public class DijkstraAlgorithm<T, U> where U : IComparable<U>
    {
        /// <summary>
        /// Never null after construction; a null context is replaced by an empty string.
        /// </summary>
        private string m_debugContext;
        /// <summary>
        /// Weighted graph.
        /// </summary>
        public WeightedGraph<T, U> Graph { get; set; }

        /// <summary>
        /// Optional; every trace call is guarded, so null simply turns tracing off.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Constructor without a logger.
        /// </summary>
        public DijkstraAlgorithm(WeightedGraph<T, U> graph)
            : this(graph, null, string.Empty)
        {
        }

        /// <summary>
        /// Overloaded constructor. Use this constructor when graph exist.
        /// </summary>
        /// <param name="graph">Weighted graph.</param>
        /// <param name="logger">ILogger, used to print verbose.</param>
        /// <param name="debugContext">suffix for the log entries.</param>
        public DijkstraAlgorithm(WeightedGraph<T, U> graph, ILogger logger, string debugContext)
        {
            this.Graph = graph;
            this.Logger = logger;
            m_debugContext = debugContext ?? string.Empty;
        }

        /// <summary>
        /// Overloaded constructor. Use this constructor when graph exists.
        /// </summary>
        /// <param name="graph">Weighted graph.</param>
        /// <param name="logger">ILogger, used to print verbose.</param>
        public DijkstraAlgorithm(WeightedGraph<T, U> graph, ILogger logger)
            : this(graph, logger, string.Empty)
        {
        }

        /// <summary>
        /// Overloaded constructor. Use this constructor when graph hasn't been created yet.
        /// </summary>
        /// <param name="logger">ILogger, used to print verbose.</param>
        public DijkstraAlgorithm(ILogger logger)
            : this(null, logger, string.Empty)
        {
        }

        /// <summary>
        /// Executes the Dijkstra's algorithm without an excluding node.
        /// </summary>
        /// <param name="root">Root node.</param>
        /// <param name="target">Target node.</param>
        /// <returns>Solution path.</returns>
        public IList<Node<T, U>> FindOptimalPath(T root, T target)
        {
            // An empty exclusion set gives the same result as passing null to the overload below.
            return FindOptimalPath(root, target, new HashSet<T>());
        }

        /// <summary>
        /// Executes the Dijkstra's algorithm with a set of nodes to exclude.
        /// </summary>
        /// <param name="root">Root node.</param>
        /// <param name="target">Target node.</param>
        /// <param name="invalidNodeKeys">Nodes to exclude.</param>
        /// <returns>Solution path. Empty list if no solution.</returns>
        public IList<Node<T, U>> FindOptimalPath(T root, T target, HashSet<T> invalidNodeKeys)
        {
            // An unknown root or target returns an empty path instead of throwing, unlike an
            // unreachable target, which throws from ExtractShortestPath.
            if (!Graph.Nodes.ContainsKey(root) || !Graph.Nodes.ContainsKey(target))
            {
                return new List<Node<T, U>>();
            }

            Node<T, U> src = Graph.Nodes[root];
            Node<T, U> dest = Graph.Nodes[target];
            var invalidNodes = new HashSet<Node<T, U>>();
            if (invalidNodeKeys != null)
            {
                // Keys with no matching node in the graph are silently ignored.
                foreach (var key in invalidNodeKeys)
                {
                    Node<T, U> invalidNode;
                    if (Graph.Nodes.TryGetValue(key, out invalidNode))
                    {
                        invalidNodes.Add(invalidNode);
                    }
                }
            }
            return FindOptimalPath(src, dest, invalidNodes);
        }

        /// <summary>
        /// Executes the Dijkstra's algorithm without an excluding node.
        /// </summary>
        /// <param name="rootNode">Root node.</param>
        /// <param name="targetNode">Target node.</param>
        /// <returns>Solution path.</returns>
        public IList<Node<T, U>> FindOptimalPath(Node<T, U> rootNode, Node<T, U> targetNode)
        {
            return FindOptimalPath(rootNode, targetNode, new HashSet<Node<T, U>>());
        }

        /// <summary>
        /// Throws UnreachableNodeException when the target cannot be reached, and also when root
        /// and target are the same node, because the path walk then collects nothing.
        /// </summary>
        public IList<Node<T, U>> FindOptimalPath(Node<T, U> rootNode, Node<T, U> targetNode, HashSet<Node<T, U>> invalidNodes)
        {
            // Run Dijkstra's algorithm to get total weight for all nodes
            var previous = Execute(rootNode, targetNode, invalidNodes);

            // Extract the shortest path using the values calculated
            return ExtractShortestPath(rootNode, targetNode, previous);
        }

        /// <summary>
        /// Returns the node in remainingNodes that has the lightest weight from the rootPath.
        /// </summary>
        /// <param name="remainingNodes">List of Nodes yet to visit.</param>
        /// <param name="distances">Global total weight of Nodes.</param>
        /// <returns>Node that has the lightest weight.</returns>
        protected static KeyValuePair<Node<T, U>, IWeight<U>> GetLightestWeight(HashSet<Node<T, U>> remainingNodes,
                                                                              Dictionary<Node<T, U>, IWeight<U>> distances)
        {
            Node<T, U> shortest = null;
            // Starts at infinity and uses a strict comparison, so only a finite distance can be
            // picked; when every remaining node is infinite the key stays null and the weight
            // stays infinite.
            IWeight<U> shortestWeight = InfiniteWeight<U>.Instance;

            // Keep the remaining node with the lightest weight
            foreach (var kvp in distances)
            {
                // This is a linear scan over all distances on every pick, so the whole search is
                // quadratic in the node count.
                if (remainingNodes.Contains(kvp.Key) && shortestWeight.CompareTo(kvp.Value) > 0)
                {
                    shortest = kvp.Key;
                    shortestWeight = kvp.Value;
                }
            }
            return new KeyValuePair<Node<T, U>, IWeight<U>>(shortest, shortestWeight);
        }

        /// <summary>
        /// Runs the Dijkstra's algorithm.
        /// </summary>
        /// <param name="rootNode">Root node.</param>
        /// <param name="targetNode">Target node.</param>
        /// <param name="invalidNodes">Invalid nodes to exclude.</param>
        /// <returns>Node and its node connected to it with the shortest path between start.</returns>
        protected virtual Dictionary<Node<T, U>, Node<T, U>> Execute(Node<T, U> rootNode,
                                                                    Node<T, U> targetNode,
                                                                    HashSet<Node<T, U>> invalidNodes)
        {
            var remainingNodes = new HashSet<Node<T, U>>(Graph.Nodes.Values);
            if (invalidNodes != null)
            {
                // Excluded nodes are never picked as the current node; their distances stay
                // infinite unless an edge updates them, which the neighbor check below prevents.
                remainingNodes.RemoveWhere(invalidNodes.Contains);
            }
            var distances = new Dictionary<Node<T, U>, IWeight<U>>();
            var previous = new Dictionary<Node<T, U>, Node<T, U>>();
            InitializeData(distances, previous, rootNode);

            DisplayWeights(distances);

            // If invalidNodes holds the root, the root is never picked, every remaining distance
            // stays infinite, and the loop exits at the first pick.
            while (remainingNodes.Count > 0)
            {
                if (this.Logger != null)
                {
                    this.Logger.TraceContextInformation(m_debugContext, "CurrentNode will be the one with the lightest weight in remaining nodes");
                }

                DisplayRemainingNodes(remainingNodes, distances);

                KeyValuePair<Node<T, U>, IWeight<U>> shortest = GetLightestWeight(remainingNodes, distances);

                // That currentNode has infinite weight means no path exists
                if (shortest.Value.IsInfinite)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.TraceContextInformation(m_debugContext, "Node has infinite weight, exit!");
                    }
                    break;
                }

                Node<T, U> currentNode = shortest.Key;
                IWeight<U> currentNodeWeight = shortest.Value;

                remainingNodes.Remove(currentNode);

                // The loop does not stop at the target; it only skips relaxing the target's edges
                // and goes on with the other remaining nodes.
                if (currentNode == targetNode)
                {
                    // We found a path to our targetNode
                    if (this.Logger != null)
                    {
                        this.Logger.TraceContextInformation(m_debugContext, "Target is found, exit!");
                    }
                    continue;
                }

                foreach (KeyValuePair<Node<T, U>, IWeight<U>> neighborNode in currentNode.WeightedEdges)
                {
                    if (this.Logger != null)
                    {
                        this.Logger.TraceContextInformation(m_debugContext, "CurrentNode: {0}, [{1}]", shortest.Key, shortest.Value);
                        this.Logger.TraceContextInformation(m_debugContext, "Next Neighbor: {0}, [{1}]", neighborNode.Key, neighborNode.Value);
                    }
                    Node<T, U> neighbor = neighborNode.Key;
                    IWeight<U> neighborWeight = neighborNode.Value;

                    // An excluded neighbor is never relaxed, so no path can pass through it.
                    if (invalidNodes != null && invalidNodes.Contains(neighbor))
                    {
                        if (this.Logger != null)
                        {
                            this.Logger.TraceContextInformation(m_debugContext, "Neighbor is invalid, go to next neighbor");
                        }
                        continue;
                    }

                    // Example: a current weight of NullWeight plus an edge of 4 gives 4, and 4
                    // plus an edge of 3 gives 7.
                    IWeight<U> distance = currentNodeWeight.AddWeight(neighborWeight);
                    DisplayWeights(distances);

                    if (this.Logger != null && this.Logger.IsInformationEnabled)
                    {
                        this.Logger.TraceContextInformation(m_debugContext, "distance = CurrentNodeWeight + NeighborNodeWeight");
                        this.Logger.TraceContextInformation(m_debugContext, "[{0}] = [{1}] + [{2}]", distance, currentNodeWeight, neighborWeight);
                        // Reads distances[neighbor], which throws if an edge points to a node that
                        // is not in Graph.Nodes.
                        this.Logger.TraceContextInformation(m_debugContext, "Comparing 'distance' [{0}] with total weight [{1}]", distance, distances[neighbor]);
                    }
                    // The comparison is strict, so on equal distances the first predecessor found
                    // is kept.
                    if (distance.CompareTo(distances[neighbor]) < 0) // If new distance is cheaper in new distance, update to
                    {
                        if (this.Logger != null)
                        {
                            this.Logger.TraceContextInformation(m_debugContext, "Distance is shorter with this neighbor. Use it.");
                        }

                        distances[neighbor] = distance;
                        previous[neighbor] = currentNode;
                    }
                    else if (this.Logger != null)
                    {
                        this.Logger.TraceContextInformation(m_debugContext, "Distance is not shorter with this neighbor. Check the next neighbor.");
                    }
                    DisplayWeights(distances);
                    DisplaySolution(previous);

                }
            }
            return previous;
        }

        private void DisplayWeights(Dictionary<Node<T, U>, IWeight<U>> weights)
        {
            if (this.Logger != null && this.Logger.IsInformationEnabled)
            {
                this.Logger.TraceContextInformation(m_debugContext, "Weights:");
                foreach (KeyValuePair<Node<T, U>, IWeight<U>> pair in weights)
                {
                    this.Logger.TraceContextInformation(m_debugContext, "\t{0}, {1}", pair.Key, pair.Value);
                }
            }
        }

        private void DisplaySolution(Dictionary<Node<T, U>, Node<T, U>> previous)
        {
            if (this.Logger != null && this.Logger.IsInformationEnabled)
            {
                this.Logger.TraceContextInformation(m_debugContext, "Solution:");
                foreach (KeyValuePair<Node<T, U>, Node<T, U>> pair in previous)
                {
                    this.Logger.TraceContextInformation(m_debugContext, "\t{0}, {1}", pair.Key, pair.Value);
                }
            }
        }

        private void DisplayRemainingNodes(IEnumerable<Node<T, U>> remainingNodes, Dictionary<Node<T, U>, IWeight<U>> weights)
        {
            if (this.Logger != null && this.Logger.IsInformationEnabled)
            {
                this.Logger.TraceContextInformation(m_debugContext, "Remaining nodes:");
                foreach (Node<T, U> node in remainingNodes)
                {
                    // Reads weights[node], so every remaining node must have been given a distance
                    // by InitializeData.
                    this.Logger.TraceContextInformation(m_debugContext, "\t{0}, {1}", node, weights[node]);

                }
            }
        }
        /// <summary>
        /// Extracts the shortest path in the graph.
        /// </summary>
        /// <param name="rootNode">Start node / Root node.</param>
        /// <param name="targetNode">Target node.</param>
        /// <param name="paths">Dictionary of path between src and dest.</param>
        protected IList<Node<T, U>> ExtractShortestPath(Node<T, U> rootNode, Node<T, U> targetNode, Dictionary<Node<T, U>, Node<T, U>> paths)
        {
            var path = new List<Node<T, U>>();

            // Walks from the target back to the root through predecessors; the root has no
            // predecessor and ends the walk.
            Node<T, U> neighbor = targetNode;

            // Work our way backwards from the targetNode to beginning. I.E. build encoder path
            while (paths[neighbor] != null)
            {
                path.Insert(0, neighbor);
                neighbor = paths[neighbor];
            }

            // An empty list means the target never got a predecessor, which covers both an
            // unreachable target and root equal to target.
            if (path.Count == 0)
            {
                throw new UnreachableNodeException("Cannot reach target node in graph.");
            }

            // Add the beginning segment at the start of the list
            path.Insert(0, neighbor);

            return path;
        }

        /// <summary>
        /// Initializes dictionaries and sets first value to 0 and rest to be infinity.
        /// </summary>
        /// <param name="distances">Distances between the nodes and the start of the graph.</param>
        /// <param name="previous">The shortest solution of nodes between src node and the other nodes.</param>
        /// <param name="rootNode">Root node in the graph.</param>
        protected void InitializeData(IDictionary<Node<T, U>, IWeight<U>> distances, IDictionary<Node<T, U>, Node<T, U>> previous, Node<T, U> rootNode)
        {
            // Initialize all values to infinity
            foreach (Node<T, U> node in Graph.Nodes.Values)
            {
                // Every node starts with the shared infinite singleton and no predecessor;
                // ExtractShortestPath depends on unset entries being null.
                distances[node] = InfiniteWeight<U>.Instance;
                previous[node] = null;
            }
            // Root node has zero distance from itself
            distances[rootNode] = NullWeight<U>.Instance;
        }
    }
}
