// Stand-in for the workspace host's module contract (the host framework is not here): a plug-in module the workspace
// loads.
namespace Lantedor.Workspace.Modules
{
    public interface IModule
    {
        string Name { get; }

        void Initialize(IWorkspace workspace);

        void Load();
    }
}
