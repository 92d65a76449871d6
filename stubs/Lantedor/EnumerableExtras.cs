// Stand-in for the framework's collection helpers (the framework assembly is not here).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor
{
    public static class EnumerableExtras
    {
        /// <summary>
        /// The items of an untyped sequence as a typed one.
        /// </summary>
        public static IEnumerable<T> Cast<T>(IEnumerable items)
        {
            return items.Cast<T>();
        }
    }
}
