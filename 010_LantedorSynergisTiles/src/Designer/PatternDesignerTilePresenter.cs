using System.Windows.Controls;

namespace Lantedor.Synergis.Tiles.Designer
{
    /// <summary>
    /// Represents a tile of the pattern designer; the undo and redo history keeps lists of them.
    /// </summary>
    public class PatternDesignerTilePresenter : ContentControl
    {
    }
}
