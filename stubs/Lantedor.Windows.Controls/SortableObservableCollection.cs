// Stand-in for the WPF toolkit (not available here): an observable collection that sorts its items in place.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Lantedor.Windows.Controls
{
    public class SortableObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Orders the items by a key; each item that moves raises a Move change.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            List<T> sorted = direction == ListSortDirection.Ascending
                ? this.OrderBy(keySelector).ToList()
                : this.OrderByDescending(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int index = IndexOf(sorted[i]);
                if (index != i)
                {
                    Move(index, i);
                }
            }
        }
    }
}
