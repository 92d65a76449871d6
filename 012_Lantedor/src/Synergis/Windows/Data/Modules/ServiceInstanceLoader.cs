using Lantedor.Workspace;

namespace Lantedor.Synergis.Windows.Data.Modules
{
    /// <summary>
    /// A loader that adds an instance of each plug-in to the workspace's services, where the workspace's parts find the
    /// plug-ins by their contract; an instance that is a workspace extension is initialized with the workspace first.
    /// </summary>
    public abstract class ServiceInstanceLoader<T> : InstanceLoader<T> where T : class
    {
        protected ServiceInstanceLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        protected override bool Load(T instance)
        {
            if (Workspace == null || Workspace.Services == null)
            {
                return false;
            }
            (instance as IWorkspaceExtension)?.Initialize(Workspace);
            Workspace.Services.Add(instance);
            return true;
        }

        protected override bool Unload(T instance)
        {
            return Workspace != null && Workspace.Services != null && Workspace.Services.Remove(instance);
        }
    }
}
