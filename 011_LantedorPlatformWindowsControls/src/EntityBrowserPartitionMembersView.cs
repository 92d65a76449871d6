/*
 * Builds a hierarchical browser that groups entities under partitions, with the system
 * configuration and, when needed, the system partition as roots. Refresh makes sure
 * SystemConfiguration and Partition are in the filter's entity types before passing it to the base
 * class. Partitions become PartitionMembersViewItem objects, and other entities come from the base
 * class. By default only partitions can be expanded. An entity's parents are its partitions, which
 * places each entity under every partition it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Hierarchical browser implementation using partitions.
    /// </summary>
    public class EntityBrowserPartitionMembersView : EntityBrowserPartitionView
    {
        #region Properties

        /// <summary>
        /// Builds a new collection on every access.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection
                {
                    {EntityType.SystemConfiguration},
                    {EntityType.Partition},
                };

        /// <summary>
        /// New collection on every access, read by ShowSystemPartition.
        /// </summary>
        protected IEntityTypeCollection SystemPartitionEntityTypes => new EntityTypeCollection
                {
                    {EntityType.ExternalSystem},
                    {EntityType.Camera},
                    {EntityType.DigitalOutput},
                };

        /// <summary>
        /// External system types that cause the system partition to be shown when ExternalSystem is
        /// browsed.
        /// </summary>
        protected List<ExternalSystemType> SystemPartitionExternalSystemTypes => new List<ExternalSystemType>
                {
                    ExternalSystemType.MercuryAccessControl,
                    ExternalSystemType.Lantedor,
                    ExternalSystemType.Retail,
                };

        /// <summary>
        /// Defaults to the presenter's entity types.
        /// </summary>
        public virtual IEntityTypeCollection PartitionChildrenEntityTypes => Presenter.EntityTypes;

        /// <summary>
        /// When true, only partition items get CanExpand set in CreateBrowserItem.
        /// </summary>
        protected virtual bool CanExpandOnlyPartitions => true;

        /// <summary>
        /// True if any browsed type is Camera or DigitalOutput, or is ExternalSystem with at least
        /// one role type that maps to MercuryAccessControl, Lantedor or Retail. For example,
        /// EntityTypes {ExternalSystem} with a single role type mapping to Retail gives true, while
        /// with no role types it gives false. The loop does not stop at the first match, but the
        /// result is the same.
        /// </summary>
        protected bool ShowSystemPartition
        {
            get
            {
                bool showSystemPartition = false;
                foreach (EntityType type in EntityTypes)
                {
                    if (SystemPartitionEntityTypes.Contains(type))
                    {
                        if (type == EntityType.ExternalSystem)
                        {
                            foreach (Guid roleType in RoleTypes)
                            {
                                if (SystemPartitionExternalSystemTypes.Contains(RoleGuids.GetExternalSystemType(roleType)))
                                {
                                    showSystemPartition = true;
                                }
                            }
                        }
                        else
                        {
                            showSystemPartition = true;
                        }
                    }
                }

                return showSystemPartition;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only Partition gets its own item type here. Other types fall back to the base, and
        /// CanExpand is set on whichever item is returned.
        /// </summary>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            BrowserItem item = null;
            switch (entity.Type)
            {
                case EntityType.Partition:
                    item = new PartitionMembersViewItem(this.Workspace, Presenter, entity as IBOPartition);
                    break;
            }

            if (item == null)
            {
                item = base.CreateBrowserItem(entity);
            }

            if (item != null)
            {
                // With the default CanExpandOnlyPartitions of true, a partition item can expand
                // and a camera item cannot. If an override returns false, every item can expand.
                item.CanExpand = item.Type == EntityType.Partition || !CanExpandOnlyPartitions;
            }

            return item;
        }

        /// <summary>
        /// An item is selectable when its type is a default type or a browsed type. Otherwise the
        /// base class decides.
        /// </summary>
        public override bool IsSelectable(BrowserItem item)
        {
            if (DefaultEntityTypes.Contains(item.Type) || EntityTypes.Contains(item.Type))
            {
                return true;
            }

            return base.IsSelectable(item);
        }

        /// <summary>
        /// Changes the caller's filter in place, so the added types stay in that filter after the
        /// call.
        /// </summary>
        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            if (!filter.EntityTypes.Contains(EntityType.SystemConfiguration))
            {
                filter.EntityTypes.Add(EntityType.SystemConfiguration);
            }
            if (!filter.EntityTypes.Contains(EntityType.Partition))
            {
                filter.EntityTypes.Add(EntityType.Partition);
            }
            return base.Refresh(filter, callback, state);
        }

        /// <summary>
        /// Returns a list of external system types associated with the currently selected roles.
        /// </summary>
        /// <returns>A list of external system types.</returns>
        public List<ExternalSystemType> GetExternalSystemTypes()
        {
            // Skips Undefined and repeated types, keeping the order of first appearance. A null
            // RoleTypes gives an empty list.
            var toReturn = new List<ExternalSystemType>();
            if (RoleTypes != null)
            {
                foreach (Guid roleType in RoleTypes)
                {
                    ExternalSystemType systemType = RoleGuids.GetExternalSystemType(roleType);
                    if (systemType != ExternalSystemType.Undefined && !toReturn.Contains(systemType))
                    {
                        toReturn.Add(systemType);
                    }
                }
            }

            return toReturn;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds the system configuration item first when it exists, then the system partition only
        /// when ShowSystemPartition is true and that partition is found.
        /// </summary>
        protected override List<BrowserItem> CreateRootItems()
        {
            var items = new List<BrowserItem>();
            var systemConfig = Proxy.EntityManager.SystemConfiguration;
            if (systemConfig != null)
            {
                items.Add(new PartitionMembersViewSystemConfigBrowserItem(this.Workspace, Presenter, systemConfig));
            }
            if (ShowSystemPartition)
            {
                var systemPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.SystemPartition);
                if (systemPartition != null)
                {
                    items.Add(new PartitionMembersViewItem(this.Workspace, Presenter, systemPartition));
                }
            }
            return items;
        }

        /// <summary>
        /// Returns the entity's partitions, which place it under each partition that contains it.
        /// </summary>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            return entity.Partitions;
        }

        /// <summary>
        /// Builds new root items on every call and returns one only if it is a
        /// PartitionMembersViewItem with a matching GUID. Otherwise the base class looks up the
        /// root.
        /// </summary>
        protected override BrowserItem GetRootItem(Guid entityGuid)
        {
            var items = CreateRootItems();
            foreach (var item in items)
            {
                if (item is PartitionMembersViewItem pmwItem && pmwItem.Guid == entityGuid)
                {
                    return item;
                }
            }

            return base.GetRootItem(entityGuid);
        }
        #endregion
    }
}
