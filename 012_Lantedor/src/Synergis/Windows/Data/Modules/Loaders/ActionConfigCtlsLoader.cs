using Lantedor.Workspace;
using Lantedor.Synergis.Common.Interfaces.Actions;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the action configuration controls of a module into the workspace's services.
    /// </summary>
    public sealed class ActionConfigCtlsLoader : ServiceInstanceLoader<IActionConfigCtl>
    {
        public ActionConfigCtlsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
