using System;

namespace Lantedor.StreamManagement.WeightedGraph
{
    /// <summary>
    /// Exception when the destination node cannot be reached from the source.
    /// </summary>
    internal class UnreachableNodeException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public UnreachableNodeException(string error)
            : base(error)
        {
        }

        /// <summary>
        /// The parameterless form carries an empty message.
        /// </summary>
        public UnreachableNodeException()
            : this(string.Empty)
        {
        }
    }
}
