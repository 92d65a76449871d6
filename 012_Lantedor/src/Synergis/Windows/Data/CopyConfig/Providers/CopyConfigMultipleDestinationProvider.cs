using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.CopyConfig;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.CopyConfig.Providers
{
    /// <summary>
    /// Base of the providers that copy the configuration of a source entity to several destination entities: it holds
    /// the source and destination types and finds the destinations below the entities the user picked.
    /// </summary>
    public abstract class CopyConfigMultipleDestinationProvider : ICopyConfigProvider
    {
        /// <summary>
        /// The entity types the configuration is copied to.
        /// </summary>
        protected IEntityTypeCollection m_destinationTypes;

        /// <summary>
        /// The entity types the configuration is copied from.
        /// </summary>
        protected IEntityTypeCollection m_sourceTypes;

        /// <summary>
        /// Initializes a provider whose source and destination types are <paramref name="types"/>.
        /// </summary>
        protected CopyConfigMultipleDestinationProvider(IEntityTypeCollection types)
        {
            m_sourceTypes = types;
            m_destinationTypes = types;
        }

        /// <summary>
        /// Gets or sets the entity types the configuration is copied to.
        /// </summary>
        public virtual IEntityTypeCollection DestinationTypes
        {
            get { return m_destinationTypes; }
            set { m_destinationTypes = value; }
        }

        /// <summary>
        /// Gets or sets the entity types the configuration is copied from.
        /// </summary>
        public virtual IEntityTypeCollection SourceType
        {
            get { return m_sourceTypes; }
            set { m_sourceTypes = value; }
        }

        /// <summary>
        /// Gets or sets the role types (of roles) the provider copies between.
        /// </summary>
        public IList<Guid> RoleTypes { get; protected set; }

        /// <summary>
        /// Gets or sets the entities never copied to.
        /// </summary>
        public IList<Guid> DestinationExcludeEntities { get; set; }

        /// <summary>
        /// Returns the entities of <paramref name="entities"/> whose type is a destination type.
        /// </summary>
        protected virtual IList<Guid> GetChildren(IDatastoreProxy proxy, IList<Guid> entities)
        {
            var result = new List<Guid>();
            foreach (KeyValuePair<EntityType, List<Guid>> group in GroupByEntityType(proxy, entities))
            {
                if (DestinationTypes != null && DestinationTypes.Contains(group.Key))
                {
                    result.AddRange(group.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Groups the entities by their type; an entity the proxy does not know is left out.
        /// </summary>
        protected static Dictionary<EntityType, List<Guid>> GroupByEntityType(IDatastoreProxy proxy, IList<Guid> entities)
        {
            var result = new Dictionary<EntityType, List<Guid>>();
            foreach (Guid id in entities)
            {
                IBOEntity entity = proxy.EntityManager.GetEntity<IBOEntity>(id);
                if (entity == null)
                {
                    continue;
                }
                List<Guid> group;
                if (!result.TryGetValue(entity.Type, out group))
                {
                    group = new List<Guid>();
                    result.Add(entity.Type, group);
                }
                group.Add(id);
            }
            return result;
        }
    }
}
