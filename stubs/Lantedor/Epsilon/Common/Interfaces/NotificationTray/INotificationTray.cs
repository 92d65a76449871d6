// Stand-in for the client workspace's notification tray contract (the host framework is not here): an indicator of
// the tray, with the behaviours the user may choose for it in the options.
using System.Collections.Generic;

namespace Lantedor.Epsilon.Common.Interfaces.NotificationTray
{
    public interface INotificationTray : Lantedor.Workspace.Monitors.Notifications.INotificationTray
    {
        NotificationTrayBehavior Behavior { get; }

        NotificationTrayBehavior DefaultBehavior { get; }

        IList<NotificationTrayBehavior> SupportedBehaviors { get; }

        bool IsAvailable { get; }

        int NotificationsCount { get; }
    }
}
