// Stand-in for the framework (the framework assembly is not here): a page (task) of the workspace shown in a monitor.
using System;
using System.Windows;
namespace Lantedor.Workspace.Pages
{
    public interface IPage : IDisposable, Lantedor.Workspace.Commands.ICommandThunk
    {
        string Name { get; }

        FrameworkElement View { get; }

        bool ShowTilesOnly { get; }

        bool IsFullscreenVideo { get; set; }

        /// <summary>
        /// True while the page is the one its monitor shows.
        /// </summary>
        bool IsActive { get; }

        bool IsDisposed { get; }
    }
}
