using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using static Lantedor.Synergis.Common.Guids;

namespace Lantedor.Platform.Windows.Controls
{
    public class EntityBrowserPartitionView : EntityBrowserPrivilegedView
    {
        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection
        {
            { EntityType.SystemConfiguration, Array.Empty<byte>() },
            { EntityType.Partition, Array.Empty<byte>() }
        };

        protected readonly List<IBOEntity> m_localMemberOfUpdates = new List<IBOEntity>();

        /// <inheritdoc />
        public override IEntityTypeCollection DefaultEntityTypes => m_entityTypes;

        /// <inheritdoc />
        protected override void OnProxyEntityAdded(EntityAddedEventArgs e)
        {
            base.OnProxyEntityAdded(e);

            if (Proxy != null && Items.Any() && Presenter != null && !Presenter.IsFiltered)
            {
                var remoteUpdates = new List<Guid>();
                foreach (var @event in e.Updates)
                {
                    remoteUpdates.Add(@event.EntityGuid);
                }

                PrefetchEntities(remoteUpdates);

                foreach (var remoteUpdate in remoteUpdates)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(remoteUpdate);
                    if (entity != null)
                    {
                        UpdateParents(entity);
                    }
                }
            }
        }

        /// <inheritdoc />
        public override IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            var expandedEntityTypes = new EntityTypeCollection(entityTypes);

            expandedEntityTypes.AddRange(new EntityTypeCollection
            {
                { EntityType.SystemConfiguration, Array.Empty<byte>() },
                { EntityType.Partition, Array.Empty<byte>() },
            });

            return expandedEntityTypes;
        }

        /// <inheritdoc />
        public override IList<EntityType> GetQueryableEntityTypes(IList<EntityType> entityTypes)
        {
            var queryableEntityTypes = base.GetQueryableEntityTypes(entityTypes);

            if (queryableEntityTypes.Contains(EntityType.SystemConfiguration))
            {
                queryableEntityTypes.Remove(EntityType.SystemConfiguration);
            }

            return queryableEntityTypes;
        }

        /// <inheritdoc />
        protected override List<BrowserItem> CreateRootItems()
        {
            var systemConfig = Proxy.EntityManager.SystemConfiguration;
            var browserItems = new List<BrowserItem>();

            if (systemConfig != null)
            {
                browserItems.Add(new PartitionViewSystemConfigBrowserItem(Workspace, Presenter, systemConfig));
            }

            var systemPartition = Proxy.EntityManager.GetEntity<IBOPartition>(SystemPartition);
            if (systemPartition != null)
            {
                browserItems.Add(new PartitionBrowserItem(Workspace, Presenter, systemPartition));
            }
            return browserItems;
        }

        /// <inheritdoc />
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            var type = entity.Type;
            if (type == EntityType.Partition ||
                type == EntityType.Role)
            {
                return entity.Partitions;
            }

            return base.GetParents(entity);
        }

        /// <inheritdoc />
        protected override void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query)
        {
            foreach (var entity in entities)
            {
                var validFlags = ValidFlags.Name;
                if (entity.Type == EntityType.Camera || entity.Type == EntityType.CustomEvent)
                {
                    validFlags |= ValidFlags.CameraIcon;
                }
                query.AddQuery(entity.EntityGuid, entity.Type, validFlags);
            }
        }

        /// <inheritdoc />
        protected override bool UpdateItem(IBOEntity entity, EntityBrowserProvider.EntityUpdateInfo update)
        {
            var res = base.UpdateItem(entity, update);

            if (entity.Type == EntityType.Role && RoleTypes != null && RoleTypes.Count > 0)
            {
                // We do not display roles that are not supported
                var role = entity as IBORole;
                if (role != null && !RoleTypes.Contains(role.RoleType))
                {
                    return res;
                }
            }

            if (update.ValidFlags.HasFlag(ValidFlags.CameraIcon) ||
                update.ValidFlags.HasFlag(ValidFlags.IconOverride) ||
                update.ValidFlags.HasFlag(ValidFlags.Name) ||
                (update.ValidFlags.HasFlag(ValidFlags.DeviceConfig) && entity.Type == EntityType.Door))
            {
                UpdateParents(entity);
            }

            return res;
        }

        /// <summary>
        /// Update parents of entity
        /// </summary>
        /// <remarks>
        /// When updating parent, we need to check if the entity is inside a preselected partition of the browser.
        /// Camera can be updated when the symbol (envelope, loke, lock open) change. And when the update come we need to
        /// display this new symbol on children who have a relation to it, but if the camera is not visible from the active
        /// preselected partition, we dont want to show it inside this browser. So we need to verify
        ///  that the parents me dont show is inside our active browser partitions.
        /// </remarks>
        protected void UpdateParents(IBOEntity entity)
        {
            if (entity == null || !CanInsertEntity(entity))
            {
                return;
            }

            var parents = GetParents(entity);
            if (parents == null)
            {
                parents = new List<Guid>();
            }

            if (parents.Contains(SystemConfiguration))
            {
                parents.Remove(SystemConfiguration);
            }

            // Add root system config reference if this entity require it (e.g: top-level partitions)
            if (entity.Type == EntityType.Partition && parents.Count == 0 && !entity.EntityGuid.IsDefaultSystemGuid())
            {
                parents.Add(SystemConfiguration);
            }

            // To detect when an item which does not require update (e.g. unexpanded item) will need it, we
            //  keep a collection of expanded items, so we can iterate over them at the end of this function
            //  and know any expanded item seen during its execution does not exist at the end
            var expandedItems = new List<BrowserItem>();
            foreach (var parentGuid in parents)
            {
                if (TryGetValue(parentGuid, out IList<BrowserItem> parentItems))
                {
                    foreach (var parentItem in parentItems)
                    {
                        // Skip any item that should not be in preselected partition
                        if (!parentItem.IsPartition &&
                            parentItem.SpecificPartition != Guid.Empty &&
                            !entity.Partitions.Contains(parentItem.SpecificPartition))
                        {
                            continue;
                        }

                        if (parentItem.IsExpanded)
                        {
                            expandedItems.Add(parentItem);
                        }
                    }
                }
            }

            var expandedItemsToRemove = new Dictionary<BrowserItem, BrowserItem>();

            if (TryGetValue(entity.EntityGuid, out IList<BrowserItem> visibleEntities))
            {
                foreach (var visibleEntity in visibleEntities)
                {
                    visibleEntity.UpdateIcon();

                    var parent = visibleEntity.Parent;

                    if (parent == null)
                    {
                        continue;
                    }

                    if (expandedItems.Contains(parent))
                    {
                        expandedItems.Remove(parent);
                    }
                    else
                    {
                        // This entity is visible but it has no relation to it's parent anymore
                        //  mark it for deletion
                        if (parent.IsExpanded)
                        {
                            expandedItemsToRemove.Add(parent, visibleEntity);
                        }
                    }
                }
            }

            foreach (var expandedItem in expandedItems)
            {
                if (!expandedItem.TryGetChild(entity.EntityGuid, out BrowserItem _))
                {
                    var newChild = Presenter.Provider.CreateBrowserItem(entity);
                    expandedItem.AddChild(newChild);
                }
            }

            foreach (var expandedItemToRemove in expandedItemsToRemove)
            {
                expandedItemToRemove.Key.RemoveChild(expandedItemToRemove.Value);
                OnRelationRemoved(expandedItemToRemove.Key);
            }
        }
    }
}
