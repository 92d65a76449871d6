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
		private readonly EntityBrowserRefreshControl m_ctlExpansion;

		public override IEntityTypeCollection DefaultEntityTypes
		{
			get
			{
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

		public void Refresh()
		{
			Presenter.Clear();
			Refresh(Filter, null, null);
		}

		public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
		{
			Filter = filter;
			IAsyncResult result = base.Refresh(filter, callback, state);
			return result;
		}

		protected override List<BrowserItem> CreateRootItems()
		{
			List<BrowserItem> list = new List<BrowserItem>();
			IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
			if (systemConfiguration != null)
			{
				list.Add(new RoleViewSystemConfigPartitionBrowserItem(Workspace, Presenter, systemConfiguration));
			}
			if (ShowSystemPartition)
			{
				IBOPartition entity = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.SystemPartition);
				if (entity != null)
				{
					list.Add(new RoleViewPartitionBrowserItem(Workspace, Presenter, entity));
				}
			}
			return list;
		}

		protected override List<System.Guid> GetChildren(IBOEntity entity)
		{
			if (entity.Type == EntityType.Role)
			{
				return entity.NetworkChildren;
			}
			return base.GetChildren(entity);
		}

		protected override List<System.Guid> GetParents(IBOEntity entity)
		{
			EntityType type = entity.Type;
			if (type == EntityType.Partition || type == EntityType.Role)
			{
				return base.GetParents(entity);
			}
			if (type == EntityType.Device)
			{
				IBODevice iBODevice = entity as IBODevice;
				if (iBODevice != null && iBODevice.InterfaceModule != Guid.Empty)
				{
					return new List<Guid>
					{
						iBODevice.InterfaceModule
					};
				}
			}
			List<Guid> list = new List<Guid>
			{
				entity.NetworkParent
			};
			List<Guid> list2 = new List<Guid>(entity.Partitions);
			foreach (Guid entityGuid in list)
			{
				IBOEntity entity2 = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid, EntityType.Source, ValidFlags.Configuration);
				if (entity2 != null)
				{
					using (IEnumerator<Guid> enumerator2 = entity2.Partitions.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							Guid item = enumerator2.Current;
							if (list2.Contains(item))
							{
								list2.Remove(item);
							}
						}
					}
				}
			}
			list.AddRange(list2);
			return list;
		}

		protected override void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query)
		{
			base.PopulatePrefetchQuery(entities, query);
			foreach (IBOEntity entity in entities)
			{
				query.AddQuery(entity.EntityGuid, entity.Type, ValidFlags.Partitions);
			}
		}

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
			entityGuidQuery = new EntityGuidQuery();
			using (List<IBOEntity>.Enumerator enumerator = entities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
                    IBOEntity current2 = enumerator.Current;
                    if (current2 is IBOCamera camera)
                    {
						IBODevice entity = Proxy.EntityManager.GetEntity<IBODevice>(camera.VideoEncoderDevice);
						if (entity != null)
						{
							entityGuidQuery.AddQuery(entity.EntityGuid, EntityType.Device, ValidFlags.Name);
						}
					}
					else if (current2 is IBOVideoUnit iBOVideoUnit)
					{
						using (List<Guid>.Enumerator enumerator2 = iBOVideoUnit.Devices.GetEnumerator())
						{
                            while (enumerator2.MoveNext())
                            {
                                Guid entityGuid = enumerator2.Current;
                                entityGuidQuery.AddQuery(entityGuid, EntityType.Device, ValidFlags.Name);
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
					switch (current.Type)
					{
					case EntityType.Device:
					case EntityType.Partition:
					case EntityType.Role:
						continue;
					}
					if (current is IBOUnit)
					{
						using (List<Guid>.Enumerator enumerator2 = current.NetworkChildren.GetEnumerator())
						{
						    while (enumerator2.MoveNext())
						    {
						        Guid entityGuid2 = enumerator2.Current;
						        entityGuidQuery.AddQuery(entityGuid2, EntityType.Source, ValidFlags.Base);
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
			bool flag = base.UpdateItem(entity, update);
			if (entity != null && entity.Type == EntityType.Role && update.ValidFlags.HasFlag(ValidFlags.Members))
			{
				IList<BrowserItem> list;
				if (!TryGetValue(entity.EntityGuid, out list))
				{
					return flag;
				}
				list = new List<BrowserItem>(list);
				using (IEnumerator<BrowserItem> enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						BrowserItem browserItem = enumerator.Current;
						if (browserItem.IsExpanded)
						{
							if (!IsFiltered || EntityBrowserPresenter.IsUnderSearchResult(browserItem))
							{
								browserItem.CompleteExpand();
							}
						}
						else
						{
							browserItem.Parent?.Update();
						}
					}
					return flag;
				}
			}
			return flag;
		}
	}
}
