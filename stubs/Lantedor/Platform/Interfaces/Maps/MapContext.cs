// Stand-in for the map platform's contract (not available here): the map a view or a layer is made for: the map, whether it is edited, and the map engine (its mapping identifier).
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public class MapContext : IMapContext
    {
        public MapContext(Guid mapId, bool isEditing, Guid mappingId)
        {
            MapId = mapId;
            IsEditing = isEditing;
            MappingId = mappingId;
        }

        public Guid MapId { get; }

        public bool IsEditing { get; }

        public Guid MappingId { get; }
    }
}
