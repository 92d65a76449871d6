// Stand-in for the framework (the framework assembly is not here): a monitor (a screen window) of the workspace and its pages.
using System.Collections.ObjectModel;
using System.Windows;
using Lantedor.Workspace.Pages;
namespace Lantedor.Workspace.Monitors
{
    public interface IMonitor : Lantedor.Workspace.Commands.ICommandThunk
    {
        int LogicalId { get; }

        bool IsDefault { get; }

        bool IsDirty { get; set; }

        bool IsLoadingPages { get; }

        Rect Rect { get; }

        Window Window { get; }

        IPage ActivePage { get; set; }

        /// <summary>
        /// Raised when another page of the monitor becomes the active one.
        /// </summary>
        event System.EventHandler<ActivePageChangedEventArgs> ActivePageChanged;

        PageCollection Pages { get; }

        /// <summary>
        /// The number of the monitor in this workspace (1 for the default one).
        /// </summary>
        int UniqueId { get; }

        ObservableCollection<Lantedor.Workspace.Interfaces.Monitors.Notifications.ISlidingNotification> SlidingNotifications { get; }

        Notifications.INotificationTrayCollection NotificationsTray { get; }

        object Context { get; }

        /// <summary>
        /// The components that the pages of the monitor share (its map engines, ...).
        /// </summary>
        Lantedor.Workspace.SharedComponents.SharedComponentCollection SharedComponents { get; }
    }
}
