using Lantedor.Workspace;
using Lantedor.Synergis.Common.Interfaces.Actions;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the conditional trigger controls of a module into the workspace's services.
    /// </summary>
    public sealed class ConditionalTriggerCtlsLoader : ServiceInstanceLoader<IConditionalTriggerCtl>
    {
        public ConditionalTriggerCtlsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
