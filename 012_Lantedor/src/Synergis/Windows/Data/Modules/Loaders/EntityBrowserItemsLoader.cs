using Lantedor.Workspace;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the entity browser items of a module into the workspace's services.
    /// </summary>
    public sealed class EntityBrowserItemsLoader : ServiceInstanceLoader<IEntityBrowserItem>
    {
        public EntityBrowserItemsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
