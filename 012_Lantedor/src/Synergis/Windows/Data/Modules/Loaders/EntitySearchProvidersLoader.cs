using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Search;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the entity search providers of a module into the workspace's services.
    /// </summary>
    public sealed class EntitySearchProvidersLoader : ServiceInstanceLoader<IEntitySearchProvider>
    {
        public EntitySearchProvidersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
