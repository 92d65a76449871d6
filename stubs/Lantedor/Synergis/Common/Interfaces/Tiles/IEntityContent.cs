// Stand-in for the tile framework's entity content (the framework assembly is not here): a tile content that shows one
// entity of the directory.
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public interface IEntityContent : ITileContent
    {
        Guid EntityGuid { get; }
    }
}
