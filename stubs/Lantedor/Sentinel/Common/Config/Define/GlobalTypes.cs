// Stand-in for the SDK's entity type tables (the framework assembly is not here): which entity types hold other
// entities in a hierarchy, which report a running state, and the metadata of each type.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.Config.Define
{
    public static class GlobalTypes
    {
        static readonly HashSet<EntityType> s_notDisplayed = new HashSet<EntityType>
        {
            EntityType.None, EntityType.Unknown, EntityType.Undefined, EntityType.Null, EntityType.UnknownEntity,
            EntityType.UnknownEntityType
        };

        static readonly HashSet<EntityType> s_running = new HashSet<EntityType>
        {
            EntityType.Role, EntityType.Server, EntityType.Agent, EntityType.ArchiverRole, EntityType.Application,
            EntityType.Unit, EntityType.VideoUnit, EntityType.AccessControlUnit, EntityType.IntrusionUnit, EntityType.LprUnit
        };

        /// <summary>
        /// The entity types whose members are entities below them in the directory's tree.
        /// </summary>
        public static readonly IEntityTypeCollection HierarchichalEntityTypes = new EntityTypeCollection
        {
            EntityType.Area, EntityType.Partition, EntityType.SystemConfiguration, EntityType.CardholderGroup,
            EntityType.UserGroup, EntityType.Folder, EntityType.Network
        };

        /// <summary>
        /// The entity types an incident may refer to: every type the directory shows.
        /// </summary>
        public static readonly IEnumerable<EntityType> ReferencableEntityTypes = Enum.GetValues(typeof(EntityType)).Cast<EntityType>().Where(type => !s_notDisplayed.Contains(type)).Distinct().ToList();

        public static EntityTypeDefinition GetEntityDefinition(EntityType type)
        {
            bool known = !s_notDisplayed.Contains(type);
            return new EntityTypeDefinition(type, known, known);
        }

        public static bool DoesSupportRunning(EntityType type)
        {
            return s_running.Contains(type);
        }

        /// <summary>
        /// The entity types that hold cameras (a camera browser shows them).
        /// </summary>
        public static readonly ICollection<EntityType> SupportCamerasEntityTypes = new HashSet<EntityType>
        {
            EntityType.VideoUnit, EntityType.Camera, EntityType.AnalogMonitor
        };

        /// <summary>
        /// The entity types that exist only in the directory (no device behind them).
        /// </summary>
        public static readonly ICollection<EntityType> VirtualEntityTypes = new HashSet<EntityType>
        {
            EntityType.Area, EntityType.Partition, EntityType.Folder, EntityType.CustomEntity
        };

        /// <summary>The role types whose entities below them follow the role's partitions.</summary>
        public static readonly ICollection<Guid> RolesWithPartitionRelatedChildren = new HashSet<Guid> { RoleGuids.Archiver, RoleGuids.AuxiliaryArchiver, RoleGuids.AccessManager };

        /// <summary>The definition of an external system (role) type.</summary>
        public static ExternalSystemTypeDefinition GetExternalSystemDefinition(ExternalSystemType type)
        {
            return new ExternalSystemTypeDefinition(type);
        }

        /// <summary>
        /// The entity types that raise events (and so can trigger actions): those some event type is named after.
        /// </summary>
        public static readonly ICollection<EntityType> SupportActionsEntityTypes = new HashSet<EntityType>(
            ((EntityType[])Enum.GetValues(typeof(EntityType))).Where(entityType => ((EventType[])Enum.GetValues(typeof(EventType)))
                .Any(eventType => eventType.ToString().StartsWith(entityType.ToString(), StringComparison.Ordinal) && eventType.ToString() != entityType.ToString())));
    }
}
