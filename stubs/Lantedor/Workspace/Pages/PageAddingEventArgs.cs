// Stand-in for the workspace host's page contract (the host framework is not here): a page is about to be added to a
// monitor; the workspace may cancel it.
using System.ComponentModel;
using Lantedor.Workspace.Monitors;

namespace Lantedor.Workspace.Pages
{
    public class PageAddingEventArgs : CancelEventArgs
    {
        public PageAddingEventArgs(IMonitor monitor, IPage page)
        {
            Monitor = monitor;
            Page = page;
        }

        public IMonitor Monitor { get; }

        public IPage Page { get; }
    }
}
