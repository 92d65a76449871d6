// Stand-in for the framework's list comparison helper (the framework assembly is not here): two lists hold the same items.
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Net
{
    public static class ListEqualsHelper
    {
        /// <summary>
        /// Same items in the same order; two null lists are equal.
        /// </summary>
        public static bool ListEquals<T>(this IList<T> first, IList<T> second)
        {
            return ListEquals(first, second, false, false, null);
        }

        /// <param name="ignoreOrder">The items may come in any order (each item counts as often as it appears).</param>
        /// <param name="nullEqualsEmpty">A null list equals an empty one.</param>
        /// <param name="comparer">Compares the items; null for their own Equals.</param>
        public static bool ListEquals<T>(IList<T> first, IList<T> second, bool ignoreOrder, bool nullEqualsEmpty, IEqualityComparer<T> comparer)
        {
            if (first == null || second == null)
            {
                return first == second || (nullEqualsEmpty && (first ?? second).Count == 0);
            }
            if (first.Count != second.Count)
            {
                return false;
            }
            comparer = comparer ?? EqualityComparer<T>.Default;
            if (!ignoreOrder)
            {
                return first.SequenceEqual(second, comparer);
            }
            var remaining = new List<T>(second);
            foreach (T item in first)
            {
                int index = remaining.FindIndex(other => comparer.Equals(other, item));
                if (index < 0)
                {
                    return false;
                }
                remaining.RemoveAt(index);
            }
            return true;
        }
    }
}
