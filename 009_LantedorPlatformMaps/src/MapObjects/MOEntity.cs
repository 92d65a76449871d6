/*
 * A map object that shows an entity of the directory: its Link is the entity, which is loaded before
 * the view needs it (Prefetch) and read back from the saved data. It is valid only with an entity.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class MOEntity : MapObject
    {
        public override bool IsValid()
        {
            return base.IsValid() && Link.HasValue && Link.Value != Guid.Empty;
        }

        public override IEnumerable<PrefetchQueryData> Prefetch()
        {
            if (Link.HasValue && Link.Value != Guid.Empty)
            {
                yield return new PrefetchQueryData(Link.Value, ValidFlags.Valid);
            }
        }

        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            var entityData = data as EntitySerializedData;
            if (entityData != null && entityData.EntityId != Guid.Empty)
            {
                Link = entityData.EntityId;
            }
        }
    }
}
