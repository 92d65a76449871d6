// Stand-in for the workspace host's single-instance support (the host framework is not here): another instance of the
// application was started, with this command line.
using System;

namespace Lantedor.Utils
{
    public class StartupNextInstanceEventArgs : EventArgs
    {
        public StartupNextInstanceEventArgs(string commandLine)
        {
            CommandLine = commandLine;
        }

        public string CommandLine { get; }
    }
}
