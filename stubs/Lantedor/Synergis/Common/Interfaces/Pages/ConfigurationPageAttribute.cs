// Stand-in for the SDK's page marking (the framework assembly is not here): the entity and role types a configuration
// page shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ConfigurationPageAttribute : Attribute
    {
        public ConfigurationPageAttribute(params EntityType[] supportedEntityTypes)
        {
            SupportedEntityTypes = supportedEntityTypes ?? new EntityType[0];
            SupportedRoleTypes = new ExternalSystemType[0];
        }

        public EntityType[] SupportedEntityTypes { get; }

        public ExternalSystemType[] SupportedRoleTypes { get; set; }

        /// <summary>
        /// The sub-tasks of the page: <see cref="SubTask"/> values, or entity types the page opens on.
        /// </summary>
        public IList<object> SubTasks { get; set; } = new List<object>();

        public TaskCustomItem[] SupportedCustomItems { get; set; } = new TaskCustomItem[0];

        /// <summary>
        /// The task categories whose role types the page also shows.
        /// </summary>
        public string[] TaskRoleCategories { get; set; }

        /// <summary>
        /// Whether the page shows the entity: its type is one the page supports.
        /// </summary>
        public bool Supports(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity entity)
        {
            return entity != null && SupportedEntityTypes.Contains(entity.Type);
        }

        /// <summary>
        /// The sub-tasks that can be offered: an entity type needs a connected directory to be offered.
        /// </summary>
        public IList<object> GetAvailableSubTasks(IDatastoreProxy proxy)
        {
            return SubTasks.Where(subTask => proxy != null || !(subTask is EntityType)).ToList();
        }
    }
}
