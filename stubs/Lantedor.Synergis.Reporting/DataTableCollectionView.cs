// Stand-in for the reporting framework (the framework assembly is not here): the view of a report's table that its grid
// shows: the rows in the order of the sort descriptions (applied when refreshed), with a current row.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>
    /// Shows a DataTable through a DataView. Refresh turns the sort descriptions whose columns the
    /// table has into the view's Sort string, so Name descending plus a column the table lacks
    /// gives "[Name] DESC", and then raises a Reset. Sorting changes only on Refresh or on
    /// disposing DeferRefresh. Filter applies only when enumerating, while current positions index
    /// the unfiltered view and are clamped to -1 through Count. Grouping is not offered.
    /// </summary>
    public sealed class DataTableCollectionView : ICollectionView
    {
        DataView m_view;

        public DataTableCollectionView(DataTable table)
        {
            SetTable(table);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler CurrentChanged;

        public event CurrentChangingEventHandler CurrentChanging;

        /// <summary>
        /// Shows another table (a new result), keeping the sort descriptions.
        /// </summary>
        public void SetTable(DataTable table)
        {
            m_view = new DataView(table);
            Refresh();
        }

        public SortDescriptionCollection SortDescriptions { get; } = new SortDescriptionCollection();

        public CultureInfo Culture { get; set; }

        public IEnumerable SourceCollection => m_view;

        public Predicate<object> Filter { get; set; }

        public bool CanFilter => true;

        public bool CanSort => true;

        public bool CanGroup => false;

        public System.Collections.ObjectModel.ObservableCollection<GroupDescription> GroupDescriptions => null;

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups => null;

        public bool IsEmpty => !this.Cast<object>().Any();

        public object CurrentItem => CurrentPosition >= 0 && CurrentPosition < m_view.Count ? m_view[CurrentPosition] : null;

        public int CurrentPosition { get; private set; } = -1;

        public bool IsCurrentAfterLast => CurrentPosition >= m_view.Count;

        public bool IsCurrentBeforeFirst => CurrentPosition < 0;

        public bool Contains(object item)
        {
            return this.Cast<object>().Contains(item);
        }

        /// <summary>
        /// Applies the sort descriptions to the rows whose columns are in the table, and tells the grid to show them again.
        /// </summary>
        public void Refresh()
        {
            m_view.Sort = string.Join(", ", SortDescriptions.Where(d => m_view.Table.Columns.Contains(d.PropertyName))
                .Select(d => "[" + d.PropertyName + "]" + (d.Direction == ListSortDirection.Descending ? " DESC" : " ASC")));
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IDisposable DeferRefresh()
        {
            return new DeferredRefresh(this);
        }

        public bool MoveCurrentTo(object item)
        {
            return MoveCurrentToPosition(this.Cast<object>().ToList().IndexOf(item));
        }

        public bool MoveCurrentToFirst()
        {
            return MoveCurrentToPosition(0);
        }

        public bool MoveCurrentToLast()
        {
            return MoveCurrentToPosition(m_view.Count - 1);
        }

        public bool MoveCurrentToNext()
        {
            return MoveCurrentToPosition(CurrentPosition + 1);
        }

        public bool MoveCurrentToPrevious()
        {
            return MoveCurrentToPosition(CurrentPosition - 1);
        }

        public bool MoveCurrentToPosition(int position)
        {
            var changing = new CurrentChangingEventArgs();
            CurrentChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                return false;
            }
            CurrentPosition = Math.Max(-1, Math.Min(position, m_view.Count));
            CurrentChanged?.Invoke(this, EventArgs.Empty);
            return CurrentItem != null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_view.Cast<DataRowView>().Where(row => Filter == null || Filter(row)).GetEnumerator();
        }

        sealed class DeferredRefresh : IDisposable
        {
            readonly DataTableCollectionView m_owner;

            public DeferredRefresh(DataTableCollectionView owner)
            {
                m_owner = owner;
            }

            public void Dispose()
            {
                m_owner.Refresh();
            }
        }
    }
}
