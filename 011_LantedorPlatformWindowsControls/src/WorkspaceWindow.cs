using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A window of the workspace: Initialize gives it the workspace, and the window closes when the workspace's proxy
    /// logs off.
    /// </summary>
    public class WorkspaceWindow : OnlineWindow
    {
        /// <summary>
        /// Gets the proxy of the workspace given to Initialize.
        /// </summary>
        public IDatastoreProxy Proxy
        {
            get { return Workspace != null ? Workspace.Proxy : null; }
        }

        /// <summary>
        /// Gets the workspace given to Initialize.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gives the window its workspace; derived windows call it before they use the workspace.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            Workspace = workspace;
            Initialize(workspace.Proxy);
        }
    }
}
