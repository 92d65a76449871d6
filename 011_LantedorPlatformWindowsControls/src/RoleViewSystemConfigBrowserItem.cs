/*
 * Lists roles under the system configuration item, one page at a time. When the provider is an
 * EntityBrowserRoleView with SpecificRoles, those roles are shown as they are, with no query.
 * Otherwise the query groups root entities by the external system types of RoleTypes, or, when
 * RoleTypes is empty, pages through all roles that are not deleted. Any other provider gives an
 * empty list.
 */
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Interfaces;

namespace Lantedor.Platform.Windows.Controls
{
	public class RoleViewSystemConfigBrowserItem : PageBrowserItem
	{
		public RoleViewSystemConfigBrowserItem(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity) : base(workspace, presenter, entity)
		{
		}

		protected override IEnumerator<IContinuation> QueryCurrentPageAsync()
		{
			yield return WorkerThreadContinuation.Switch(BrowserItem.ExpandThread);
			List<Guid> roots = new List<Guid>();
			EntityBrowserRoleView role = Presenter.Provider as EntityBrowserRoleView;
			if (role != null)
			{
				// With specific roles there is no paging, and CanShowMore keeps its old value.
				if (role.SpecificRoles.Count > 0)
				{
					roots = role.SpecificRoles;
				}
				else
				{
					IEntityQuery query;
					if (role.RoleTypes.Count > 0)
					{
						RoleRootEntitiesPageQuery roleRootEntitiesPageQuery = new RoleRootEntitiesPageQuery();
						roleRootEntitiesPageQuery.EntityTypes.AddRange(role.EntityTypes);
						foreach (EntityType item in EntityBrowserRoleView.ExcludedRootEntityTypes)
						{
							roleRootEntitiesPageQuery.EntityTypes.Remove(item);
						}
						foreach (Guid roleType in role.RoleTypes)
						{
							ExternalSystemType externalSystemType = Lantedor.Sentinel.Common.Config.Define.RoleGuids.GetExternalSystemType(roleType);
							// Role GUIDs that map to Other add no role type to the query.
							if (externalSystemType != ExternalSystemType.Other)
							{
								roleRootEntitiesPageQuery.RoleTypes.Add(externalSystemType);
							}
						}
						roleRootEntitiesPageQuery.ValidFlag = ValidFlags.Base;
						roleRootEntitiesPageQuery.PageSize = PageSize;
						roleRootEntitiesPageQuery.Page = CurrentPage;
						query = roleRootEntitiesPageQuery;
					}
					else
					{
						EntityPageQuery entityPageQuery = new EntityPageQuery();
						entityPageQuery.EntityTypes.Add(EntityType.Role, Array.Empty<byte>());
						entityPageQuery.ValidFlag = ValidFlags.Base;
						entityPageQuery.PageSize = PageSize;
						entityPageQuery.Page = CurrentPage;
						// Deleted roles are left out of the plain role query.
						entityPageQuery.State.StateMustBeOff(States.Deleted);
						query = entityPageQuery;
					}
					AsyncContinuation continuation = new AsyncContinuation();
					base.Proxy.EntityManager.BeginEntityQuery(query, continuation.Callback, null);
					yield return continuation;
					yield return DispatcherContinuation.Switch(Dispatcher);
					WFEntityQueryResult wFEntityQueryResult = Proxy.EntityManager.EndEntityQuery(continuation.CallbackValue);
					if (wFEntityQueryResult != null && wFEntityQueryResult.Results.Count > 0)
					{
						// An empty or missing result leaves roots as an empty list.
						roots = wFEntityQueryResult.Results;
					}
					// True only when the result has more than PageSize entries.
					CanShowMore = (wFEntityQueryResult != null && wFEntityQueryResult.Results.Count > PageSize);
				}
			}
			yield return new CallFlowReturn(roots);
			yield break;
		}
	}
}
