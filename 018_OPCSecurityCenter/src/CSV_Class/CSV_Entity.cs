/*
 * One line of the entity list export: an entity's logical id, type, name, description and GUID.
 */
using System;
using Lantedor.Sdk;
using Lantedor.Sdk.Entities;

namespace OPC_SecurityCenter.CSV_Class
{
    public class CSV_Entity
    {
        public int? LogicalID;
        public EntityType Type;
        public string Name;
        public string Description;
        public Guid GUID;

        public CSV_Entity(Entity entity)
        {
            LogicalID = entity.LogicalId;
            Type = entity.EntityType;
            Name = entity.Name;
            Description = entity.Description;
            GUID = entity.Guid;
        }
    }
}
