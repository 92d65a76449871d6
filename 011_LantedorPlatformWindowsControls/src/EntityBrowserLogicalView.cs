using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Platform.Windows.Data;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents an Entity Browser view that shows its items in a logical hierarchy, according to their entity types.
    /// </summary>
    public class EntityBrowserLogicalView : EntityBrowserPrivilegedView
    {
        /// <summary>
        /// Gets the default Entity Types for the <see cref="EntityBrowserLogicalView"/>.
        /// </summary>
        /// <value>
        /// An <see cref="IEntityTypeCollection"/> of the Entity Types to populate the view by default.
        /// </value>
        public override IEntityTypeCollection DefaultEntityTypes
        {
            get
            {
                EntityTypeCollection entityTypes = new EntityTypeCollection(GlobalTypes.HierarchichalEntityTypes);
                entityTypes.Remove(EntityType.GeoTask);
                entityTypes.Add(EntityType.GeoTask, 4);

                return entityTypes;
            }
        }

        /// <summary>
        /// Occurs when the query is sent to the database, allowing you to handle additional query parameters before it is sent.
        /// </summary>
        /// <param name="query">An <see cref="EntityPageQuery"/> that you can modify before the query is launched.</param>
        public override void OnBeforeSearchQueryLaunched(EntityPageQuery query)
        {
            base.OnBeforeSearchQueryLaunched(query);

            if (query.EntityTypes.Contains(EntityType.GeoTask))
            {
                query.EntityTypes.ClearSubtypes(EntityType.GeoTask);
                query.EntityTypes.Add(EntityType.GeoTask, 4);
            }
        }

        /// <summary>
        /// Occurs when entities are added, inserting them in the logical hierarchy.
        /// </summary>
        /// <param name="e">The <see cref="EntityAddedEventArgs"/> instance containing the event data.</param>
        protected override void OnProxyEntityAdded(EntityAddedEventArgs e)
        {
            base.OnProxyEntityAdded(e);

            if (Proxy != null && e.IsLocalUpdate && Items.Any())
            {
                List<KeyValuePair<Guid, Guid>> parentLists = new List<KeyValuePair<Guid, Guid>>();

                foreach (Synergis.Routables.Events.EventInsertData eventInsertData in e.Updates)
                {
                    if (GlobalTypes.HierarchichalEntityTypes.Contains(eventInsertData.EntityType))
                    {
                        if (EntityTypes.Contains(eventInsertData.EntityType))
                        {
                            Guid guid = eventInsertData.EntityGuid;
                            IBOEntity desiredEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                            if (desiredEntity != null)
                            {
                                if (!desiredEntity.HiddenFromUI)
                                {
                                    if (desiredEntity.HierarchicalParents.Count == 0)
                                    {
                                        IBOSystemConfiguration systemConfig = Proxy.EntityManager.SystemConfiguration;
                                        if (systemConfig != null)
                                        {
                                            List<Guid> systemChildren = systemConfig.HierarchicalChildren;
                                            if (systemChildren != null && systemChildren.Contains(guid))
                                            {
                                                parentLists.Add(new KeyValuePair<Guid, Guid>(guid, Guids.SystemConfiguration));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (Guid parentGuid in desiredEntity.HierarchicalParents)
                                        {
                                            parentLists.Add(new KeyValuePair<Guid, Guid>(guid, parentGuid));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (parentLists.Count > 0)
                {
                    InsertItems(parentLists);
                }
            }
        }

        /// <summary>
        /// Expands the specified entity type into the subtypes handled by the browser view.
        /// </summary>
        /// <param name="entityTypes">The <see cref="IEntityTypeCollection"/> to expand.</param>
        /// <returns>An expanded <see cref="IEntityTypeCollection"/> that contains the entity subtypes that are handled by the browser view.</returns>
        public override IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            var collection = base.ExpandEntityTypes(entityTypes);
            collection.AddRange(new EntityTypeCollection
            {
                EntityType.SystemConfiguration,
                EntityType.Area
            });

            return collection;
        }

        /// <summary>
        /// Creates the root item for the view.
        /// </summary>
        protected override List<BrowserItem> CreateRootItems()
        {
            // The root is always the System Configuration
            List<BrowserItem> result = new List<BrowserItem>();
            if (Proxy.EntityManager.SystemConfiguration != null)
            {
                result.Add(new SystemConfigurationBrowserItem(Workspace, Presenter, Proxy.EntityManager.SystemConfiguration));
            }
            return result;
        }

        /// <summary>
        /// Gets the parents related to the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The the parents related to the specified entity as a list of <see cref="Guid"/></returns>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            var entityParents = base.GetParents(entity);

            if (entity is IBOAccessPoint bOAccessPoint)
            {
                if (bOAccessPoint.ParentAccessPointType == EntityType.Elevator)
                {
                    entityParents.Add(bOAccessPoint.Elevator);
                }
            }

            return entityParents;
        }

        /// <summary>
        /// Continues to populate an already populated unified query until a maximum number of results is reached
        /// </summary>
        /// <param name="entities">The new query results</param>
        /// <param name="query">A <see cref="EntityGuidQuery"/> containing the results partially populated</param>
        protected override void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query)
        {
            base.PopulatePrefetchQuery(entities, query);

            foreach (IBOEntity entity in entities)
            {
                if (entity.Type == EntityType.Area)
                {
                    query.AddQuery(entity.EntityGuid, entity.Type, Synergis.Common.Enumerations.ValidFlags.Full);
                }

                if (entity.Type == EntityType.Camera)
                {
                    query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.Extended);
                }
            }
        }

        /// <summary>
        /// Completes the prefetching operation by prefetching the entities related to the ones already prefetched
        /// </summary>
        /// <param name="entities">The entities already prefetched</param>
        protected override void PrefetchDependencies(List<IBOEntity> entities)
        {
            var lastQueryResult = entities.Select(entity => entity.EntityGuid).ToList();
            while (lastQueryResult.Count != 0)
            {
                var result = new EntityGuidQuery();
                foreach (var entityGuid in lastQueryResult)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                    if (entity == null)
                    {
                        continue;
                    }

                    foreach (var parent in entity.HierarchicalParents)
                    {
                        var parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(parent);
                        if (parentEntity == null)
                        {
                            continue;
                        }
                        result.AddQuery(parentEntity.EntityGuid, parentEntity.Type, ValidFlags.PrivilegesSatisfied | ValidFlags.Hierarchy | ValidFlags.Attributes);
                    }
                }
                if (result.QueryData.Count == 0)
                {
                    break;
                }
                var queryResult = Proxy.EntityManager.ExecuteEntityQuery(result);
                lastQueryResult = queryResult.Results;
            }
        }
    }
}
