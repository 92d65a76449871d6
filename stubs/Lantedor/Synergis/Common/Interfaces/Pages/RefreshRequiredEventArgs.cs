// Stand-in for the SDK's configuration page contract (the framework assembly is not here): how the entity browser of a
// configuration page is to be refreshed.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public class RefreshRequiredEventArgs : EventArgs
    {
        public RefreshRequiredEventArgs(bool isAsync, bool clearSelection, bool clearFilter)
        {
            IsAsync = isAsync;
            ClearSelection = clearSelection;
            ClearFilter = clearFilter;
        }

        public bool IsAsync { get; }

        public bool ClearSelection { get; }

        public bool ClearFilter { get; }
    }
}
