using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Units;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the unit swappers of a module into the workspace's services.
    /// </summary>
    public sealed class UnitSwapperLoader : ServiceInstanceLoader<IUnitSwapper>
    {
        public UnitSwapperLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
