// Stand-in for the workspace host's notification contract (the host framework is not here): a message that slides
// into a monitor and leaves after a while.
using System;

namespace Lantedor.Workspace.Interfaces.Monitors.Notifications
{
    public interface ISlidingNotification
    {
        string Message { get; }

        TimeSpan Duration { get; }
    }
}
