/*
 * Shows a partition as a paged tree item. Page 1 starts with the child partitions, followed by one
 * page of root entities in this partition from an asynchronous query. The query uses the types
 * from the parent view, minus the excluded root types, and is limited to role types when roles are
 * shown. CanShowMore tells whether another page exists.
 */
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
	public class RoleViewPartitionBrowserItem : PageBrowserItem
	{
		/// <summary>
		/// Overridable so that a subclass can supply a different source of child partitions;
		/// returns an empty list when the entity is not a partition.
		/// </summary>
		protected virtual List<Guid> ChildPartitions
		{
			get
			{
				List<Guid> result = new List<Guid>();
				IBOPartition partition = m_boEntity as IBOPartition;
				if (partition != null)
				{
					result = partition.ChildPartitions;
				}
				return result;
			}
		}

		public override bool IsPartition
		{
			get
			{
				return true;
			}
		}

		public RoleViewPartitionBrowserItem(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity partition) : base(workspace, presenter, partition)
		{
		}

		protected override IEnumerator<IContinuation> QueryCurrentPageAsync()
		{
			yield return WorkerThreadContinuation.Switch(ExpandThread);

			List<Guid> entityGuids = new List<Guid>();
			if (m_boEntity == null)
			{
				yield return new CallFlowReturn(entityGuids);
			}
			// Child partitions are added only on page 1, so later pages do not repeat them.
			if (CurrentPage == 1)
			{
				foreach (Guid childPartition in ChildPartitions)
				{
					entityGuids.Add(childPartition);
				}
			}
			IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(Guid);
			if (partition == null)
			{
				yield return new CallFlowReturn(entityGuids);
			}
			EntityBrowserPartitionMembersView parent = Presenter.Provider as EntityBrowserPartitionMembersView;
			RoleRootEntitiesPageQuery query = new RoleRootEntitiesPageQuery();
			query.SpecificPartition = Guid;
			query.EntityTypes.AddRange(parent.PartitionChildrenEntityTypes);
			using (IEnumerator<EntityType> enumerator = EntityBrowserRoleView.ExcludedRootEntityTypes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					EntityType excludedType = enumerator.Current;
					query.EntityTypes.Remove(excludedType);
				}
			}
			query.ValidFlag = ValidFlags.Base;
			query.PageSize = PageSize;
			query.Page = CurrentPage;
			// Role types narrow the query only when the presenter displays roles.
			if (Presenter.EntityTypes.Contains(EntityType.Role))
			{
				query.RoleTypes.AddRange(parent.GetExternalSystemTypes());
			}
			AsyncContinuation continuation = new AsyncContinuation();
			base.Proxy.EntityManager.BeginEntityQuery(query, continuation.Callback, null);
			// Resumes once the query callback fires, then moves to the dispatcher before reading
			// the result.
			yield return continuation;
			yield return DispatcherContinuation.Switch(Dispatcher);
			WFEntityQueryResult result = Proxy.EntityManager.EndEntityQuery(continuation.CallbackValue);
			if (result != null && result.Results.Count > 0)
			{
				using (IEnumerator<Guid> enumerator = result.Results.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Guid entityGuid = enumerator.Current;
						// The partition itself is left out of its own children.
						if (entityGuid != Guid)
						{
							entityGuids.Add(entityGuid);
						}
					}
				}
			}
			// More results than the page size means another page exists. Example: PageSize 50 and
			// 51 results gives CanShowMore true.
			CanShowMore = (result != null && result.Results.Count > PageSize);
			yield return new CallFlowReturn(entityGuids);
		}
	}
}
