namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// Helpers on tile layouts.
    /// </summary>
    public static class TileLayoutExtensions
    {
        /// <summary>
        /// Gets the content group of the selected tile of the layout, or null when no tile is selected.
        /// </summary>
        public static ITileContentGroup RetrieveActiveContent(this ITileLayout layout)
        {
            ITileState state = layout.SelectedState;
            return state != null ? state.Content : null;
        }
    }
}
