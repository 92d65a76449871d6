// Stand-in for the workspace host's page list (the host framework is not here): the pages of a monitor, in the order
// of their tabs. Adding a page asks first (PageAdding, which may cancel it); removing pages tells of it (PageRemoved).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Workspace.Monitors;

namespace Lantedor.Workspace.Pages
{
    public class PageCollection : ObservableCollection<IPage>, IPageCollection
    {
        readonly IMonitor m_monitor;

        public PageCollection(IMonitor monitor)
        {
            m_monitor = monitor;
        }

        /// <summary>
        /// Raised before a page is added to the monitor; the page is not added when a handler cancels it.
        /// </summary>
        public event EventHandler<PageAddingEventArgs> PageAdding;

        /// <summary>
        /// Raised after pages were removed (one, or all of them when the collection is cleared).
        /// </summary>
        public event EventHandler<PageRemovedEventArgs> PageRemoved;

        protected override void InsertItem(int index, IPage item)
        {
            var args = new PageAddingEventArgs(m_monitor, item);
            PageAdding?.Invoke(this, args);
            if (!args.Cancel)
            {
                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            IPage page = this[index];
            base.RemoveItem(index);
            PageRemoved?.Invoke(this, new PageRemovedEventArgs(page));
        }

        protected override void ClearItems()
        {
            IPage[] pages = this.ToArray();
            base.ClearItems();
            if (pages.Length > 0)
            {
                PageRemoved?.Invoke(this, new PageRemovedEventArgs(pages));
            }
        }

        public void Sort()
        {
            IPage[] sorted = this.OrderBy(page => page.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
            for (int i = 0; i < sorted.Length; i++)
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
