/*
 * Map object of an alarm placed on a map; its view is an Alarm item.
 */
using System;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Enumerations;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A01", EntityType.Alarm, typeof(EntitySerializedData))]
    public class MOAlarm : MOEntity
    {
        public override Guid Type => EntityTypeId.Alarm;

        public override IMapObjectView CreateView()
        {
            return new Items.Alarm(this);
        }
    }
}
