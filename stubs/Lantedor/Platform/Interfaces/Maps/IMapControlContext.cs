// Stand-in for the map platform's contract (not available here): where a map control is shown: its page and, in a tile, the tile's state.
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapControlContext
    {
        object Page { get; }

        ITileState TileState { get; }
    }
}
