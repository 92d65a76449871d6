/*
 * Declares the map entity as a map object. The attribute ties it to the Map entity type and to
 * MapSerializedData, which adds nothing to the base entity data. CreateView wraps this object in a
 * map view item.
 */
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Enumerations;
using System;
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.MapObjects
{
    [MapObject("B23BD887-1EFF-41AA-8152-9EF204A365C5", EntityType.Map, typeof(MOMap.MapSerializedData))]
    public class MOMap : MOEntity
    {
        [XmlRoot("Map")]
        public sealed class MapSerializedData : EntitySerializedData
        {
            /// <summary>
            /// XmlSerializer needs a public parameterless constructor to deserialize this data; the
            /// other constructor is used for saving.
            /// </summary>
            public MapSerializedData()
            {
            }

            public MapSerializedData(MOMap map) : base(map)
            {
            }
        }

        // override properties
        public override Guid LayerId { get { return new Guid("{6795529A-7F89-49CB-8C0D-99E7B1B1A8A6}"); } }
        public override Guid Type { get { return EntityTypeId.Map; } }
        public override bool IsClusterable => false;

        public override IMapObjectView CreateView()
        {
            return new Items.Map(this);
        }
    }
}
