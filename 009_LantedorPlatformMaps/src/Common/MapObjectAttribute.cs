/*
 * Declares a map object class: its type id, the entity type it shows (if any) and the class that
 * holds its saved data. MapObjectFactory finds classes by this attribute, and a map object
 * serializes itself into the data class it names.
 */
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.Common
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MapObjectAttribute : Attribute
    {
        public MapObjectAttribute(string typeId, Type serializedDataType)
            : this(typeId, EntityType.Unknown, serializedDataType)
        {
        }

        public MapObjectAttribute(string typeId, EntityType entityType, Type serializedDataType)
        {
            TypeId = new Guid(typeId);
            EntityType = entityType;
            SerializedDataType = serializedDataType;
        }

        public new Guid TypeId { get; }

        public EntityType EntityType { get; }

        public Type SerializedDataType { get; }
    }
}
