using Lantedor.Platform.Audit;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;

namespace Lantedor.Platform.Windows.Data.Audit
{
    /// <summary>
    /// This class provides a default implementation that is suitable for top windows under Workspace control.
    /// </summary>
    /// <seealso cref="Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows.IAuditFormatter" />
    /// <seealso cref="Lantedor.Platform.Interfaces.Workspace.IWorkspaceAuditFormatter" />
    public abstract class WorkspaceAuditFormatter : AuditFormatter, Lantedor.Platform.Interfaces.Workspace.IWorkspaceAuditFormatter, IAuditFormatter
    {
        /// <summary>
        /// Gets or sets the workspace instance.
        /// </summary>
        /// <value>
        /// The <see cref="IWorkspace" /> instance.
        /// </value>
        public IWorkspace Workspace { get; set; }
    }
}
