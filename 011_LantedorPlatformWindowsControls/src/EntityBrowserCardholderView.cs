namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Epsilon.Common.Interfaces;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Lantedor.Synergis.Common.Interfaces;

    /// <summary>
    /// Tree  Browser to display cradholders in a cardholder/credential/acessgrouprelation.
    /// </summary>
    public class EntityBrowserCardholderView : EntityBrowserHierarchicalView
    {
        /// <summary>
        /// The default entity types to display.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection
        {
            { EntityType.SystemConfiguration },
            { EntityType.Cardholder },
            { EntityType.AccessScheduleGroup },
            { EntityType.Credential },
        };

        /// <summary>
        /// Filter to show only the cardholder that can escort
        /// </summary>
        public bool? CanEscort { get; set; }

        /// <summary>
        /// Expands the specified types to include the appropriate hierarchy for this view.
        /// </summary>
        /// <param name="entityTypes">The entity types.</param>
        /// <returns>The expanded entity types.</returns>
        public override IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            IEntityTypeCollection expandedEntityTypes = base.ExpandEntityTypes(entityTypes);
            expandedEntityTypes.AddRange(new EntityTypeCollection() { { EntityType.SystemConfiguration } });
            return expandedEntityTypes;
        }

        #region Overrides

        /// <summary>
        /// This create a browser item to represent the system configuration.
        /// </summary>
        /// <returns>The browser item for system configuration.</returns>
        protected override List<BrowserItem> CreateRootItems()
        {
            List<BrowserItem> rootItems = new List<BrowserItem>();
            IBOSystemConfiguration systemConfig = Proxy.EntityManager.SystemConfiguration;
            if (systemConfig != null)
                rootItems.Add(new CardholderViewSystemConfigBrowserItem(Workspace, Presenter, systemConfig));
            return rootItems;
        }

        /// <summary>
        /// Get the children guids of a given entity
        /// Handles cardholders
        /// </summary>
        /// <param name="entity">Entity </param>
        /// <returns>List of entity guids.</returns>
        protected override List<Guid> GetChildren(IBOEntity entity)
        {
            IBOCardholder cardholder = entity as IBOCardholder;
            if (cardholder != null)
                return cardholder.Credentials;
            return base.GetChildren(entity);
        }

        /// <summary>
        /// Get the parent guids of a given entity
        /// Handles cardholders and credentials.
        /// </summary>
        /// <param name="entity">Entity </param>
        /// <returns>List of entity guids.</returns>
        protected override List<Guid> GetParents(IBOEntity entity)
        {
            switch (entity.Type)
            {
                case EntityType.Cardholder:
                case EntityType.AccessScheduleGroup:
                    {
                        List<Guid> toRet = new List<Guid>(entity.Parents);
                        if (toRet.Count == 0)
                            toRet.Add(Guids.SystemConfiguration);
                        return toRet;
                    }
                case EntityType.Credential:
                    {
                        List<Guid> toRet = new List<Guid>();
                        //get parents
                        IBOCredential cred = entity as IBOCredential;
                        if (cred != null && cred.Cardholder != Guid.Empty)
                            toRet.Add(cred.Cardholder);
                        if (toRet.Count == 0)
                            toRet.Add(Guids.SystemConfiguration);
                        return toRet;
                    }

                default:
                    return base.GetParents(entity);
            }
        }

        /// <summary>
        /// Prefetch entities to avoid issue with displaying parents of cardholders
        /// </summary>
        /// <param name="entities"></param>
        protected override void PrefetchDependencies(List<IBOEntity> entities)
        {
            EntityGuidQuery query = new EntityGuidQuery();
            foreach (IBOEntity activeEntity in entities)
            {
                IBOCardholder cardholder = activeEntity as IBOCardholder;
                if (cardholder != null)
                {
                    foreach (Guid credentialGuid in cardholder.Credentials)
                        query.AddQuery(credentialGuid, EntityType.Credential, ValidFlags.Partition | ValidFlags.BaseLight | ValidFlags.EntityProperties | ValidFlags.Children | ValidFlags.Parents | ValidFlags.Simple);
                }
                IBOCredential credential = activeEntity as IBOCredential;
                if (credential != null && credential.Cardholder != Guid.Empty)
                {
                    query.AddQuery(credential.Cardholder, EntityType.Cardholder, ValidFlags.Simple | ValidFlags.BaseLight | ValidFlags.EntityProperties | ValidFlags.Children | ValidFlags.Parents | ValidFlags.Resources);
                }
                // new test to prefetch partitions for these entity types (EntityType.Cardholder || EntityType.AccessGroupSchedule) || (EntityType.Credential && cardholder parent exists)
                if (activeEntity.Type == EntityType.Cardholder || activeEntity.Type == EntityType.AccessScheduleGroup)
                {
                    foreach (Guid parentActivityPermissionGuid in activeEntity.Parents)
                        query.AddQuery(parentActivityPermissionGuid, EntityType.AccessScheduleGroup, ValidFlags.Simple | ValidFlags.BaseLight | ValidFlags.EntityProperties | ValidFlags.Children | ValidFlags.Parents);
                }
            }
            if (query.QueryData.Count > 0)
            {

                WFEntityQueryResult results = Proxy.EntityManager.ExecuteEntityQuery(query);

                List<Guid> entityList = new List<Guid>(results.Results);

                // Now get the partitons for possible cardholders
                while (entityList.Count != 0)
                {
                    EntityGuidQuery partitionQuery = new EntityGuidQuery();

                    foreach (Guid entityGuid in entityList)
                    {
                        IBOEntity targetEntity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);

                        if (targetEntity != null)
                        {
                            if (targetEntity.Type == EntityType.Cardholder || targetEntity.Type == EntityType.AccessScheduleGroup)
                            {
                                foreach (Guid parentActivityPermissionGuid in targetEntity.Parents)
                                    partitionQuery.AddQuery(parentActivityPermissionGuid, EntityType.AccessScheduleGroup, ValidFlags.Simple | ValidFlags.BaseLight | ValidFlags.EntityProperties | ValidFlags.Children | ValidFlags.Parents);
                            }
                        }
                    }

                    if (partitionQuery.QueryData.Count <= 0)
                        break;

                    WFEntityQueryResult partitionResults = Proxy.EntityManager.ExecuteEntityQuery(partitionQuery);

                    entityList = partitionResults.Results;
                }
            }
        }

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="entity">The item.</param>
        /// <param name="update">The update data.</param>
        /// <returns>Returns True if user did ask to update, false if the entity was not updated.</returns>
        protected override bool UpdateItem(IBOEntity entity, EntityUpdateInfo update)
        {
            bool updatedUI = base.UpdateItem(entity, update);

            if (update.ValidFlags.HasFlag(ValidFlags.ParentsChanged) || (update.ValidFlags.HasFlag(ValidFlags.ChildrenChanged) && entity.Type == EntityType.Credential))
            {
                var parents = GetParents(entity);

                // Find all expanded parents that are valid
                var validParents = new List<BrowserItem>();
                foreach (Guid parentGuid in parents)
                {
                    IList<BrowserItem> parentItems;
                    if (TryGetValue(parentGuid, out parentItems))
                    {
                        foreach (BrowserItem item in parentItems)
                        {
                            if (item.IsExpanded)
                            {
                                validParents.Add(item);
                            }
                        }
                    }
                }

                Dictionary<BrowserItem, BrowserItem> removeRelations = new Dictionary<BrowserItem, BrowserItem>();
                IList<BrowserItem> childItems;
                if (TryGetValue(entity.EntityGuid, out childItems))
                {
                    foreach (BrowserItem childItem in childItems)
                    {
                        BrowserItem oldParentItem = childItem.Parent;
                        if (oldParentItem != null)
                        {
                            // If a valid parent still has this child, no need to update
                            if (validParents.Contains(oldParentItem))
                            {
                                validParents.Remove(oldParentItem);
                            }
                            else if (oldParentItem.IsExpanded)
                            {
                                // This is an invalid item in the tree
                                removeRelations.Add(oldParentItem, childItem);
                            }
                        }
                    }
                }

                // Now add any missing relations
                foreach (BrowserItem parent in validParents)
                {
                    if (!parent.TryGetChild(entity.EntityGuid, out _))
                    {
                        BrowserItem browserItem = Presenter.Provider.CreateBrowserItem(entity);
                        parent.AddChild(browserItem);
                    }
                }

                // Remove any invalid items we've found;
                foreach (var kvp in removeRelations)
                {
                    kvp.Key.RemoveChild(kvp.Value);
                    OnRelationRemoved(kvp.Key);
                }
            }

            return updatedUI;
        }

        #endregion Overrides
    }
}
