/*
 * Specialises the partition view into a logical tree rooted at the system configuration, where
 * partition and area entities get their own item types. Refresh widens the selectable types with
 * each filter's types before the base refresh runs. GetParents decides under which nodes an entity
 * appears: its direct hierarchical parents, without the system configuration, plus the partitions
 * it does not inherit from an ancestor. The prefetch overrides add area and camera properties to
 * the base query and load hierarchical parents one level at a time up the tree.
 */
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityBrowser;
using System;
using System.Collections.Generic;
using System.Linq;
using Define = Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.Platform.Windows.Controls {
    using Lantedor.Directory.Proxy.Helpers;

    /// <summary>
    /// Presenter view for populating partitions
    /// </summary>
    public sealed class EntityBrowserLogicalPartitionView : EntityBrowserPartitionView {
        /// <summary>
        /// Information prefetched for the hierarchical parents of the browsed entities.
        /// </summary>
        private const ValidFlags ParentPrefetchFlags = (ValidFlags)0x4120622;

        /// <summary>
        /// Hierarchical types other than the system configuration start as selectable. Refresh adds
        /// more, and nothing in this class removes any, so they build up across refreshes.
        /// </summary>
        private readonly IEntityTypeCollection m_selectableEntityTypes = new EntityTypeCollection(Define.GlobalTypes.HierarchichalEntityTypes.Except(EntityType.SystemConfiguration.ObjectToList()));

        #region EntityBrowserPresenterView

        /// <summary>
        /// Gets the default logical entity types.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes {
            get {
                // A new collection is built on each read, so a caller that changes it does not
                // affect later reads.
                var entityTypes = new EntityTypeCollection(Define.GlobalTypes.HierarchichalEntityTypes);
                entityTypes.Add(EntityType.Partition, Array.Empty<byte>());
                // Role is removed and added again so its entry holds this byte array rather than
                // the one copied from the hierarchical set.
                entityTypes.Remove(EntityType.Role);
                entityTypes.Add(EntityType.Role, new byte[] { 4 });
                return entityTypes;
            }
        }

        public override BrowserItem CreateBrowserItem(IBOEntity entity) {
            switch (entity.Type) {
                case EntityType.Partition:
                    return new LogicalViewPartitionItem(Workspace, Presenter, entity as IBOPartition);
                case EntityType.Area:
                    return new LogicalPartitionViewAreaItem(Workspace, Presenter, entity as IBOArea);
                default:
                    return base.CreateBrowserItem(entity);
            }

        }

        /// <summary>
        /// Types in the selectable set are accepted here; every other type is left to the base
        /// view's rule.
        /// </summary>
        public override bool IsSelectable(BrowserItem item) {
            if (this.m_selectableEntityTypes.Contains(item.Type)) {
                return true;
            }

            return base.IsSelectable(item);
        }

        /// <summary>
        /// Refreshes this presenter.
        /// </summary>
        public override System.IAsyncResult Refresh(EntityBrowserFilter filter, System.AsyncCallback callback, object state) {
            // Add filter entity types to selectable types
            foreach (var newSelectableEntityType in filter.EntityTypes) {
                if (this.m_selectableEntityTypes.Contains(newSelectableEntityType) == false) {
                    this.m_selectableEntityTypes.Add(newSelectableEntityType, Array.Empty<byte>());
                }
            }

            return base.Refresh(filter, callback, state);
        }

        /// <summary>
        /// Creates the root items.
        /// </summary>
        protected override System.Collections.Generic.List<BrowserItem> CreateRootItems() {
            List<BrowserItem> items = new List<BrowserItem>();
            var systemConfigurations = Proxy.EntityManager.SystemConfiguration;
            // When no system configuration is loaded, the tree has no root items.
            if (systemConfigurations != null) {
                items.Add(new LogicalViewSystemConfigPartitionItem(Workspace, Presenter, systemConfigurations));
            }

            return items;

        }

        protected override List<Guid> GetParents(IBOEntity entity) {
            if (entity.Type != EntityType.Partition) {
                List<Guid> mainParents = new List<Guid>(entity.HierarchicalParents);
                List<Guid> partitions = new List<Guid>(entity.Partitions);
                // The stack visits every ancestor, not just the direct parents, so a partition
                // held by any ancestor is dropped. For example, an entity under area A with
                // partitions {P1, P2}, where A holds P1, returns [A, P2].
                var stack = new System.Collections.Generic.Stack<Guid>(mainParents);
                while (stack.Count > 0) {
                    Guid parentGuid = stack.Pop();
                    //if stop point entity then remove it from the list and not continue parsing further parents
                    if (parentGuid == Guids.SystemConfiguration) {
                        mainParents.Remove(parentGuid);
                    }
                    else {
                        // An ancestor that cannot be loaded removes no partitions and adds none of
                        // its parents to the walk.
                        var parent = Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid, EntityType.Unknown, ValidFlags.Partitions);
                        if (parent != null) {
                            //remove parent partitions
                            foreach (Guid guid in parent.Partitions) {
                                if (partitions.Contains(guid)) {
                                    partitions.Remove(guid);
                                }
                            }
                            foreach (Guid p in parent.HierarchicalParents) {
                                stack.Push(p);
                            }
                        }
                    }
                }
                mainParents.AddRange(partitions);
                return mainParents;
            }
            // Partitions themselves keep the base view's parent rule.
            return base.GetParents(entity);
        }

        /// <summary>
        /// Populates the prefetch query.
        /// </summary>
        protected override void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query) {
            // Base entries come first. Areas then add parent, child, partition and stream-source
            // data, cameras add only their stream source, and other types add nothing.
            base.PopulatePrefetchQuery(entities, query);
            foreach (var entity in entities) {
                if (entity.Type == EntityType.Area) {
                    query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.ParentsAndChildren | ValidFlags.HierarchicalChildren | ValidFlags.Partitions | ValidFlags.StreamSource);
                }
                else if (entity.Type == EntityType.Camera) {
                    query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.StreamSource);
                }
            }
        }

        /// <summary>
        /// Prefetches the dependencies.
        /// </summary>
        protected override void PrefetchDependencies(List<IBOEntity> entities) {
            var entityGuids = entities.Select(entity => entity.EntityGuid).ToList();
            // Each pass loads the current level by name and internal entities, then queries the
            // hierarchical parents of that level. The query's results become the next level, so
            // the loop climbs one level per pass.
            while (entityGuids.Count != 0) {
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, entityGuids, ValidFlags.Name | ValidFlags.InternalEntities);
                var query = new EntityGuidQuery();
                foreach (Guid guid in entityGuids) {
                    IBOEntity theEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (theEntity != null) {
                        foreach (Guid parentGuid in theEntity.HierarchicalParents) {
                            IBOEntity parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid);
                            if (parentEntity != null) {
                                query.AddQuery(parentEntity.EntityGuid, parentEntity.Type, ParentPrefetchFlags);
                            }
                        }
                    }
                }

                // The loop ends when no parent was queued or when a query returns no results.
                if (query.QueryData.Count > 0) {
                    var data = Proxy.EntityManager.ExecuteEntityQuery(query);
                    entityGuids = data.Results;
                }
                else {
                    break;
                }
            }
        }

        #endregion EntityBrowserPresenterView
    }

}
