using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.ContextualActions;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the contextual action groups of a module into the workspace's services.
    /// </summary>
    public sealed class ContextualActionGroupsLoader : ServiceInstanceLoader<IContextualActionGroup>
    {
        public ContextualActionGroupsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
