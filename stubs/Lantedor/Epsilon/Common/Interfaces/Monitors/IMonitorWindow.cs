// Stand-in for the framework (the framework assembly is not here): the window that shows a monitor of the workspace.
using System;
using System.ComponentModel;
using System.Windows;
namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    public interface IMonitorWindow
    {
        bool IsActive { get; }

        Window Owner { get; set; }

        WindowState WindowState { get; }

        event EventHandler Activated;

        event EventHandler Deactivated;

        event CancelEventHandler Closing;

        void Close();

        void Show();

        /// <summary>
        /// Hides the home page over the monitor's pages.
        /// </summary>
        void HideHomePage();

        /// <summary>The workspace's monitor that the window shows.</summary>
        IMonitor Monitor { get; }

        bool IsFullscreen { get; }

        event EventHandler<IsFullscreenChangedEventArgs> IsFullscreenChanged;

        event EventHandler<EventArgs> WindowStateChanged;

        void Maximize();

        void Minimize();

        /// <summary>Leaves full screen, maximized or multiple-monitor mode.</summary>
        void Restore();
    }
}
