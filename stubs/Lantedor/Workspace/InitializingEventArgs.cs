// Stand-in for the workspace host's contract (the host framework is not here): how far the workspace's initialization
// has gone, in percent.
using System;

namespace Lantedor.Workspace
{
    public class InitializingEventArgs : EventArgs
    {
        public InitializingEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; }
    }
}
