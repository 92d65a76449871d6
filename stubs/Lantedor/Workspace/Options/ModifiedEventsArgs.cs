// Stand-in for the workspace host's options contract (the host framework is not here): an option page changed.
using System;

namespace Lantedor.Workspace.Options
{
    public class ModifiedEventsArgs : EventArgs
    {
        public ModifiedEventsArgs(bool isModified)
        {
            IsModified = isModified;
        }

        public bool IsModified { get; }
    }
}
