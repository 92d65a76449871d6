using System;
using System.Windows;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Windows.Data;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Workspace;

namespace Lantedor.Platform.Workspace.Client
{
    /// <summary>
    /// The client application: its workspace is the <see cref="ClientWorkspace"/>.
    /// </summary>
    public class ClientApplication : PlatformApplication
    {
        /// <summary>
        /// Gets the application type.
        /// </summary>
        public override ApplicationType ApplicationType => ApplicationType.SecurityDesk;

        /// <summary>
        /// Creates the workspace of the application.
        /// </summary>
        protected override IWorkspace CreateWorkspace()
        {
            return new ClientWorkspace();
        }

        /// <summary>
        /// Initializes the application, then adds its monitor, whose window is the main window, and shows the log-on
        /// window each time the directory service asks for it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var monitor = new ClientMonitor();
            ((ClientWorkspace)Workspace).AddMonitor(monitor);
            MainWindow = monitor.Window;
            ((DirectoryService)Workspace.Services.Get<IDirectoryService>()).LogInShown += OnLogInShown;
        }

        /// <summary>
        /// Shows the log-on panel for the connection given (the command line's), in a window that closes when the panel
        /// hides.
        /// </summary>
        void OnLogInShown(object sender, IDirectoryConnection connection)
        {
            var panel = new ClientLogonControl();
            var window = new Window { Title = "Log on", Content = panel, SizeToContent = SizeToContent.WidthAndHeight, Owner = MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            panel.RequestHide += (s, e) => window.Close();
            window.Closed += (s, e) => panel.Dispose();
            panel.Initialize(Workspace, connection);
            window.Show();
        }

        /// <summary>
        /// Starts the client application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            new ClientApplication().Run();
        }
    }
}
