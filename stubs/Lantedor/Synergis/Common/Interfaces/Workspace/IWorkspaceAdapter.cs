// Stand-in for the client workspace's contract (the host framework is not here): what the program that hosts a
// security client's workspace attaches to it to add its own (custom) modules.
namespace Lantedor.Synergis.Common.Interfaces.Workspace
{
    public interface IWorkspaceAdapter : Lantedor.Workspace.IWorkspaceAdapter
    {
    }
}
