// Stand-in for the framework's collections (the framework assembly is not here): adds several items to a collection
// at once.
using System.Collections.Generic;

namespace Lantedor.Collections.Generic
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
