using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Units;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the unit enrollers of a module into the workspace's services.
    /// </summary>
    public sealed class UnitEnrollersLoader : ServiceInstanceLoader<IUnitEnroller>
    {
        public UnitEnrollersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
