// Stand-in for the client workspace's notification tray contract (the host framework is not here): when an
// indicator of the tray shows, as the user chose it in the options.
namespace Lantedor.Epsilon.Common.Interfaces.NotificationTray
{
    public enum NotificationTrayBehavior
    {
        VisibleOnNotification = 0,
        AlwaysVisible = 1,
        AlwaysVisibleIfNotification = 2
    }
}
