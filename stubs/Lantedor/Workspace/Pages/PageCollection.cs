// Stand-in for the workspace host's page list (the host framework is not here): the pages of a monitor, in the order
// of their tabs.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lantedor.Workspace.Pages
{
    public class PageCollection : ObservableCollection<IPage>, IPageCollection
    {
        /// <summary>
        /// Raised after pages were removed (one, or all of them when the collection is cleared).
        /// </summary>
        public event EventHandler<PageRemovedEventArgs> PageRemoved;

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
