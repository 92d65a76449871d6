// Stand-in for the map platform's contract (not available here): a change of an entity that concerns the objects of a map.
using System;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class MapUpdate
    {
        public MapUpdate(Guid mapId, EventUpdateData update)
        {
            MapId = mapId;
            Update = update;
        }

        public Guid MapId { get; }

        public EventUpdateData Update { get; }
    }
}
