// Stand-in for the workspace host's command contract (the host framework is not here): a command that groups others
// (a menu).
namespace Lantedor.Workspace.Commands
{
    public interface IWorkspaceCommandGroup : IWorkspaceCommand
    {
    }
}
