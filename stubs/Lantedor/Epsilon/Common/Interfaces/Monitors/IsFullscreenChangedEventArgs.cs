// Stand-in for the framework (the framework assembly is not here): a monitor window went in or out of full screen.
using System;
namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    public class IsFullscreenChangedEventArgs : EventArgs
    {
        public IsFullscreenChangedEventArgs(bool isFullscreen, bool isDefaultMonitor)
        {
            IsFullscreen = isFullscreen;
            IsDefaultMonitor = isDefaultMonitor;
        }

        public bool IsFullscreen { get; }

        public bool IsDefaultMonitor { get; }
    }
}
