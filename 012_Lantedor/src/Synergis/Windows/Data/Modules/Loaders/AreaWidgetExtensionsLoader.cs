using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Areas;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the area widget extensions of a module into the workspace's services.
    /// </summary>
    public sealed class AreaWidgetExtensionsLoader : ServiceInstanceLoader<IAreaWidgetExtension>
    {
        public AreaWidgetExtensionsLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
