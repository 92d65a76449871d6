/*
 * Presents the system configuration entity as the top partition, so the base query covers the root
 * partition and page 1 starts with the configuration's root partitions.
 */
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
	public class RoleViewSystemConfigPartitionBrowserItem : RoleViewPartitionBrowserItem
	{
		public override EntityType Type
		{
			get
			{
				return EntityType.Partition;
			}
		}

		public override Guid Guid
		{
			get
			{
				return Guids.RootPartition;
			}
		}

		/// <summary>
		/// Returns the configuration's root partitions, or an empty list when the entity is not a
		/// system configuration.
		/// </summary>
		protected override List<Guid> ChildPartitions
		{
			get
			{
				List<Guid> result = new List<Guid>();
				IBOSystemConfiguration systemConfiguration = m_boEntity as IBOSystemConfiguration;
				if (systemConfiguration != null)
				{
					result = systemConfiguration.RootPartitions;
				}
				return result;
			}
		}

		public RoleViewSystemConfigPartitionBrowserItem(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity systemConfig) : base(workspace, presenter, systemConfig)
		{
		}

		public override void UpdateIcon()
		{
			Icon = Sentinel.Resources.ImageProvider.GetImageSource(Synergis.Common.Enumerations.Extension.GetSmallImage(EntityType.Partition));
		}
	}
}
