using System;
using Lantedor.Platform.Windows.Data;
using Lantedor.Synergis.Common.Enumerations;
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
        /// Starts the client application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            new ClientApplication().Run();
        }
    }
}
