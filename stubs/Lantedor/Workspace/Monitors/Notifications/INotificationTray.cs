// Stand-in for the workspace host's notification tray contract (the host framework is not here): an indicator that
// the host shows in its tray while the indicator says it is visible.
using System;
using System.Windows;

namespace Lantedor.Workspace.Monitors.Notifications
{
    public interface INotificationTray
    {
        string Name { get; }

        Guid UniqueId { get; }

        UIElement View { get; }

        bool IsVisible { get; }

        bool HasNotifications { get; }
    }
}
