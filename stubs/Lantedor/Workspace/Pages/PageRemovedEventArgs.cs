// Stand-in for the framework (the framework assembly is not here): a page was removed from a monitor.
using System;
namespace Lantedor.Workspace.Pages
{
    public class PageRemovedEventArgs : EventArgs
    {
        public PageRemovedEventArgs(IPage page)
        {
            Page = page;
            Pages = new[] { page };
        }

        public IPage Page { get; }

        /// <summary>
        /// The pages removed (all of a monitor's when it clears them).
        /// </summary>
        public System.Collections.Generic.IList<IPage> Pages { get; }

        public PageRemovedEventArgs(System.Collections.Generic.IList<IPage> pages)
        {
            Pages = pages;
            Page = pages.Count > 0 ? pages[0] : null;
        }
    }
}
