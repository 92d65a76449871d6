// Stand-in for the tile framework's tile state (the framework assembly is not here): the state of one tile and its content.
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface ITileState
    {
        ITileContentGroup Content { get; set; }

        /// <summary>
        /// Gets or sets whether the tile is the selected one of its layout.
        /// </summary>
        bool IsSelected { get; set; }

        event System.EventHandler ContentChanged;

        event System.EventHandler GotoNextContentInCycle;

        event System.EventHandler GotoPrevContentInCycle;

        event System.EventHandler IsContentCyclingChanged;
    }
}
