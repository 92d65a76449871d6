using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Areas;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the area content command handlers of a module into the workspace's services.
    /// </summary>
    public sealed class AreaContentCommandHandlersLoader : ServiceInstanceLoader<IAreaContentCommandHandler>
    {
        public AreaContentCommandHandlersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
