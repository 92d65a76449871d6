// Stand-in for the map platform's contract (not available here): the workspace service that knows the map layers,
// makes the views of map objects, finds the maps (areas) that show an entity and lets the user pick one.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapService
    {
        IEnumerable<ILayerDescriptor> GetLayers();

        /// <summary>
        /// Lets the user pick an entity of the types on the map of an entity; Guid.Empty when none is picked.
        /// </summary>
        System.Guid SelectEntityFromMap(System.Guid entity, System.Guid map, Lantedor.Synergis.Common.Enumerations.IEntityTypeCollection entityTypes);

        /// <summary>
        /// The views of map objects, for the map of the context; null when the map is gone.
        /// </summary>
        IList<IMapObjectView> CreateViews(IList<IMapObject> mapObjects, MapContext context);

        /// <summary>
        /// The maps (or areas with a map) whose objects show the entity.
        /// </summary>
        IEnumerable<IBOEntity> GetAreasFromEntity(Guid entityId);

        /// <summary>
        /// The maps (or areas with a map) whose objects show one of the entities.
        /// </summary>
        IEnumerable<IBOEntity> GetAreasFromEntities(IEnumerable<Guid> entityIds);

        /// <summary>
        /// The map that shows the entity; the user picks one when several do. Null when none does or the user picks none.
        /// </summary>
        IBOEntity SelectAreaFromEntity(Guid entityId);

        IBOEntity SelectAreaFromEntities(IEnumerable<Guid> entityIds);

        /// <summary>
        /// True while the user is asked to pick a map.
        /// </summary>
        bool IsEntitySelectionPopupOpen { get; }

        void CloseEntitySelectionPopup();
    }
}
