// Stand-in for the platform's contextual action contract (the framework assembly is not here): the context of a menu
// opened on a tile.
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface ITileContextualActionContext : IContextualActionContext
    {
        ITileState State { get; }
    }
}
