using System;

namespace Lantedor.StreamManagement.WeightedGraph.Weight
{
    /// <summary>
    /// Shared singleton for zero distance, used for the root of a search. It is the identity for
    /// addition and compares below every other weight.
    /// </summary>
    public class NullWeight<T> : IWeight<T>
    {
        #region IWeight<T> Members

        /// <summary>
        /// The weight is not infinite.
        /// </summary>
        public bool IsInfinite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The weight is 0.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static NullWeight<T> Instance
        {
            get
            {
                return m_Instance;
            }
        }

        /// <summary>
        /// Don't call this.
        /// </summary>
        public T ActualWeight
        {
            get
            {
                // Zero has no stored numeric value, so reading it throws; BasicWeight.AddWeight
                // therefore cannot take this weight as its argument.
                throw new InvalidOperationException();
            }
        }

        #endregion 

        /// <summary>
        /// Constructor.
        /// </summary>
        private NullWeight()
        {
        }

        /// <summary>
        /// Instance (singleton).
        /// </summary>
        private static NullWeight<T> m_Instance;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        static NullWeight()
        {
            m_Instance = new NullWeight<T>();
        }

        #region IWeight<T> Members

        /// <summary>
        /// Adds weight to the current weight and returns a new weight.
        /// </summary>
        /// <param name="toAdd">Weight instance that has to be added to the current weight.</param>
        /// <returns>Weight instance that represents the sum.</returns>
        public IWeight<T> AddWeight(IWeight<T> toAdd)
        {
            // Returns toAdd itself, not a copy. Example: zero plus a basic weight of 4 is that
            // same weight of 4.
            return toAdd;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>The clone instance.</returns>
        public object Clone()
        {
            return NullWeight<T>.Instance;
        }

        #endregion

        #region IComparable<T> Members

        /// <summary>
        /// Compares this object to another to see which one has a bigger weight.
        /// </summary>
        /// <param name="other">Object to compare with.</param>
        /// <returns>-1 if other is greater, 0 if equal, 1 if smaller.</returns>
        public int CompareTo(IWeight<T> other)
        {
            // Equal only to another zero weight; smaller than every finite and infinite weight.
            if (other.IsNull)
                return 0;
            return -1;
        }

        #endregion

        #region Object Members

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>ToString.</returns>
        public override string ToString()
        {
            return "NullWeight";
        }

        #endregion
    }
}
