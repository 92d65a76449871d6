using Lantedor.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Services;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the action handlers of a module into the workspace's services.
    /// </summary>
    public sealed class ActionHandlersLoader : ServiceInstanceLoader<IActionHandler>
    {
        public ActionHandlersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
