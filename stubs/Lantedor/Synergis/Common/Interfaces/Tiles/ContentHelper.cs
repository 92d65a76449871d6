// Stand-in for the tile framework's helpers (the framework assembly is not here): the entity a tile's content shows,
// and the access point group (door side) that content's camera watches.
using System;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public static class ContentHelper
    {
        /// <summary>
        /// The entity the content group shows now, or Guid.Empty.
        /// </summary>
        public static Guid FindAssociatedEntityGuid(ITileContentGroup content)
        {
            var entityContent = content?.Current as IEntityContent;
            return entityContent != null ? entityContent.EntityGuid : Guid.Empty;
        }

        /// <summary>
        /// The access point group whose cameras include the entity the content group shows, or null.
        /// </summary>
        public static IBOAccessPointGroup FindAssociatedAPG(IDatastoreProxy proxy, ITileContentGroup content)
        {
            Guid entity = FindAssociatedEntityGuid(content);
            if (entity == Guid.Empty)
            {
                return null;
            }
            return proxy.EntityManager.GetEntityList(EntityType.AccessPointGroup)
                .Select(guid => proxy.EntityManager.GetEntity<IBOAccessPointGroup>(guid))
                .FirstOrDefault(group => group != null && group.Cameras.Contains(entity));
        }
    }
}
