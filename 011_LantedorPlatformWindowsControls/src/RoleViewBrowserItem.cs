/*
 * Shows a role as a tree item. Only roles owned by one of the listed external system types get a
 * placeholder child, which makes them expandable. Expanding them returns the role's network
 * children, worked out on the expand worker thread.
 */
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
	public sealed class RoleViewBrowserItem : RoleBrowserItem
	{
		public RoleViewBrowserItem(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity) : base(workspace, presenter, boEntity)
		{
			// The Empty placeholder marks the item as expandable before any children are loaded.
			if (CanHaveChildren())
			{
				Children.Add(Empty);
			}
		}

		protected override IEnumerator<IContinuation> InternalExpandAsync()
		{
			// The rest of the expansion runs on the ExpandThread worker.
			yield return WorkerThreadContinuation.Switch(ExpandThread);
			HashSet<Guid> hashSet = new HashSet<Guid>();
			if (m_boEntity != null)
			{
				List<Guid> networkChildren = m_boEntity.NetworkChildren;
				if (networkChildren != null)
				{
					hashSet = new HashSet<Guid>(networkChildren);
				}
			}
			// The set drops duplicate GUIDs; it is empty when there is no entity or no child list.
			yield return new CallFlowReturn(hashSet);
			yield break;
		}

		/// <summary>
		/// True if the entity is a role with an owner of any listed type, otherwise false.
		/// </summary>
		private bool CanHaveChildren()
		{
			IBORole role = m_boEntity as IBORole;
			if (role != null && ((role.Owners.HasOwnerOfType(ExternalSystemType.Synergis) || role.Owners.HasOwnerOfType(ExternalSystemType.LicensePlateCapture) || role.Owners.HasOwnerOfType(ExternalSystemType.InoperativeRelay) || role.Owners.HasOwnerOfType(ExternalSystemType.LPR) || role.Owners.HasOwnerOfType(ExternalSystemType.OperationalView) || role.Owners.HasOwnerOfType(ExternalSystemType.Intellicene) || role.Owners.HasOwnerOfType(ExternalSystemType.LicensePlateRecognition) || role.Owners.HasOwnerOfType(ExternalSystemType.LPRDevice)) || role.Owners.HasOwnerOfType(ExternalSystemType.Analytics)))
			{
				return true;
			}
			return false;
		}
	}
}
