using System;

namespace Lantedor.StreamManagement.WeightedGraph.Weight
{
    /// <summary>
    /// Shared singleton for an unreachable distance. Any sum involving it is still infinite, and it
    /// compares equal only to another infinite weight.
    /// </summary>
    public class InfiniteWeight<T> : IWeight<T>
    {
        #region IWeight<T> Members

        /// <summary>
        /// Weight is infinite.
        /// </summary>
        public bool IsInfinite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Weight is not 0.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// An infinite weight has no numeric value, so reading one throws.
        /// </summary>
        public T ActualWeight
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The instance.
        /// </summary>
        public static InfiniteWeight<T> Instance
        {
            get
            {
                return m_Instance;
            }
        }

        /// <summary>
        /// Adds weight to the current weight and returns a new weight.
        /// </summary>
        /// <param name="toAdd">Weight instance that has to be added to the current weight.</param>
        /// <returns>Weight instance that represents the sum.</returns>
        public IWeight<T> AddWeight(IWeight<T> toAdd)
        {
            // Allocates a new instance rather than returning Instance, so code must test
            // IsInfinite instead of comparing references.
            return new InfiniteWeight<T>();
        }

        /// <summary>
        /// Compares this object to another to see which one has a bigger weight.
        /// </summary>
        /// <param name="other">Object to compare with.</param>
        /// <returns>-1 if other is greater, 0 if equal, 1 if smaller.</returns>
        public int CompareTo(IWeight<T> other)
        {
            // Greater than every finite weight, including zero.
            if (other.IsInfinite)
                return 0;
            else
                return 1;
        }

        #endregion IWeight<T> Members

        /// <summary>
        /// Constructor.
        /// </summary>
        private InfiniteWeight()
        {
        }

        /// <summary>
        /// Instance (singleton).
        /// </summary>
        private static InfiniteWeight<T> m_Instance;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        static InfiniteWeight()
        {
            m_Instance = new InfiniteWeight<T>();
        }

        #region ICloneable Members

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>The clone instance.</returns>
        public object Clone()
        {
            // Returns the singleton rather than a copy.
            return InfiniteWeight<T>.Instance;
        }

        #endregion

        #region Object Members

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>ToString.</returns>
        public override string ToString()
        {
            return "InfiniteWeight";
        }

        #endregion
    }
}
