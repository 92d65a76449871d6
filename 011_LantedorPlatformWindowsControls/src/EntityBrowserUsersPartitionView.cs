using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Configuration.ApplicationSettings.Presentation;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The entity browser view for the Users module of Config Tool.
    /// </summary>
    public sealed class EntityBrowserUsersPartitionView : EntityBrowserPartitionView
    {
        #region Fields
        readonly IEntityTypeCollection m_SelectableEntityTypes = new EntityTypeCollection()
        {
            {EntityType.User},
            {EntityType.UserGroup},
        };
        #endregion

        #region Properties

        /// <summary>
        /// Gets the default entity types to use if none were specified.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection()
        {
            { EntityType.SystemConfiguration },
            { EntityType.Partition },
            { EntityType.User },
            { EntityType.UserGroup },
        };

        #endregion

        #region Methods

        /// <summary>
        /// Creates an entity browser item from the specified entity.
        /// </summary>
        /// <param name="entity">The entity data.</param>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            switch (entity.Type)
            {
                case EntityType.Partition:
                    return new UsersViewPartitionItem(Workspace, Presenter, entity as IBOPartition);
                default:
                    return base.CreateBrowserItem(entity);
            }
        }

        /// <summary>
        /// Determines whether the specified item is selectable by the user.
        /// </summary>
        /// <param name="item">The BrowserItem object.</param>
        /// <returns>True if selectable.</returns>
        public override bool IsSelectable(BrowserItem item)
        {
            bool result = true;
            if (m_SelectableEntityTypes.Contains(item.Type))
                return result;
            else
                result &= base.IsSelectable(item);
            return result;
        }

        /// <summary>
        /// Refreshes the view with the current content of the query data set.
        /// Make sure to set up the query's data set to be returned before calling this method.
        /// </summary>
        /// <returns>A record of the asynchronous operation.</returns>
        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            foreach (EntityType entityType in filter.EntityTypes)
            {
                if (!m_SelectableEntityTypes.Contains(entityType))
                    m_SelectableEntityTypes.Add(entityType);
            }
            return base.Refresh(filter, callback, state);
        }

        /// <summary>
        /// Creates the root items of the browser.
        /// </summary>
        protected override List<BrowserItem> CreateRootItems()
        {
            List<BrowserItem> items = new List<BrowserItem>();

            // Add the system configuration folder.
            IBOSystemConfiguration systemConfig = Proxy.EntityManager.SystemConfiguration;
            if (systemConfig != null)
                items.Add(new UsersViewSystemConfigPartitionBrowserItem(Workspace, Presenter, systemConfig));

            return items;
        }

        /// <summary>
        /// Gets the parent entity guids of the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            switch (entity.Type)
            {
                case EntityType.UserGroup:
                case EntityType.User:
                    var parents = new List<Guid>(entity.Parents);
                    // Cache all partitions of parents to be able to determine primary partition
                    var rootPartitions = new List<Guid>(entity.Partitions);
                    foreach (var parentGuid in parents)
                    {
                        var parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid, EntityType.UserGroup, OwnerPartitionsData);
                        if (parentEntity != null)
                        {
                            foreach (var parentPartition in parentEntity.Partitions)
                            {
                                if (rootPartitions.Contains(parentPartition))
                                    rootPartitions.Remove(parentPartition);
                            }
                        }
                    }
                    // Add only the last partition children.
                    parents.AddRange(rootPartitions);

                    return parents;
            }
            return base.GetParents(entity);
        }

        /// <summary>
        /// Asks to prefetch the dependencies, memberships, children of the entities before
        /// it is shown in the browser.
        /// </summary>
        /// <param name="entities">The entities that have been queried.</param>
        protected override void PrefetchDependencies(List<IBOEntity> entities)
        {
            List<Guid> partitionGuids = entities.Select(entity => entity.EntityGuid).ToList();

            while (partitionGuids.Count != 0)
            {
                EntityGuidQuery partitionGuidQuery = new EntityGuidQuery();
                foreach (var partitionGuid in partitionGuids)
                {
                    var boEntity = Proxy.EntityManager.GetEntity<IBOPrivilegedEntity>(partitionGuid);
                    if (boEntity != null)
                    {
                        foreach (Guid parent in boEntity.Parents)
                        {
                            partitionGuidQuery.AddQuery(parent, EntityType.UserGroup, MembershipData | OwnerPartitionsData | EntityData | LifecycleData);
                        }
                    }
                }
                if (partitionGuidQuery.QueryData.Count <= 0)
                    break;

                WFEntityQueryResult result = Proxy.EntityManager.ExecuteEntityQuery(partitionGuidQuery);
                partitionGuids = result.Results;
            }
        }
        #endregion

    }
}
