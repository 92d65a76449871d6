/*
 * Shows partitions and roles as a browsable tree, with entity types limited to partition root,
 * partition and role. Root items come from the system configuration, plus the system partition
 * when ShowSystemPartition is set. Partition and role entities get role-view items, and expanding
 * a role lists its network children. GetParents places other entities under an interface module, a
 * network parent or their own partitions. PrefetchDependencies loads related data in three batched
 * queries, each built from the results of the one before. Refresh() reuses the filter that the
 * overridden Refresh stored last.
 */
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Platform.Windows.Controls
{
	public class EntityBrowserRolePartitionView : EntityBrowserPartitionMembersView
	{
		/// <summary>
		/// Built and initialized with this view in the constructor, and returned as ExpansionSite.
		/// </summary>
		private readonly EntityBrowserRefreshControl m_ctlExpansion;

		public override IEntityTypeCollection DefaultEntityTypes
		{
			get
			{
				// Each read builds a new collection, so a caller that changes it does not alter
				// later reads.
				return new EntityTypeCollection
				{
					{
						EntityType.PartitionRoot,
						Array.Empty<byte>()
					},
					{
						EntityType.Partition,
						Array.Empty<byte>()
					},
					{
						EntityType.Role,
						Array.Empty<byte>()
					}
				};
			}
		}

		public override System.Windows.Controls.UserControl ExpansionSite
		{
			get
			{
				return m_ctlExpansion;
			}
		}

		public EntityBrowserFilter Filter
		{
			get;
			protected set;
		}

		/// <summary>
		/// Starts as an empty list in the constructor; outside code can only change its contents,
		/// never swap the list.
		/// </summary>
		public List<Guid> SpecificRoles
		{
			get;
			private set;
		}

		protected override bool CanExpandOnlyPartitions
		{
			get
			{
				return false;
			}
		}

		public EntityBrowserRolePartitionView() : base()
		{
			m_ctlExpansion = new EntityBrowserRefreshControl();
			m_ctlExpansion.Initialize(this);
			SpecificRoles = new List<System.Guid>();
		}

		/// <summary>
		/// Rebuilds the item list from the query's GUIDs, skipping any GUID with no cached entity
		/// or no created item; StopRefresh runs even when the list is empty.
		/// </summary>
		protected override void OnQueryCompleted(IList<System.Guid> lst)
		{
			ClearItems();
			foreach (Guid entityGuid in lst)
			{
				IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
				if (entity != null)
				{
					BrowserItem item = CreateBrowserItem(entity);
					if (item != null)
					{
						AddItem(item);
					}
				}
			}
			StopRefresh();
		}

		/// <summary>
		/// Partitions and roles get role-view items; every other type falls back to the base item.
		/// </summary>
		public override BrowserItem CreateBrowserItem(IBOEntity entity)
		{
			if (entity.Type == EntityType.Partition)
			{
				return new RoleViewPartitionBrowserItem(Workspace, Presenter, entity);
			}
			if (entity.Type == EntityType.Role)
			{
				return new RoleViewBrowserItem(Workspace, Presenter, entity);
			}
			return base.CreateBrowserItem(entity);
		}

		/// <summary>
		/// Clears the presenter first, then reruns the last stored Filter with no callback.
		/// </summary>
		public void Refresh()
		{
			Presenter.Clear();
			Refresh(Filter, null, null);
		}

		public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
		{
			// Stores the filter so the parameterless Refresh can reuse it.
			Filter = filter;
			return base.Refresh(filter, callback, state);
		}

		/// <summary>
		/// The system configuration item comes first, then the system partition if requested and
		/// found; the result can be empty.
		/// </summary>
		protected override List<BrowserItem> CreateRootItems()
		{
			List<BrowserItem> rootItems = new List<BrowserItem>();
			IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
			if (systemConfiguration != null)
			{
				rootItems.Add(new RoleViewSystemConfigPartitionBrowserItem(Workspace, Presenter, systemConfiguration));
			}
			if (ShowSystemPartition)
			{
				IBOPartition systemPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.SystemPartition);
				if (systemPartition != null)
				{
					rootItems.Add(new RoleViewPartitionBrowserItem(Workspace, Presenter, systemPartition));
				}
			}
			return rootItems;
		}

		protected override List<System.Guid> GetChildren(IBOEntity entity)
		{
			if (entity.Type == EntityType.Role)
			{
				return entity.NetworkChildren;
			}
			return base.GetChildren(entity);
		}

		/// <summary>
		/// For entities other than partitions, roles and devices with an interface module, the
		/// result is the network parent, followed by the entity's partitions that the parent is not
		/// already in. Example: entity in partitions {A, B} under a parent in {A} gives [parent,
		/// B], so the entity is not listed twice under A.
		/// </summary>
		protected override List<System.Guid> GetParents(IBOEntity entity)
		{
			EntityType type = entity.Type;
			if (type == EntityType.Partition || type == EntityType.Role)
			{
				return base.GetParents(entity);
			}
			if (type == EntityType.Device)
			{
				IBODevice device = entity as IBODevice;
				if (device != null && device.InterfaceModule != Guid.Empty)
				{
					return new List<Guid>
					{
						device.InterfaceModule
					};
				}
			}
			List<Guid> parents = new List<Guid>
			{
				entity.NetworkParent
			};
			List<Guid> partitions = new List<Guid>(entity.Partitions);
			foreach (Guid parentGuid in parents)
			{
				// The parent is read with configuration data so its Partitions list can be
				// compared.
				IBOEntity parent = Proxy.EntityManager.GetEntity<IBOEntity>(parentGuid, EntityType.Source, ValidFlags.Configuration);
				if (parent != null)
				{
					using (IEnumerator<Guid> enumerator = parent.Partitions.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							Guid partition = enumerator.Current;
							if (partitions.Contains(partition))
							{
								partitions.Remove(partition);
							}
						}
					}
				}
			}
			parents.AddRange(partitions);
			return parents;
		}

		protected override void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query)
		{
			// Adds each entity's partition data to the prefetch; GetParents reads it through
			// entity.Partitions.
			base.PopulatePrefetchQuery(entities, query);
			foreach (IBOEntity entity in entities)
			{
				query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.Partitions);
			}
		}

		/// <summary>
		/// Three batches run in sequence. Batch 1 loads area members and cameras' encoder devices.
		/// Batch 2 looks those devices up and requests their names, together with video unit device
		/// names. Batch 3 loads unit children, or network parents for other types. A batch runs
		/// only if it has entries.
		/// </summary>
		protected override void PrefetchDependencies(List<IBOEntity> entities)
		{
			EntityGuidQuery entityGuidQuery = new EntityGuidQuery();
			using (List<IBOEntity>.Enumerator enumerator = entities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IBOEntity current = enumerator.Current;
					if (current.Type == EntityType.Area)
					{
						entityGuidQuery.AddQuery(current.EntityGuid, EntityType.Area, ValidFlags.Members);
					}
					else if (current is IBOCamera camera)
					{
                        entityGuidQuery.AddQuery(camera.VideoEncoderDevice, EntityType.Source, ValidFlags.Base);
                    }
                }
			}
			if (entityGuidQuery.QueryData.Count > 0)
			{
				Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
			}
			// A fresh query is needed because this pass reads the encoder devices that batch 1
			// just loaded.
			entityGuidQuery = new EntityGuidQuery();
			using (List<IBOEntity>.Enumerator enumerator = entities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
                    IBOEntity current = enumerator.Current;
                    if (current is IBOCamera camera)
                    {
						IBODevice device = Proxy.EntityManager.GetEntity<IBODevice>(camera.VideoEncoderDevice);
						if (device != null)
						{
							entityGuidQuery.AddQuery(device.EntityGuid, EntityType.Device, ValidFlags.Name);
						}
					}
					else if (current is IBOVideoUnit videoUnit)
					{
						using (List<Guid>.Enumerator deviceEnumerator = videoUnit.Devices.GetEnumerator())
						{
                            while (deviceEnumerator.MoveNext())
                            {
                                Guid deviceGuid = deviceEnumerator.Current;
                                entityGuidQuery.AddQuery(deviceGuid, EntityType.Device, ValidFlags.Name);
                            }
						}
					}
				}
			}
			if (entityGuidQuery.QueryData.Count > 0)
			{
				Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
			}
			entityGuidQuery = new EntityGuidQuery();
			using (List<IBOEntity>.Enumerator enumerator = entities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IBOEntity current = enumerator.Current;
					// Devices, partitions and roles get no third-batch query.
					switch (current.Type)
					{
					case EntityType.Device:
					case EntityType.Partition:
					case EntityType.Role:
						continue;
					}
					if (current is IBOUnit)
					{
						using (List<Guid>.Enumerator childEnumerator = current.NetworkChildren.GetEnumerator())
						{
						    while (childEnumerator.MoveNext())
						    {
						        Guid childGuid = childEnumerator.Current;
						        entityGuidQuery.AddQuery(childGuid, EntityType.Source, ValidFlags.Base);
						    }
						}
					}
					else
					{
						entityGuidQuery.AddQuery(current.NetworkParent, EntityType.Source, ValidFlags.Name | ValidFlags.ExtensionMetadata | ValidFlags.LogicalIdentifier | ValidFlags.NetworkParent);
					}
				}
			}
			if (entityGuidQuery.QueryData.Count > 0)
			{
				Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
			}
		}

		protected override bool UpdateItem(IBOEntity entity, EntityBrowserProvider.EntityUpdateInfo update)
		{
			// The base result is always what this method returns; the extra work only refreshes
			// displayed items.
			bool updated = base.UpdateItem(entity, update);
			// Only a change to a role's member list needs its items refreshed.
			if (entity != null && entity.Type == EntityType.Role && update.ValidFlags.HasFlag(ValidFlags.Members))
			{
				IList<BrowserItem> list;
				if (!TryGetValue(entity.EntityGuid, out list))
				{
					return updated;
				}
				// The loop runs over a copy, so changes that CompleteExpand or Update make to the
				// item lookup cannot break the enumeration.
				list = new List<BrowserItem>(list);
				using (IEnumerator<BrowserItem> enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						BrowserItem browserItem = enumerator.Current;
						if (browserItem.IsExpanded)
						{
							// When a filter is on, expanded items outside the search results are
							// left as they are.
							if (!IsFiltered || EntityBrowserPresenter.IsUnderSearchResult(browserItem))
							{
								browserItem.CompleteExpand();
							}
						}
						else
						{
							// A collapsed item has no children to rebuild, so its parent is asked
							// to update instead.
							browserItem.Parent?.Update();
						}
					}
					return updated;
				}
			}
			return updated;
		}
	}
}
