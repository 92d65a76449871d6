/*
 * Saved data of a map object that shows an entity: the base values plus the entity it shows.
 */
using System;
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.MapObjects
{
    public class EntitySerializedData : SerializedData
    {
        public EntitySerializedData()
        {
        }

        public EntitySerializedData(MOEntity entity)
            : base(entity)
        {
            EntityId = entity.Link.GetValueOrDefault();
        }

        [XmlElement("EntityId")]
        public Guid EntityId { get; set; }
    }
}
