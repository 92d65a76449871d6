// Stand-in for the SDK's configuration page contract (the framework assembly is not here): the tab page a configuration
// page showed before and shows now.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public class CurrentTabPageChangedEventArgs : EventArgs
    {
        public CurrentTabPageChangedEventArgs(object oldPage, object newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }

        public object OldPage { get; }

        public object NewPage { get; }
    }
}
