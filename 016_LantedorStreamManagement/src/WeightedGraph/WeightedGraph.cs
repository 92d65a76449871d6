using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.WeightedGraph
{
    /// <summary>
    /// Undirected Weighted graph implementation's interface.
    /// </summary>
    public class WeightedGraph<TNodeContextType, TWeightType> where TWeightType : IComparable<TWeightType>
    {
        /// <summary>
        /// Dictionary of nodes contained in the graph. Maps the context to the actual node.
        /// </summary>
        public Dictionary<TNodeContextType, Node<TNodeContextType, TWeightType>> Nodes { get; set; }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public WeightedGraph()
        {
            // Keys are node contexts, so each context can appear in the graph only once.
            Nodes = new Dictionary<TNodeContextType, Node<TNodeContextType, TWeightType>>();
        }

        /// <summary>
        /// Adds an existing node to the graph. Throws an exception if the node already exists.
        /// </summary>
        /// <param name="node">The new node.</param>
        public void AddNodeToGraph(Node<TNodeContextType, TWeightType> node)
        {
            // Dictionary.Add throws ArgumentException on a duplicate context and
            // ArgumentNullException on a null one.
            Nodes.Add(node.Context, node);
        }
    }
}
