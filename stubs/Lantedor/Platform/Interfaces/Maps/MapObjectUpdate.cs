// Stand-in for the map platform's contract (not available here): a map object whose views must refresh what changed in it.
using System;

namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class MapObjectUpdate
    {
        public MapObjectUpdate(Guid id, MapObjectValidFlags flags, bool isLocalUpdate)
        {
            Id = id;
            Flags = flags;
            IsLocalUpdate = isLocalUpdate;
        }

        public Guid Id { get; }

        public MapObjectValidFlags Flags { get; }

        /// <summary>
        /// True when this client made the change itself.
        /// </summary>
        public bool IsLocalUpdate { get; }
    }
}
