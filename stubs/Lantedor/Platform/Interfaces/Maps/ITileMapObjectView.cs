// Stand-in for the map platform's contract (not available here): a view that shows its content in a tile when it is picked.
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ITileMapObjectView : IMapObjectView
    {
        ITileContentGroup RetrieveContent();
    }
}
