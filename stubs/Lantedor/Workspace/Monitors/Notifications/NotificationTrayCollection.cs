// Stand-in for the workspace host's notification tray (the host framework is not here): the indicators a monitor
// shows in its tray.
using System.Collections.ObjectModel;

namespace Lantedor.Workspace.Monitors.Notifications
{
    public class NotificationTrayCollection : ObservableCollection<INotificationTray>, INotificationTrayCollection
    {
    }
}
