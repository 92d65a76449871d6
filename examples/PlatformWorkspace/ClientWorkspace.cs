using Lantedor.DirectoryServer;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Reporting;
using Lantedor.Workspace;

namespace Lantedor.Platform.Workspace.Client
{
    /// <summary>
    /// The workspace of the client application.
    /// </summary>
    public class ClientWorkspace : Workspace
    {
        /// <summary>
        /// Gets the application type.
        /// </summary>
        public override ApplicationType ApplicationType => ApplicationType.SecurityDesk;

        /// <summary>
        /// Gets the name under which the application connects to the directory.
        /// </summary>
        public override string ApplicationName => "Security Desk";

        /// <summary>
        /// Offers the host's services that the modules call: the directory service (which logs the workspace's proxy on),
        /// the report service (which opens the reports of the report tasks) and the action service (which sends the
        /// actions of the report commands to the directory).
        /// </summary>
        protected override void InitializeProxyWorkspaceDependencies()
        {
            base.InitializeProxyWorkspaceDependencies();
            Services.Add(new DirectoryService(((TDSProxy)Proxy).Client));
            Services.Add(new ReportService(this));
            Services.Add(new DirectoryActionService(InProcessDirectory.Default));
            Services.Add(new DirectoryAlarmService(InProcessDirectory.Default));
            Services.Add(new DirectoryEventService(InProcessDirectory.Default));
            Services.Add(new DirectoryAutoVuImageService(InProcessDirectory.Default));
            Services.Add(new Lantedor.Platform.Windows.Controls.Search.SearchService(this));
        }

        /// <summary>
        /// Lets the directory service give the workspace its log-on options before the saved options are read.
        /// </summary>
        protected override void LoadOptions()
        {
            (Services.Get<IDirectoryService>() as IWorkspaceExtension)?.Initialize(this);
            base.LoadOptions();
        }
    }
}
