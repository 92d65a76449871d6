// Stand-in for the framework (the framework assembly is not here): the page a monitor showed and the one it shows now.
using System;
using Lantedor.Workspace.Pages;

namespace Lantedor.Workspace.Monitors
{
    public class ActivePageChangedEventArgs : EventArgs
    {
        public ActivePageChangedEventArgs(IPage oldPage, IPage newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }

        public IPage OldPage { get; }

        public IPage NewPage { get; }
    }
}
