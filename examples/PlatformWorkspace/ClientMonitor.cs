using Lantedor.Platform.Workspace.Monitors;
using Screen = System.Windows.Forms.Screen;

namespace Lantedor.Platform.Workspace.Client
{
    /// <summary>
    /// The monitor of the client application: its window, on the primary screen, opens on the home page.
    /// </summary>
    public class ClientMonitor : MonitorBase
    {
        /// <summary>
        /// Initializes the monitor, then creates its window and shows it with the home page.
        /// </summary>
        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            var window = new ClientMonitorWindow();
            window.Initialize(workspace, this, Screen.PrimaryScreen);
            Window = window;
            window.Show();
            window.ShowHomePage();
        }
    }
}
