// Stand-in for the framework (the framework assembly is not here): a component that the workspace initializes with itself.
namespace Lantedor.Workspace
{
    public interface IWorkspaceExtension
    {
        void Initialize(IWorkspace workspace);
    }
}
