using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents the system configuration partition
    /// </summary>
    public class LogicalViewSystemConfigPartitionItem : LogicalViewPartitionItem
    {
        /// <summary>
        /// Gets the type of entity represent by this item
        /// </summary>
        public override EntityType Type
        {
            get
            {
                return EntityType.Partition;
            }
        }

        /// <summary>
        /// Gets the GUID of the encapsulated entity
        /// </summary>
        public override Guid Guid
        {
            get
            {
                return Guids.RootPartition;
            }
        }

        /// <summary>
        /// Gets the chidren partitoins of the current parition item
        /// </summary>
        protected override List<Guid> ChildPartitions
        {
            get
            {
                List<Guid> childrenPartition = new List<Guid>();
                if (m_boEntity is IBOSystemConfiguration systemconfig)
                {
                    childrenPartition = systemconfig.RootPartitions;
                }

                return childrenPartition;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace">The current workspace instance</param>
        /// <param name="presenter">The presenter for the Entity Browser which contains this item</param>
        /// <param name="systemConfig">The entity represneted by this item</param>
        public LogicalViewSystemConfigPartitionItem(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity systemConfig) : base(workspace, presenter, systemConfig)
        {
        }

        /// <summary>
        /// Updates the item's icon
        /// </summary>
        public override void UpdateIcon()
        {
            Icon = ImageProvider.GetImageSource(Extension.GetSmallImage(EntityType.Partition));
        }
    }
}
