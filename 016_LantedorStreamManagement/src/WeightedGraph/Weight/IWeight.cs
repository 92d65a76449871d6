using System;

namespace Lantedor.StreamManagement.WeightedGraph.Weight
{
    /// <summary>
    /// Base interface for a weight object.
    /// </summary>
    public interface IWeight<T> : IComparable<IWeight<T>>,ICloneable
    {
        /// <summary>
        /// Gets the actual weight.
        /// </summary>
        /// <value>The actual weight.</value>
        T ActualWeight { get; }

        /// <summary>
        /// Adds the weight.
        /// </summary>
        /// <param name="toAdd">To add.</param>
        IWeight<T> AddWeight(IWeight<T> toAdd);

        /// <summary>
        /// Gets a value indicating whether this instance is infinite.
        /// </summary>
        /// <value><c>true</c> if this instance is infinite; otherwise, <c>false</c>.</value>
        bool IsInfinite { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is null.
        /// </summary>
        /// <value><c>true</c> if this instance is null; otherwise, <c>false</c>.</value>
        bool IsNull { get; }
    }
}
