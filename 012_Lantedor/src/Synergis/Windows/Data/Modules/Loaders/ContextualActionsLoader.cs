using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.ContextualActions;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the contextual actions of a module into the workspace's services.
    /// </summary>
    public sealed class ContextualActionsLoader : ServiceInstanceLoader<IContextualAction>
    {
        public ContextualActionsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
