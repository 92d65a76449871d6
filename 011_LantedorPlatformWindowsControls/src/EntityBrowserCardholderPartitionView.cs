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
	using Lantedor.Synergis.Common.Interfaces;

	/// <summary>
	/// This is a special view used in Synergis to keep the behaviors tied to that view alone in this assembly.
	/// </summary>
	public sealed class EntityBrowserCardholderPartitionView : EntityBrowserPartitionView
	{
		/// <summary>
		/// The entity types that the user can select
		/// </summary>
		private readonly IEntityTypeCollection m_SelectableEntityTypes = new EntityTypeCollection
		{
			{ EntityType.Cardholder },
			{ EntityType.AccessScheduleGroup },
			{ EntityType.Credential }
		};

        /// <summary>
        /// The default entity types to display.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection
		{
            { EntityType.SystemConfiguration },
            { EntityType.Partition },
            { EntityType.Cardholder },
            { EntityType.AccessScheduleGroup },
            { EntityType.Credential }
        };

        /// <summary>
        /// Create a browser item depending on his entitytype.
        /// </summary>
        /// <param name="entity">Entity.</param>
        /// <returns>BrowserItem.</returns>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
		{
			switch (entity.Type)
			{
				case EntityType.Partition: return new CardholderViewPartitionItem(Workspace, Presenter, entity as IBOPartition);
				default: return base.CreateBrowserItem(entity);
			}
		}

		/// <summary>
		/// See base class for documentation.
		/// </summary>
		public override bool IsSelectable(BrowserItem item)
		{
			if (m_SelectableEntityTypes.Contains(item.Type))
				return true;

			return base.IsSelectable(item);
		}
		
		/// <summary>
		/// Makes the filtered entity types selectable before refreshing.
		/// </summary>
		public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
		{
			foreach (var item in filter.EntityTypes)
			{
				if (!m_SelectableEntityTypes.Contains(item))
				{
					m_SelectableEntityTypes.Add(item);
				}
			}

			return base.Refresh(filter, callback, state);
		}

		/// <summary>
		/// This create a browser item to represent the system configuration.
		/// </summary>
		/// <returns>The browser item for system configuration.</returns>
		protected override List<BrowserItem> CreateRootItems()
		{
			List<BrowserItem> rootItems = new List<BrowserItem>();
			IBOSystemConfiguration systemConfig = Proxy.EntityManager.SystemConfiguration;
            if (systemConfig != null)
                rootItems.Add(new CardholderViewSystemConfigPartitionBrowserItem(Workspace, Presenter, systemConfig));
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
		/// Handles partitions by adding cardholders that are part partition
		/// even if they belong to another partitionless acess schdeule group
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
						List<Guid> parents = new List<Guid>(entity.Parents);
						List<Guid> partitions = new List<Guid>(entity.Partitions);

						// Remove guids of partitions we already have from parents
						foreach (Guid parentGuid in parents)
						{
							IBOEntity parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid, EntityType.AccessScheduleGroup, ValidFlags.Partition);

							if (parentEntity != null)
							{
								foreach (Guid partitionGuid in parentEntity.Partitions)
								{
									if (partitions.Contains(partitionGuid))
										partitions.Remove(partitionGuid);
								}
							}
						}

						parents.AddRange(partitions);

						return parents;
					}
                case EntityType.Credential:
                    {
						// Partitions of the cardholders associated to the credential
                        List<Guid> toRet = new List<Guid>();
                        //get parents
                        IBOCredential cred = entity as IBOCredential;
                        if (cred != null && cred.Cardholder != Guid.Empty)
                            toRet.Add(cred.Cardholder);

						List<Guid> partitions = new List<Guid>(entity.Partitions);

						// Remove guids of partitions we already have from parents
						foreach (Guid parentGuid in toRet)
						{
							IBOEntity parentEntity = Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid, EntityType.Cardholder, ValidFlags.Partition);

							if (parentEntity != null)
							{
								foreach (Guid partitionGuid in parentEntity.Partitions)
								{
									if (partitions.Contains(partitionGuid))
										partitions.Remove(partitionGuid);
								}
							}
						}
						toRet.AddRange(partitions);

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
                    query.AddQuery(credential.Cardholder, EntityType.Cardholder, ValidFlags.Simple | ValidFlags.BaseLight | ValidFlags.EntityProperties | ValidFlags.Children | ValidFlags.Parents | ValidFlags.Partition | ValidFlags.Resources);
                }
                // new test to prefetch partitions for these entity types (EntityType.Cardholder || EntityType.AccessGroupSchedule) || (EntityType.Credential && cardholder parent exists)
                if (activeEntity.Type == EntityType.Cardholder || activeEntity.Type == EntityType.AccessScheduleGroup)
                {
                    foreach (Guid parentActivityPermissionGuid in activeEntity.Parents)
                        query.AddQuery(parentActivityPermissionGuid, EntityType.AccessScheduleGroup, ValidFlags.Simple | ValidFlags.BaseLight | ValidFlags.EntityProperties | ValidFlags.Children | ValidFlags.Parents | ValidFlags.Partition);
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
                                    partitionQuery.AddQuery(parentActivityPermissionGuid, EntityType.AccessScheduleGroup, ValidFlags.Simple | ValidFlags.BaseLight | ValidFlags.EntityProperties | ValidFlags.Children | ValidFlags.Parents | ValidFlags.Partition);
                            }
                        }
                    }

                    if (partitionQuery.QueryData.Count <= 0)
                        break;

                    entityList = Proxy.EntityManager.ExecuteEntityQuery(partitionQuery).Results;
                }
            }
        }
    }
}
