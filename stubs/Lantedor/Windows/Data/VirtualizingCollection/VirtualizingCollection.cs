// Stand-in for the WPF data toolkit (the framework assembly is not here): a read-only list whose items an items provider
// gives a page at a time, when they are first read; pages not read are never fetched.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Lantedor.Windows.Data.VirtualizingCollection
{
    public class VirtualizingCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged where T : class
    {
        private readonly Dictionary<int, IList<T>> m_pages = new Dictionary<int, IList<T>>();
        private int m_count = -1;

        public VirtualizingCollection(IItemsProvider<T> itemsProvider, int pageSize)
        {
            ItemsProvider = itemsProvider ?? throw new ArgumentNullException(nameof(itemsProvider));
            PageSize = pageSize > 0 ? pageSize : 100;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public IItemsProvider<T> ItemsProvider { get; }

        public int PageSize { get; }

        public virtual int Count
        {
            get
            {
                if (m_count < 0)
                {
                    LoadCount();
                }
                return m_count;
            }
            protected set
            {
                m_count = value;
            }
        }

        public bool IsReadOnly => true;

        public bool IsFixedSize => false;

        public bool IsSynchronized => false;

        public object SyncRoot => this;

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                int page = index / PageSize;
                IList<T> items = GetPage(page);
                int offset = index % PageSize;
                return items != null && offset < items.Count ? items[offset] : null;
            }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The pages already fetched, by page number.
        /// </summary>
        protected IDictionary<int, IList<T>> Pages => m_pages;

        public bool Contains(T item) => IndexOf(item) >= 0;

        public bool Contains(object value) => value is T item && Contains(item);

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        /// <summary>
        /// The index of an item among the pages fetched, -1 when it is in none.
        /// </summary>
        public int IndexOf(T item)
        {
            lock (m_pages)
            {
                foreach (KeyValuePair<int, IList<T>> page in m_pages)
                {
                    int offset = page.Value.IndexOf(item);
                    if (offset >= 0)
                    {
                        return page.Key * PageSize + offset;
                    }
                }
            }
            return -1;
        }

        public int IndexOf(object value) => value is T item ? IndexOf(item) : -1;

        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (T item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        public void CopyTo(Array array, int index) => CopyTo(array.Cast<T>().ToArray(), index);

        /// <summary>
        /// Forgets the number of items and the pages fetched; they are fetched again when read.
        /// </summary>
        public virtual void Clear()
        {
            lock (m_pages)
            {
                m_pages.Clear();
            }
            m_count = -1;
            OnCollectionReset();
        }

        void ICollection<T>.Add(T item) => throw new NotSupportedException();

        int IList.Add(object value) => throw new NotSupportedException();

        void IList.Clear() => Clear();

        void IList.Insert(int index, object value) => throw new NotSupportedException();

        void IList<T>.Insert(int index, T item) => throw new NotSupportedException();

        bool ICollection<T>.Remove(T item) => throw new NotSupportedException();

        void IList.Remove(object value) => throw new NotSupportedException();

        void IList.RemoveAt(int index) => throw new NotSupportedException();

        void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Returns a page, fetching it when it has not been fetched yet.
        /// </summary>
        protected virtual IList<T> GetPage(int page)
        {
            lock (m_pages)
            {
                if (m_pages.TryGetValue(page, out IList<T> items))
                {
                    return items;
                }
            }
            IList<T> fetched = ItemsProvider.FetchRange(page * PageSize, PageSize) ?? new List<T>();
            lock (m_pages)
            {
                m_pages[page] = fetched;
            }
            return fetched;
        }

        protected virtual void LoadCount()
        {
            m_count = ItemsProvider.FetchCount();
        }

        protected void OnCollectionReset()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged(nameof(Count));
            OnPropertyChanged("Item[]");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
