// Stand-in for the framework's collection extensions (the framework assembly is not here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items' texts joined with the separator ("null" for a null item).
        /// </summary>
        public static string StringJoin<T>(this IEnumerable<T> items, string separator)
        {
            return string.Join(separator, items.Select(item => item == null ? "null" : item.ToString()));
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// The first item with the smallest key; default when there is none.
        /// </summary>
        public static T MinBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key)
        {
            return items.OrderBy(key).FirstOrDefault();
        }

        /// <summary>
        /// The first item with the largest key; default when there is none.
        /// </summary>
        public static T MaxBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key)
        {
            return items.OrderByDescending(key).FirstOrDefault();
        }

        /// <summary>
        /// A new list holding the one object.
        /// </summary>
        public static List<T> ObjectToList<T>(this T item)
        {
            return new List<T> { item };
        }

        /// <summary>
        /// The first node whose value matches; null when none does.
        /// </summary>
        public static LinkedListNode<T> FindValue<T>(this LinkedList<T> list, Func<T, bool> match)
        {
            for (LinkedListNode<T> node = list.First; node != null; node = node.Next)
            {
                if (match(node.Value))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the pairs into the dictionary; a key already there takes the new value.
        /// </summary>
        public static void SafeCopyFrom<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            foreach (KeyValuePair<TKey, TValue> pair in pairs.ToList())
            {
                dictionary[pair.Key] = pair.Value;
            }
        }
    }
}
