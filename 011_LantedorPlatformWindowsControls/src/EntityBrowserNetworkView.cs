/*
 * Builds a hierarchical browser whose single root is the system's default network, and whose
 * default entity types are logical sources, areas, external systems and PTZ sources. The root item
 * expands on a worker thread into the default network's hierarchical children. Each call to the
 * three-argument Refresh stores its filter, so the parameterless Refresh can clear the presenter
 * and run the same filter again. When an update changes an entity's child entities, expanded items
 * for that entity are completed again and collapsed ones ask their parent to update. PTZ sources
 * get an extra prefetch request for their external system type.
 */
using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Hierarchical browser using network over areas over entities.
    /// </summary>
    public class EntityBrowserNetworkView : EntityBrowserHierarchicalView
    {
        /// <summary>
        /// Static, so every instance shares this one list, and ApplicationTypes hands out the list
        /// itself rather than a copy.
        /// </summary>
        private static readonly List<ApplicationType> s_applicationTypes = new List<ApplicationType>();
        /// <summary>
        /// Static collection returned by DefaultEntityTypes, so all instances share the same
        /// instance.
        /// </summary>
        private static readonly IEntityTypeCollection s_entityTypes = new EntityTypeCollection
        {
            { EntityType.LogicalSource }, 
            { EntityType.Area }, 
            { EntityType.ExternalSystem },
            { EntityType.PtzSource },
        };

        public static List<ApplicationType> ApplicationTypes => s_applicationTypes;
        public override IEntityTypeCollection DefaultEntityTypes => s_entityTypes;

        /// <summary>
        /// Holds the filter from the most recent three-argument Refresh call, which the
        /// parameterless Refresh reuses.
        /// </summary>
        private EntityBrowserFilter Filter { get; set; }

        public sealed class DefaultNetworkBrowserItem : NetworkBrowserItem
        {
            public DefaultNetworkBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBONetwork boDefaultNetwork)
                : base(workspace, presenter, boDefaultNetwork)
            {
            }

            /// <summary>
            /// Switches to ExpandThread, looks up the default network again, and returns its
            /// hierarchical children as a HashSet, which drops duplicate GUIDs. If the network is
            /// not found, the result is an empty set.
            /// </summary>
            protected override IEnumerator<IContinuation> InternalExpandAsync()
            {
                yield return WorkerThreadContinuation.Switch(ExpandThread);

                var items = new List<Guid>();

                var cfg = Proxy.EntityManager.SystemConfiguration;
                var defaultNetworkGuid = cfg.DefaultNetwork;
                var boDefaultNetwork = Proxy.EntityManager.GetEntity<IBONetwork>(defaultNetworkGuid);
                if (boDefaultNetwork != null)
                {
                    items.AddRange(boDefaultNetwork.HierarchicalChildren);
                }

                yield return new CallFlowReturn(new HashSet<Guid>(items));
            }
        }

        /// <summary>
        /// Clears the presenter first, then reruns the stored filter with no callback or state.
        /// </summary>
        public void Refresh()
        {
            Presenter.Clear();
            Refresh(Filter, null, null);
        }

        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            Filter = filter;
            return base.Refresh(filter, callback, state);
        }

        /// <summary>
        /// The extra work runs only when ChildEntities or ChildEntities2 is set, and the method
        /// always returns what the base update returned. The loop runs over a copy of the list from
        /// TryGetValue. Expanded items are completed again only when no search filter is active or
        /// the item lies under a search result.
        /// </summary>
        protected override bool UpdateItem(IBOEntity entity, EntityUpdateInfo update)
        {
            bool processed = base.UpdateItem(entity, update);
            if (update.ValidFlags.HasFlag(ValidFlags.ChildEntities) || update.ValidFlags.HasFlag(ValidFlags.ChildEntities2))
            {
                if(!TryGetValue(entity.EntityGuid, out var items))
                {
                    return processed;
                }

                items = new List<BrowserItem>(items);
                foreach (var item in items)
                {
                    if (item.IsExpanded)
                    {
                        if (!IsFiltered || EntityBrowserPresenter.IsUnderSearchResult(item))
                        {
                            item.CompleteExpand();
                        }
                    }
                    else
                    {
                        var parent = item.Parent;
                        parent?.Update();
                    }
                }
            }

            return processed;
        }

        /// <summary>
        /// Returns at most one root: the default network item, or an empty list when that network
        /// entity cannot be found.
        /// </summary>
        protected override List<BrowserItem> CreateRootItems()
        {
            var items = new List<BrowserItem>();
            var cfg = Proxy.EntityManager.SystemConfiguration;
            var boDefaultNetwork = Proxy.EntityManager.GetEntity<IBONetwork>(cfg.DefaultNetwork);
            if (boDefaultNetwork != null)
            {
                items.Add(new DefaultNetworkBrowserItem(Workspace, Presenter, boDefaultNetwork));
            }

            return items;
        }

        /// <summary>
        /// After the base fills the query, each PTZ source gets one more request for its
        /// ExternalSystemType field.
        /// </summary>
        protected override void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query)
        {
            base.PopulatePrefetchQuery(entities, query);
            foreach (IBOEntity entity in entities)
            {
                if (entity.Type == EntityType.PtzSource)
                {
                    query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.ExternalSystemType);
                }
            }
        }
    }
}
