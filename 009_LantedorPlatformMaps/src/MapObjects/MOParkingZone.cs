/*
 * Map object of a ParkingZone entity placed on a map; its view is a ParkingZone item.
 */
using System;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Enumerations;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A06", EntityType.ParkingZone, typeof(EntitySerializedData))]
    public class MOParkingZone : MOEntity
    {
        public override Guid Type => EntityTypeId.ParkingZone;

        public override IMapObjectView CreateView()
        {
            return new Items.ParkingZone(this);
        }
    }
}
