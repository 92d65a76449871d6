// Stand-in for the workspace host's contract (the host framework is not here): what the program that hosts a
// workspace attaches to it to add modules of its own (custom modules).
namespace Lantedor.Workspace
{
    public interface IWorkspaceAdapter
    {
        void LoadCustomModules();

        void UnloadCustomModules();
    }
}
