/*
 * Restricts the entity browser to partitions: only partition and root-partition entities get
 * items, and any other entity gets null. The tree starts from the system configuration entity, and
 * every item is built for the privileged entity. That entity falls back to the proxy's current
 * user when none was set. Selecting the system configuration item also requires the root partition
 * to exist and be accessible from that entity.
 */
namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Sentinel.Common;
    using Lantedor.Sentinel.Common.Config;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System.Collections.Generic;
    using System.Linq;
    using Define = Lantedor.Sentinel.Common.Config.Define;

    /// <summary>
    /// Browses the partition, and the partition children accessible by the current user.
    /// Handles partition entities only.
    /// </summary>
    public class EntityBrowserAccessiblePartitionsView : EntityBrowserPrivilegedView
    {
        private IBOPrivilegedEntity m_privilegedEntity;

        /// <summary>
        /// DefaultEntityTypes returns these two partition types, each paired with an empty byte
        /// array.
        /// </summary>
        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection
        {
            { EntityType.Partition, new byte[] { } },
            { EntityType.RootPartition, new byte[] { } }
        };

        /// <summary>
        /// Gets the default entity types for this view.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => m_entityTypes;

        /// <summary>
        /// Gets or sets the privileged entity for this view.
        /// </summary>
        public IBOPrivilegedEntity PrivilegedEntity
        {
            get
            {
                // Reading this before a value is assigned, or after assigning null, yields the
                // current user, so items created then are tied to that user.
                return m_privilegedEntity ?? Proxy.EntityManager.CurrentUser;
            }
            set
            {
                m_privilegedEntity = value;
            }
        }

        ///<inheritdoc/>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            if (entity.Type == EntityType.Partition)
            {
                return new AccessiblePartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity);
            }
            else if (entity.Type == EntityType.RootPartition)
            {
                return new AccessibleRootPartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity);
            }

            // Items are created only for Partition and RootPartition; every other type yields
            // null.
            return null;
        }

        ///<inheritdoc/>
        public override bool IsSelectable(BrowserItem item)
        {
            if (!EntityTypes.Contains(item.Type))
            {
                return false;
            }

            // Get item from server if root item was selected.
            if (item.Guid == Guids.SystemConfiguration)
            {
                var partitionGuid = Guids.RootPartition;
                var partition = Proxy.EntityManager.GetEntity<IBOPartition>(partitionGuid);
                // If the root partition is missing or not accessible from the privileged entity,
                // the item cannot be selected; the base rule decides only when both checks pass.
                if (partition == null || !partition.IsAccessibleFrom(PrivilegedEntity.EntityGuid))
                {
                    return false;
                }
            }

            return base.IsSelectable(item);
        }

        ///<inheritdoc/>
        protected override List<BrowserItem> CreateRootItems()
        {
            var rootItems = new List<BrowserItem>();
            // The root list holds exactly one entry, the item built for the system configuration
            // entity.
            rootItems.Add(CreateBrowserItem(Proxy.EntityManager.SystemConfiguration));

            return rootItems;
        }

        /// <summary>
        /// Gets the parents of the specified entity.
        /// </summary>
        protected override List<System.Guid> GetParents(IBOEntity entity)
        {
            // Hierarchical types take their parents from HierarchicalParents, all others from
            // Parents; either way a new list is returned.
            return Define.GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type) ?
                new List<System.Guid>(entity.HierarchicalParents) :
                new List<System.Guid>(entity.Parents);
        }

        /// <summary>
        /// Gets the root item.
        /// </summary>
        protected override BrowserItem GetRootItem(System.Guid entityGuid)
        {
            if (entityGuid == Synergis.Common.Guids.RootPartition)
            {
                var rootList = CreateRootItems();
                // Each call for the root partition guid builds a fresh root list. The first
                // AccessibleRootPartitionBrowserItem in it is returned, or null when none is
                // present.
                return rootList == null ? null : rootList.FirstOrDefault(item => item is AccessibleRootPartitionBrowserItem);
            }

            return base.GetRootItem(entityGuid);
        }
    }
}
