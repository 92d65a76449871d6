/*
 * Map object of a CustomEntity entity placed on a map; its view is a CustomEntity item.
 */
using System;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Enumerations;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A03", EntityType.CustomEntity, typeof(EntitySerializedData))]
    public class MOCustomEntity : MOEntity
    {
        public override Guid Type => EntityTypeId.CustomEntity;

        public override IMapObjectView CreateView()
        {
            return new Items.CustomEntity(this);
        }
    }
}
