using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Routables.Events;
using IAsyncResult = System.IAsyncResult;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Entity browser role view used for configuring roles.
    /// </summary>
    public class EntityBrowserRoleView : EntityBrowserHierarchicalView
    {
        // internal
        private readonly EntityBrowserRefreshControl m_ctlExpansion;
        public static readonly IEntityTypeCollection ExcludedRootEntityTypes = new EntityTypeCollection
        {
            {EntityType.Device},
            {EntityType.SystemConfiguration},
            {EntityType.Partition},
            {EntityType.RecurrentEvent}
        };
        private static readonly IEntityTypeCollection s_rolesEntityTypes = new EntityTypeCollection
        {
            {EntityType.Partition},
            {EntityType.Role}
        };
        private static readonly IEntityTypeCollection s_subRoleEntityTypes = new EntityTypeCollection
        {
            {EntityType.Card},
            {EntityType.Credential},
            {EntityType.AccessPoint},
            {EntityType.Door},
            {EntityType.Floor},
            {EntityType.FloorAccessZone},
            {EntityType.Level},
            {EntityType.RecurrentEvent},
        };
        // internal

        /// <summary>
        ///  Gets the default entity types.
        /// </summary>
        /// <value>
        /// The default entity types.
        /// </value>
        public override IEntityTypeCollection DefaultEntityTypes
        {
            get { return s_rolesEntityTypes; }
        }

        /// <summary>
        ///  Gets the expansion UI site.
        /// </summary>
        /// <value>
        /// The expansion site.
        /// </value>
        public override UserControl ExpansionSite
        {
            get { return m_ctlExpansion; }
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public EntityBrowserFilter Filter { get; protected set; }

        /// <summary>
        /// Gets or sets a list of roles ID limiting the list to specific roles.
        /// </summary>
        public List<Guid> SpecificRoles { get; private set; }

        /// <summary>
        ///  Gets a value indicating whether this instance supports drag and drop.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance supports drag drop; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsDragDrop
        {
            get { return false; }
        }

        /// <summary>
        /// Role view constructor.
        /// </summary>
        public EntityBrowserRoleView()
        {
            m_ctlExpansion = new EntityBrowserRefreshControl();
            m_ctlExpansion.Initialize(this);

            SpecificRoles = new List<Guid>();
        }

        /// <summary>
        /// Called when proxy entity was added.
        /// </summary>
        /// <param name="e">The <see cref="EntityAddedEventArgs"/> instance containing the event data.</param>
        protected override void OnProxyEntityAdded(EntityAddedEventArgs e)
        {
            base.OnProxyEntityAdded(e);

            if (Proxy != null && Items.Any())
            {
                var newNodes = new List<KeyValuePair<Guid, Guid>>();

                foreach (EventInsertData eventData in e.Updates)
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(eventData.EntityGuid);
                    if (entity != null && entity.Type == EntityType.Role && CanInsertEntity(entity))
                    {
                        newNodes.Add(new KeyValuePair<Guid, Guid>(entity.EntityGuid, Guids.SystemConfiguration));
                    }
                }

                if (newNodes.Count > 0)
                {
                    InsertItems(newNodes);
                }
            }
        }

        /// <summary>
        /// Called when the query has completed.
        /// </summary>
        /// <param name="lst">The list containing entity guids.</param>
        protected override void OnQueryCompleted(IList<Guid> lst)
        {
            ClearItems();

            foreach (Guid guid in lst)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                if (entity != null)
                {
                    BrowserItem item = CreateBrowserItem(entity);
                    if (item != null)
                        AddItem(item);
                }
            }

            StopRefresh();
        }

        /// <summary>
        /// Expands the list of entity types to fetch.
        /// </summary>
        /// <param name="entityTypes">The entity types.</param>
        public override IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            IEntityTypeCollection expandedEntityTypes = new EntityTypeCollection(entityTypes);
            IEntityTypeCollection expandedEntities = new EntityTypeCollection {EntityType.Partition};
            expandedEntityTypes.AddRange(expandedEntities);
            return expandedEntityTypes;
        }

        /// <summary>
        /// Creates a BrowserItem for the corresponding IBOEntity.
        /// </summary>
        /// <param name="entity">Entity</param>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            if (entity.Type == EntityType.Role)
                return new RoleViewBrowserItem(Workspace, Presenter, entity);

            return base.CreateBrowserItem(entity);
        }

        /// <summary>
        /// Determines whether the specified item is selectable.
        /// </summary>
        public override bool IsSelectable(BrowserItem item)
        {
            return s_subRoleEntityTypes.Contains(item.Type) || s_rolesEntityTypes.Contains(item.Type) || base.IsSelectable(item);
        }

        /// <summary>
        /// Refresh the tree from scratch.
        /// </summary>
        public void Refresh()
        {
            Presenter.Clear();
            Refresh(Filter, null, null);
        }

        /// <summary>
        /// Begins an Async Entity tree refresh operation.
        /// </summary>
        /// <param name="filter">Tree items filter</param>
        /// <param name="callback">Async callback</param>
        /// <param name="state">Optional state object</param>
        /// <returns>Async Result</returns>
        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, Object state)
        {
            Filter = filter;
            return base.Refresh(filter, callback, state);
        }

        /// <summary>
        /// Creates root items to add as Top Level Node of the browser.
        /// </summary>
        protected override List<BrowserItem> CreateRootItems()
        {
            var result = new List<BrowserItem>();

            IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                result.Add(new RoleViewSystemConfigBrowserItem(Workspace, Presenter, systemConfiguration));
            }

            return result;
        }

        /// <summary>
        /// Gets the Parents for a given entity. Subclasses should override that method to include level display. 
        /// </summary>
        /// <param name="entity">The entity guid.</param>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            if (entity.Type == EntityType.Role) return new List<Guid> { Guids.SystemConfiguration };
            return new List<Guid> { entity.NetworkParent };
        }

        /// <summary>
        /// Populates the prefetch query for each entity.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="query">The query.</param>
        protected override void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query)
        {
            base.PopulatePrefetchQuery(entities, query);
            foreach (IBOEntity entity in entities)
            {
                query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.OccupancyCounterOfUnitBe);
            }
        }

        /// <summary>
        /// Prefetches browser item information using a query.
        /// </summary>
        /// <param name="entities">List of entities</param>
        protected override void PrefetchDependencies(List<IBOEntity> entities)
        {
            var query = new EntityGuidQuery();
            foreach (IBOEntity entity in entities)
            {
                if (entity.Type == EntityType.AccessPoint)
                {
                    query.AddQuery(entity.EntityGuid, EntityType.AccessPoint, ValidFlags.DisplayNameOfBe);
                    continue;
                }

                var camera = entity as IBOCamera;
                if (camera != null)
                {
                    query.AddQuery(camera.VideoEncoderDevice, EntityType.None, ValidFlags.Valid);
                }
            }

            if (query.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(query);
            }

            query = new EntityGuidQuery();
            foreach (IBOEntity entity in entities)
            {
                var camera = entity as IBOCamera;
                if (camera != null)
                {
                    IBODevice encoderDevice = Proxy.EntityManager.GetEntity<IBODevice>(camera.VideoEncoderDevice);
                    if (encoderDevice != null)
                    {
                        query.AddQuery(encoderDevice.EntityGuid, EntityType.Device, ValidFlags.DevicesOfUnitBe);
                    }
                    continue;
                }

                var videoUnit = entity as IBOVideoUnit;
                if (videoUnit != null)
                {
                    foreach (Guid guid in videoUnit.Devices)
                    {
                        query.AddQuery(guid, EntityType.Device, ValidFlags.DevicesOfUnitBe);
                    }
                }
            }

            if (query.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(query);
            }

            query = new EntityGuidQuery();
            foreach (IBOEntity entity in entities)
            {
                switch (entity.Type)
                {
                    case EntityType.Device:
                    case EntityType.SystemConfiguration:
                    case EntityType.Role:
                        continue;
                    default:
                        {
                            var unit = entity as IBOUnit;
                            if (unit != null)
                            {
                                foreach (var child in unit.NetworkChildren)
                                {
                                    query.AddQuery(child, EntityType.None, ValidFlags.Valid);
                                }
                                continue;
                            }
                            query.AddQuery(entity.NetworkParent, EntityType.None, ValidFlags.GisLocationOfBe | ValidFlags.NetworkChildrenOfBe | ValidFlags.DevicesOfUnitBe | ValidFlags.PartitionsOfBe);
                            break;
                        }
                }
            }
            if (query.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(query);
            }
        }

        /// <summary>
        /// Called when it is time to update an item.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="update">The update.</param>
        protected override bool UpdateItem(IBOEntity entity, EntityBrowserProvider.EntityUpdateInfo update)
        {
            bool result = base.UpdateItem(entity, update);

            if (update.ValidFlags.HasFlag(ValidFlags.DisplayNameOfBe))
            {
                IList<BrowserItem> items;
                if (!TryGetValue(entity.EntityGuid, out items)) return result;
                items = new List<BrowserItem>(items);

                foreach (BrowserItem item in items)
                {
                    if (item.IsExpanded)
                    {
                        if (IsFiltered == false || EntityBrowserPresenter.IsUnderSearchResult(item))
                            item.CompleteExpand();
                    }
                    else
                    {
                        item.Parent?.Update();
                    }
                }
            }

            return result;
        }
    }
}
