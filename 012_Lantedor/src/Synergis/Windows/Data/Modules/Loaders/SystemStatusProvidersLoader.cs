using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.SystemStatus.Providers;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the system status providers of a module into the workspace's services.
    /// </summary>
    public sealed class SystemStatusProvidersLoader : ServiceInstanceLoader<ISystemStatusProvider>
    {
        public SystemStatusProvidersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
