/*
 * The module of the tiles assembly, which the workspace loads with its other modules. The loaders
 * of the module base hand the assembly's tasks, content builder extensions and shared components
 * (the tile content builder service) to the workspace. Once the workspace has loaded all its
 * modules, the type store scans their assemblies for content types.
 */
using Lantedor.Synergis.Tiles.Helpers;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Synergis.Tiles
{
    /// <summary>
    /// Represents the tiles module.
    /// </summary>
    public sealed class TilesModule : ModuleBase
    {
        /// <inheritdoc />
        protected override void OnWorkspaceModuleLoaded()
        {
            base.OnWorkspaceModuleLoaded();
            TypeStore.Instance.Initialize(Workspace);
        }
    }
}
