using Lantedor.Workspace;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the shared components of a module into the workspace's services.
    /// </summary>
    public sealed class SharedComponentsLoader : ServiceInstanceLoader<ISharedComponent>
    {
        public SharedComponentsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
