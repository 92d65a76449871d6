using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Lantedor.Threading;
using Lantedor.Windows.Data.VirtualizingCollection;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The items of the virtual view of the entity browser: the number of items and their pages are fetched from the
    /// view on a queue thread, never on the dispatcher; until a page is there its rows read null, and the list is
    /// reset when it arrives. Without a queue thread, the work runs at once on the caller's thread.
    /// </summary>
    public sealed class AsyncVirtualizingCollection : VirtualizingCollection<BrowserItem>, IDisposable
    {
        private readonly Dispatcher m_dispatcher;
        private readonly WorkerThread m_queue;
        private readonly HashSet<int> m_requestedPages = new HashSet<int>();
        private DispatcherTimer m_deferTimer;
        private int m_pendingWork;

        public AsyncVirtualizingCollection(IItemsProvider<BrowserItem> itemsProvider, int pageSize, bool startQueueMsgThread)
            : base(itemsProvider, pageSize)
        {
            m_dispatcher = Dispatcher.CurrentDispatcher;
            if (startQueueMsgThread)
            {
                m_queue = new WorkerThread("Entity browser virtual items");
            }
            Count = 0;
        }

        public event EventHandler IsLoadingChanged;

        public bool IsLoading => Volatile.Read(ref m_pendingWork) > 0;

        /// <summary>
        /// Fetches, on the queue, the pages that hold the given range of items, then calls back.
        /// </summary>
        public void BeginFetchRange(int index, int count, AsyncCallback callback)
        {
            QueueFunc(() =>
            {
                int last = Math.Max(index, index + count - 1);
                for (int page = Math.Max(0, index) / PageSize; page <= last / PageSize; page++)
                {
                    FetchPage(page);
                }
            }, callback);
        }

        /// <summary>
        /// Forgets every item, as when the user logs off.
        /// </summary>
        public void Cleanup()
        {
            Clear();
        }

        public override void Clear()
        {
            lock (Pages)
            {
                Pages.Clear();
                m_requestedPages.Clear();
            }
            Count = 0;
            RunOnDispatcher(OnCollectionReset);
        }

        /// <summary>
        /// Fetches the number of items again after a delay; calls made meanwhile push the delay back.
        /// </summary>
        public void DeferInvalidateCount(TimeSpan delay)
        {
            RunOnDispatcher(() =>
            {
                if (m_deferTimer == null)
                {
                    m_deferTimer = new DispatcherTimer(DispatcherPriority.Background, m_dispatcher);
                    m_deferTimer.Tick += OnDeferTimerTick;
                }
                m_deferTimer.Stop();
                m_deferTimer.Interval = delay;
                m_deferTimer.Start();
            });
        }

        public void Dispose()
        {
            if (m_deferTimer != null)
            {
                m_deferTimer.Stop();
                m_deferTimer.Tick -= OnDeferTimerTick;
                m_deferTimer = null;
            }
            m_queue?.Dispose();
        }

        /// <summary>
        /// Fetches the number of items again and forgets the pages fetched; the list is then reset.
        /// </summary>
        public IAsyncResult InvalidateCount(AsyncCallback callback, object state)
        {
            var result = new AsyncResult(callback, state);
            int count = 0;
            QueueFunc(() =>
            {
                count = ItemsProvider.FetchCount();
            }, ar => RunOnDispatcher(() =>
            {
                lock (Pages)
                {
                    Pages.Clear();
                    m_requestedPages.Clear();
                }
                Count = count;
                OnCollectionReset();
                result.Complete();
            }));
            return result;
        }

        /// <summary>
        /// Runs the work on the queue, then calls back (on the queue).
        /// </summary>
        public void QueueFunc(Action func, AsyncCallback callback)
        {
            if (Interlocked.Increment(ref m_pendingWork) == 1)
            {
                RunOnDispatcher(OnIsLoadingChanged);
            }
            Action work = () =>
            {
                var ar = new AsyncResult(callback, null);
                try
                {
                    func();
                }
                finally
                {
                    if (Interlocked.Decrement(ref m_pendingWork) == 0)
                    {
                        RunOnDispatcher(OnIsLoadingChanged);
                    }
                }
                ar.Complete();
            };
            if (m_queue != null)
            {
                m_queue.Post(work);
            }
            else
            {
                work();
            }
        }

        /// <summary>
        /// Removes an item from the page that holds it.
        /// </summary>
        public void Remove(BrowserItem item)
        {
            bool removed = false;
            lock (Pages)
            {
                foreach (IList<BrowserItem> page in Pages.Values)
                {
                    if (page.Remove(item))
                    {
                        removed = true;
                        break;
                    }
                }
            }
            if (removed)
            {
                Count = Math.Max(0, Count - 1);
                RunOnDispatcher(OnCollectionReset);
            }
        }

        /// <summary>
        /// Finds, among the pages fetched, the item that shows an entity.
        /// </summary>
        public bool TryGetValue(Guid id, out BrowserItem item)
        {
            lock (Pages)
            {
                item = Pages.Values.SelectMany(page => page).FirstOrDefault(i => i != null && i.Guid == id);
            }
            return item != null;
        }

        protected override IList<BrowserItem> GetPage(int page)
        {
            lock (Pages)
            {
                if (Pages.TryGetValue(page, out IList<BrowserItem> items))
                {
                    return items;
                }
                if (!m_requestedPages.Add(page))
                {
                    return null;
                }
            }
            QueueFunc(() => FetchPage(page), ar => RunOnDispatcher(OnCollectionReset));
            return null;
        }

        protected override void LoadCount()
        {
            Count = 0;
        }

        private void FetchPage(int page)
        {
            lock (Pages)
            {
                if (Pages.ContainsKey(page))
                {
                    return;
                }
            }
            IList<BrowserItem> items = ItemsProvider.FetchRange(page * PageSize, PageSize) ?? new List<BrowserItem>();
            lock (Pages)
            {
                Pages[page] = new List<BrowserItem>(items);
                m_requestedPages.Add(page);
            }
        }

        private void OnDeferTimerTick(object sender, EventArgs e)
        {
            m_deferTimer.Stop();
            InvalidateCount(null, null);
        }

        private void OnIsLoadingChanged()
        {
            IsLoadingChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RunOnDispatcher(Action action)
        {
            if (m_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                m_dispatcher.BeginInvoke(action);
            }
        }
    }
}
