/*
 * Map object of an area drawn as a polygon; its view is an Area item.
 */
using System;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Enumerations;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A0B", EntityType.Area, typeof(PolygonSerializedData))]
    public class MOArea : MOPolygon
    {
        public override Guid Type => EntityTypeId.Area;

        public override IMapObjectView CreateView()
        {
            return new Items.Area(this);
        }
    }
}
