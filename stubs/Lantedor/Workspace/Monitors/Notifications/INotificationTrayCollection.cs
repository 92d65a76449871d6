// Stand-in for the workspace host's notification tray contract (the host framework is not here): the indicators a
// monitor shows in its tray.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Lantedor.Workspace.Monitors.Notifications
{
    public interface INotificationTrayCollection : IList<INotificationTray>, INotifyCollectionChanged
    {
    }
}
