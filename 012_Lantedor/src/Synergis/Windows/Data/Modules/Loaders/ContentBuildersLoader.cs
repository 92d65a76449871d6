using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Tiles;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the tile content builders of a module into the workspace's services.
    /// </summary>
    public sealed class ContentBuildersLoader : ServiceInstanceLoader<IContentBuilder>
    {
        public ContentBuildersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
