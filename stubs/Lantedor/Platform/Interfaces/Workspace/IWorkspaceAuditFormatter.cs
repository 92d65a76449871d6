// Stand-in for the audit trail framework (not available here): a formatter that the workspace hands itself to when it starts.
namespace Lantedor.Platform.Interfaces.Workspace
{
    public interface IWorkspaceAuditFormatter
    {
        Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; set; }
    }
}
