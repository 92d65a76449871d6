using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Configuration.ApplicationSettings.Presentation;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The entity browser view for the Users module of Config Tool.
    /// </summary>
    public sealed class EntityBrowserUsersView : EntityBrowserHierarchicalView
    {
        #region Properties

        /// <summary>
        /// Gets the default entity types to use if none were specified.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection()
        {
            { EntityType.SystemConfiguration },
            { EntityType.User },
            { EntityType.UserGroup },
        };

        #endregion

        #region Methods


        /// <summary>
        /// Expands the entity types to add the entity types that are invisible in the UI but required during the pagination.
        /// </summary>
        /// <param name="entityTypes">The original entity types.</param>
        /// <returns>The expanded entity types.</returns>
        public override IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            var expandedTypes = base.ExpandEntityTypes(entityTypes);
            expandedTypes.AddRange(new EntityTypeCollection() { { EntityType.SystemConfiguration } });
            return expandedTypes;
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
                items.Add(new UsersViewSystemConfigBrowserItem(Workspace, Presenter, systemConfig));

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
                    // Some objects may not have a parent assigned.
                    // Because the ConfigTool establish the hierarchy,
                    // we must ensure to associate them with a parent.
                    var parentGuids = new List<Guid>(entity.Parents);
                    if (parentGuids.Count == 0)
                        parentGuids.Add(Guids.SystemConfiguration);
                    return parentGuids;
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
            // Pre-fetch the parent user groups, since we are sure the we need at least their parents and their lifecycle
            // to determine their visibility and position in the tree.

            List<Guid> entitiesGuids = new List<Guid>();
            foreach (var entity in entities)
            {
                entitiesGuids.Add(entity.EntityGuid);
            }

            while (entitiesGuids.Count != 0)
            {
                EntityGuidQuery partitionGuidQuery = new EntityGuidQuery();
                foreach (var entityGuid in entitiesGuids)
                {
                    var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                    if (boEntity != null)
                    {
                        foreach (Guid parent in boEntity.Parents)
                        {
                            partitionGuidQuery.AddQuery(parent, EntityType.UserGroup, LifecycleData | EntityData | MembershipData);
                        }
                    }
                }
                if(partitionGuidQuery.QueryData.Count > 0)
                {
                    WFEntityQueryResult result = Proxy.EntityManager.ExecuteEntityQuery(partitionGuidQuery);
                    entitiesGuids = result.Results;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="update">The updated info.</param>
        protected override bool UpdateItem(IBOEntity entity, EntityBrowserProvider.EntityUpdateInfo update)
        {
            var result = base.UpdateItem(entity, update);
            if (update.ValidFlags.HasFlag(ValidFlags.Membership))
            {
                // Need to remove stale individual items and create new ones for parents that were expanded
                var parentGuids = GetParents(entity);

                List<BrowserItem> newRoots = new List<BrowserItem>();
                foreach (var parentGuid in parentGuids)
                {
                    if (TryGetValue(parentGuid, out IList<BrowserItem> parents))
                    {
                        foreach (var parent in parents)
                        {
                            if (parent.IsExpanded)
                            {
                                newRoots.Add(parent);
                            }
                        }
                    }
                }

                var removedRoots = new Dictionary<BrowserItem, BrowserItem>(); // Keeping track
                if (TryGetValue(entity.EntityGuid, out IList<BrowserItem> entityItems))
                {
                    // Remove each one of it's current occurences
                    foreach (var browserItem in entityItems)
                    {
                        var parent = browserItem.Parent;

                        if (parent != null)
                        {
                            // Keep item's tree in place if they intersect the updated new tree make
                            if (newRoots.Contains(parent))
                                newRoots.Remove(parent);
                            else if (parent.IsExpanded)
                                removedRoots.Add(parent, browserItem);
                        }
                    }
                }

                // Prepopulate new roots
                foreach (var newRoot in newRoots)
                {
                    if (!newRoot.TryGetChild(entity.EntityGuid, out BrowserItem newEntityItem))
                    {
                        newEntityItem = Presenter.Provider.CreateBrowserItem(entity);
                        newRoot.AddChild(newEntityItem);
                    }
                }

                // Remove removed roots
                foreach (var pair in removedRoots)
                {
                    pair.Key.RemoveChild(pair.Value);
                    OnRelationRemoved(pair.Key);
                }

            }
            return result;
        }
        #endregion

    }
}
