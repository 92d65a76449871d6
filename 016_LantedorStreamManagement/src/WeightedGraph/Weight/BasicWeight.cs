using System;

namespace Lantedor.StreamManagement.WeightedGraph.Weight
{
    /// <summary>
    /// Basic weight 
    /// </summary>
    public class BasicWeight : IWeight<int>
    {
        /// <summary>
        /// Weight instance.
        /// </summary>
        public int ActualWeight
        {
            get;
            private set;
        }

        /// <summary>
        /// Weight is not infinite unlike weight of infinity.
        /// </summary>
        public bool IsInfinite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Weight is not 0 unlike weight of zero.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="weight">Weight instance.</param>
        public BasicWeight(int weight)
        {
            ActualWeight = weight;
        }

        /// <summary>
        /// Adds weight to the current weight and returns a new weight.
        /// </summary>
        /// <param name="toAdd">Weight instance that has to be added to the current weight.</param>
        /// <returns>Weight instance that represents the sum.</returns>
        public IWeight<int> AddWeight(IWeight<int> toAdd)
        {
            // Reads toAdd.ActualWeight, which throws for the infinite and zero singletons. Integer
            // overflow wraps silently. Example: 5 plus 3 gives a new BasicWeight of 8.
            return new BasicWeight(ActualWeight + toAdd.ActualWeight);
        }

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>The clone instance.</returns>
        public object Clone()
        {
            return new BasicWeight(ActualWeight);
        }

        /// <summary>
        /// Compares this object to another to see which one has a bigger weight.
        /// </summary>
        /// <param name="other">Object to compare with.</param>
        /// <returns>-1 if other is greater, 0 if equal, 1 if smaller.</returns>
        public int CompareTo(IWeight<int> other)
        {
            // Infinity is larger and zero is smaller than every basic weight, whatever the stored
            // value. Otherwise the sign of the subtraction decides the order, for example 3
            // against 7 gives -4.
            if (other.IsInfinite)
                return -1;
            if (other.IsNull)
                return 1;
            return ActualWeight - other.ActualWeight;
        }
    }
}
