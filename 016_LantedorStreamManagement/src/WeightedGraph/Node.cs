using System;
using System.Collections.Generic;

using Lantedor.StreamManagement.WeightedGraph.Weight;

namespace Lantedor.StreamManagement.WeightedGraph
{
    /// <summary>
    /// Unique identifier for a node.
    /// </summary>
    public class Node<T, U> where U : IComparable<U>
    {
        /// <summary>
        /// Meta-information about a node.
        /// </summary>
        public T Context { get; set; }

        /// <summary>
        /// Weighted connections to neighboring nodes.
        /// </summary>
        public Dictionary<Node<T, U>, IWeight<U>> WeightedEdges { get; set; }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <param name="context">Meta-context.</param>
        public Node(T context)
        {
            // Context is also the node's key in WeightedGraph.Nodes, so changing it after the node
            // is added leaves the dictionary out of sync.
            Context = context;
            WeightedEdges = new Dictionary<Node<T, U>, IWeight<U>>();
        }

        /// <summary>
        /// Adds a neighboring node with the weight needed to go between.
        /// </summary>
        /// <param name="connectTo">Neighboring node.</param>
        /// <param name="weight">Weight to go from current node to this node.</param>
        public void AddConnectedNode(Node<T, U> connectTo, IWeight<U> weight)
        {
            // Edges are directed. Adding the same neighbor again replaces the weight instead of
            // adding a second edge.
            WeightedEdges[connectTo] = weight;
        }

        /// <summary>
        /// Prints the edge count, not the neighbors, which keeps the trace lines short.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Node: Context={0}, WeightedEdges={1}", this.Context, WeightedEdges.Count);
        }
    }
}
