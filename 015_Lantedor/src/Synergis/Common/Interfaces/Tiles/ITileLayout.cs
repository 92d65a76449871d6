using Lantedor.Workspace.Pages;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// A page made of tiles.
    /// </summary>
    public interface ITileLayout : IPage
    {
        ITileState SelectedState { get; }

        /// <summary>
        /// Gets the states of the tiles, in the order of the tiles.
        /// </summary>
        System.Collections.Generic.IList<ITileState> States { get; }
    }
}
