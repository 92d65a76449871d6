// Stand-in for the map platform's contract (not available here): map objects that a provider added, removed or changed, for the maps they are on and,
// when set, for the one provider that changed them.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.Maps
{
    public class InvalidatedEventArgs : EventArgs
    {
        public InvalidatedEventArgs(IEnumerable<Guid> impactedMaps, IList<IMapObject> addedItems, IList<IMapObject> removedItems, IList<IMapObject> invalidatedItems, Guid specificProvider = default(Guid))
        {
            ImpactedMaps = new List<Guid>(impactedMaps ?? new Guid[0]);
            AddedItems = addedItems;
            RemovedItems = removedItems;
            InvalidatedItems = invalidatedItems;
            SpecificProvider = specificProvider;
        }

        /// <summary>
        /// The maps concerned; none means every map.
        /// </summary>
        public IList<Guid> ImpactedMaps { get; }

        public IList<IMapObject> AddedItems { get; }

        public IList<IMapObject> RemovedItems { get; }

        public IList<IMapObject> InvalidatedItems { get; }

        /// <summary>
        /// The provider that made the change, or Guid.Empty for any.
        /// </summary>
        public Guid SpecificProvider { get; }

        /// <summary>
        /// The map objects whose views must refresh a part of what they show.
        /// </summary>
        public IList<MapObjectUpdate> Updates { get; set; }

        public bool IsImpacted(Guid mapId)
        {
            return ImpactedMaps.Count == 0 || ImpactedMaps.Contains(mapId);
        }
    }
}
