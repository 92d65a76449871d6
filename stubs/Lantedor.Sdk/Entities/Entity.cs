// Stand-in for the directory server's client API (not available here): an entity of the in-process directory, read through to its data.
using System;
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Entities
{
    public class Entity
    {
        internal Entity(DirectoryEntity entity)
        {
            DirectoryEntity = entity;
            EntityType type;
            EntityType = Enum.TryParse(entity.Type, out type) ? type : EntityType.None;
        }

        internal DirectoryEntity DirectoryEntity { get; }

        public Guid Guid => DirectoryEntity.Guid;

        public string Name => DirectoryEntity.Name;

        public int? LogicalId => DirectoryEntity.LogicalId;

        public string Description => DirectoryEntity["description"] ?? string.Empty;

        public EntityType EntityType { get; }

        /// <summary>
        /// The entity class for the directory entity's type; null for no entity.
        /// </summary>
        internal static Entity Create(DirectoryEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            switch (entity.Type)
            {
                case "Camera": return new Camera(entity);
                case "CameraSequence": return new CameraSequence(entity);
                case "Monitor": return new Monitor(entity);
                case "Zone": return new Zone(entity);
                case "Area": return new Area(entity);
                case "Map": return new Map(entity);
                case "Alarm": return new Alarm(entity);
                case "Macro": return new Macro(entity);
                case "Door": return new Door(entity);
                case "Device": return new Device(entity);
                default: return new Entity(entity);
            }
        }
    }
}
