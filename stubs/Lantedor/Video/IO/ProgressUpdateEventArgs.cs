// Stand-in for the framework's video I/O types (the framework assembly is not here): the progress of a long task, 0 to 100.
using System;

namespace Lantedor.Video.IO
{
    public class ProgressUpdateEventArgs : EventArgs
    {
        public ProgressUpdateEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; }
    }
}
