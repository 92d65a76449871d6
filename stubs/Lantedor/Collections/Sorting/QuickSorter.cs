// Stand-in for the framework's sorter (the framework assembly is not here): sorts an array in place by quicksort, in the
// order of its items (IComparable).
using System;
using System.Collections;

namespace Lantedor.Collections.Sorting
{
    public class QuickSorter
    {
        public void Sort(IList items)
        {
            Sort(items, 0, items.Count - 1);
        }

        private static void Sort(IList items, int low, int high)
        {
            while (low < high)
            {
                int pivot = Partition(items, low, high);
                if (pivot - low < high - pivot)
                {
                    Sort(items, low, pivot - 1);
                    low = pivot + 1;
                }
                else
                {
                    Sort(items, pivot + 1, high);
                    high = pivot - 1;
                }
            }
        }

        private static int Partition(IList items, int low, int high)
        {
            object pivot = items[high];
            int store = low;
            for (int i = low; i < high; i++)
            {
                if (Comparer.Default.Compare(items[i], pivot) < 0)
                {
                    Swap(items, i, store++);
                }
            }
            Swap(items, store, high);
            return store;
        }

        private static void Swap(IList items, int a, int b)
        {
            object item = items[a];
            items[a] = items[b];
            items[b] = item;
        }
    }
}
