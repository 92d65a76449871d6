namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Concurrency;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Define = Lantedor.Sentinel.Common.Config.Define;

    /// <summary>
    /// Browses the partitions as the access rights of a user (or user group): each partition is checked when the
    /// privileged entity has access to it, and checking or unchecking one grants or takes that access. A partition is
    /// partially checked when, without access to it, the privileged entity has access to a partition below it. The
    /// items refresh themselves through the view's executor; the view keeps what they share: the partitions whose
    /// access comes from an ancestor the client cannot see, and the partially checked partitions.
    /// </summary>
    public class EntityBrowserAccessRightsView : EntityBrowserPrivilegedView
    {
        private readonly CallflowExecutor m_callflowExecutor = new CallflowExecutor(4, int.MaxValue);

        private readonly IEntityTypeCollection m_entityTypes = new EntityTypeCollection
        {
            { EntityType.Partition, new byte[] { } },
            { EntityType.AccessRightsPartition, new byte[] { } }
        };

        private readonly HashSet<Guid> m_partiallyCheckedPartitions = new HashSet<Guid>();
        private readonly Dictionary<Guid, bool> m_partitionsDefinedByUnavailableAncestors = new Dictionary<Guid, bool>();
        private IBOPrivilegedEntity m_privilegedEntity;

        /// <summary>
        /// Gets the default entity types for this view.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => m_entityTypes;

        /// <summary>
        /// Gets the partitions (below one without access) to which the privileged entity has access.
        /// </summary>
        public ICollection<Guid> PartiallyCheckedPartitions
        {
            get
            {
                lock (m_partiallyCheckedPartitions)
                {
                    return new List<Guid>(m_partiallyCheckedPartitions);
                }
            }
        }

        /// <summary>
        /// Gets the partitions whose access comes from an ancestor the client cannot see, with whether the privileged
        /// entity has that access.
        /// </summary>
        public IDictionary<Guid, bool> PartitionsDefinedByUnavailableAncestors
        {
            get
            {
                lock (m_partitionsDefinedByUnavailableAncestors)
                {
                    return new Dictionary<Guid, bool>(m_partitionsDefinedByUnavailableAncestors);
                }
            }
        }

        /// <summary>
        /// Gets or sets the user or user group whose access rights are shown (the logged-on user by default).
        /// </summary>
        public IBOPrivilegedEntity PrivilegedEntity
        {
            get
            {
                return m_privilegedEntity ?? Proxy.EntityManager.CurrentUser;
            }
            set
            {
                m_privilegedEntity = value;
                lock (m_partiallyCheckedPartitions)
                {
                    m_partiallyCheckedPartitions.Clear();
                }
                lock (m_partitionsDefinedByUnavailableAncestors)
                {
                    m_partitionsDefinedByUnavailableAncestors.Clear();
                }
            }
        }

        ///<inheritdoc/>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            if (entity.Type == EntityType.Partition)
            {
                return new AccessRightPartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity, m_callflowExecutor);
            }

            if (entity.Type == EntityType.SystemConfiguration)
            {
                return new AccessRightRootPartitionBrowserItem(Workspace, Presenter, entity, PrivilegedEntity, m_callflowExecutor);
            }

            return null;
        }

        /// <summary>
        /// Refreshes the items of the partition and, when asked, the items below them (whose access may be inherited)
        /// and above them (whose partial check may change).
        /// </summary>
        public void UpdatePartition(IBOPartition partition, bool refreshChildren, bool refreshParents)
        {
            if (partition == null)
            {
                return;
            }

            foreach (AccessRightBrowserItem item in GetPartitionItems(partition.EntityGuid))
            {
                if (refreshChildren)
                {
                    foreach (AccessRightBrowserItem child in item.Children.OfType<AccessRightBrowserItem>())
                    {
                        m_callflowExecutor.BeginExecute(child.Refresh(false), null);
                    }
                }

                if (refreshParents)
                {
                    for (var parent = item.Parent as AccessRightBrowserItem; parent != null; parent = parent.Parent as AccessRightBrowserItem)
                    {
                        m_callflowExecutor.BeginExecute(parent.Refresh(true), null);
                    }
                }
            }
        }

        /// <summary>
        /// After the access to the partition was granted or taken: recomputes the partially checked partitions and
        /// refreshes the partition's item with those below and above it.
        /// </summary>
        public void UpdatePartitionCheckState(IBOPartition partition)
        {
            if (partition == null)
            {
                return;
            }

            UpdateTreeWith(partition, new HashSet<Guid>());

            foreach (AccessRightBrowserItem item in GetPartitionItems(partition.EntityGuid))
            {
                m_callflowExecutor.BeginExecute(item.Refresh(false), null);
            }

            UpdatePartition(partition, true, true);
        }

        /// <summary>
        /// Recomputes whether the partition and the partitions below it are partially checked (no access to them but
        /// to one below); true when the privileged entity has access to the partition or to one below it. The visited
        /// set keeps a partition tree with a loop from being walked forever.
        /// </summary>
        public bool UpdateTreeWith(IBOPartition partition, HashSet<Guid> visited)
        {
            if (partition == null || visited == null || !visited.Add(partition.EntityGuid))
            {
                return false;
            }

            bool hasAccess = HasAccess(partition);
            bool hasAccessBelow = false;
            foreach (Guid childGuid in partition.ChildPartitions)
            {
                var child = Proxy.EntityManager.GetEntity<IBOPartition>(childGuid);
                if (child != null && UpdateTreeWith(child, visited))
                {
                    hasAccessBelow = true;
                }
            }

            lock (m_partiallyCheckedPartitions)
            {
                if (!hasAccess && hasAccessBelow)
                {
                    m_partiallyCheckedPartitions.Add(partition.EntityGuid);
                }
                else
                {
                    m_partiallyCheckedPartitions.Remove(partition.EntityGuid);
                }
            }

            return hasAccess || hasAccessBelow;
        }

        /// <summary>
        /// Notes, for the given partitions, those whose access comes from an ancestor the client cannot see.
        /// </summary>
        public void UpdatePartitionsDefinedByUnavailableAncestors(List<Guid> partitions)
        {
            if (partitions == null)
            {
                return;
            }

            foreach (Guid partitionGuid in partitions)
            {
                var partition = Proxy.EntityManager.GetEntity<IBOPartition>(partitionGuid);
                if (partition == null)
                {
                    continue;
                }

                PartitionAccessInfo info = partition.GetPartitionInfoForUser(PrivilegedEntity.EntityGuid);
                lock (m_partitionsDefinedByUnavailableAncestors)
                {
                    if (info.HasUnavailableAncestor)
                    {
                        m_partitionsDefinedByUnavailableAncestors[partitionGuid] = info.HasAccess;
                    }
                    else
                    {
                        m_partitionsDefinedByUnavailableAncestors.Remove(partitionGuid);
                    }
                }
            }
        }

        ///<inheritdoc/>
        protected override List<BrowserItem> CreateRootItems()
        {
            var root = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
            if (root != null)
            {
                UpdateTreeWith(root, new HashSet<Guid>());
            }

            var rootItems = new List<BrowserItem>();
            BrowserItem rootItem = CreateBrowserItem(Proxy.EntityManager.SystemConfiguration);
            if (rootItem != null)
            {
                rootItems.Add(rootItem);
            }
            return rootItems;
        }

        /// <summary>
        /// Gets the parents of the specified entity.
        /// </summary>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            return Define.GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type) ?
                new List<Guid>(entity.HierarchicalParents) :
                new List<Guid>(entity.Parents);
        }

        /// <summary>
        /// Gets the root item.
        /// </summary>
        protected override BrowserItem GetRootItem(Guid entityGuid)
        {
            if (entityGuid == Guids.RootPartition)
            {
                var rootList = CreateRootItems();
                return rootList.FirstOrDefault(item => item is AccessRightRootPartitionBrowserItem);
            }

            return base.GetRootItem(entityGuid);
        }

        /// <summary>
        /// Whether the privileged entity has access to the partition (an administrator to all of them).
        /// </summary>
        private bool HasAccess(IBOPartition partition)
        {
            IBOPrivilegedEntity privilegedEntity = PrivilegedEntity;
            if (privilegedEntity == null)
            {
                return false;
            }
            return privilegedEntity.IsAdministrator || partition.GetPartitionInfoForUser(privilegedEntity.EntityGuid).HasAccess;
        }

        /// <summary>
        /// The items that show the partition: those of its guid, and the root item for the root partition.
        /// </summary>
        private IEnumerable<AccessRightBrowserItem> GetPartitionItems(Guid partitionGuid)
        {
            var result = new List<AccessRightBrowserItem>();
            if (TryGetValue(partitionGuid, out IList<BrowserItem> items) && items != null)
            {
                result.AddRange(items.OfType<AccessRightBrowserItem>());
            }
            result.AddRange(Items.OfType<AccessRightBrowserItem>().Where(item => !result.Contains(item) && item.Partition != null && item.Partition.EntityGuid == partitionGuid));
            return result;
        }
    }
}
