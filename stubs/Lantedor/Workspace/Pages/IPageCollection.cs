// Stand-in for the workspace host's page contract (the host framework is not here): the pages of a monitor, in the
// order of their tabs.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Lantedor.Workspace.Pages
{
    public interface IPageCollection : IList<IPage>, INotifyCollectionChanged
    {
        /// <summary>
        /// Puts the pages in the order of their names.
        /// </summary>
        void Sort();
    }
}
