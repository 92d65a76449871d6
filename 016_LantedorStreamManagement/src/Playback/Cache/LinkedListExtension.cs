/*
 * Extension methods that yield linked-list nodes lazily, either forward from a node through Next
 * or backward through Previous, with list-level entry points that start at the first or last node.
 */
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Cache
{
    static class LinkedListExtension
    {
        public static IEnumerable<LinkedListNode<T>> Nodes<T>(this LinkedList<T> list)
        {
            // A null list yields an empty array; an empty list's First is null, so Enumerate
            // yields no nodes either.
            return list == null ? new LinkedListNode<T>[0] : list.First.Enumerate();
        }

        public static IEnumerable<LinkedListNode<T>> ReversedNodes<T>(this LinkedList<T> list)
        {
            return list == null ? new LinkedListNode<T>[0] : list.Last.EnumerateReversed();
        }

        public static IEnumerable<LinkedListNode<T>> Enumerate<T>(this LinkedListNode<T> node)
        {
            while (node != null)
            {
                yield return node;
                node = node.Next;
            }
        }

        public static IEnumerable<LinkedListNode<T>> EnumerateReversed<T>(this LinkedListNode<T> node)
        {
            while (node != null)
            {
                yield return node;
                node = node.Previous;
            }
        }
    }
}
