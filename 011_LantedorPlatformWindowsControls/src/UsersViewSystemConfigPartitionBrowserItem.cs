/*
 * Browser item for the "Partitions" root of the users view. It always reports the Partition type
 * and the fixed root partition Guid. Its child partitions come from the system configuration
 * entity it was built with, and its icon is the Partition type's small image.
 */
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
    //=====================================================================================================================
    /// <summary>
    /// This is used for the root element of the users engine : "Partitions"
    /// </summary>
    public class UsersViewSystemConfigPartitionBrowserItem : UsersViewPartitionItem
    {
        //-----------------------------------------------------------------------------------------------------------------
        public override EntityType Type => EntityType.Partition;

        //-----------------------------------------------------------------------------------------------------------------
        public override Guid Guid => Lantedor.Synergis.Common.Guids.RootPartition;

        /// <summary>
        /// Returns the system configuration's RootPartitions list, or an empty list when the entity
        /// is not an IBOSystemConfiguration.
        /// </summary>
        protected override List<Guid> ChildPartitions
        {
            get
            {
                var ids = new List<Guid>();

                if (m_boEntity is IBOSystemConfiguration sysconfig)
                {
                    ids = sysconfig.RootPartitions;
                }

                return ids;
            }
        }

        //-----------------------------------------------------------------------------------------------------------------
        public UsersViewSystemConfigPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity systemConfig)
        : base(workspace, presenter, systemConfig)
        { }

        /// <summary>
        /// The icon depends only on the fixed Partition type, so every instance gets the same small
        /// image.
        /// </summary>
        public override void UpdateIcon()
        {
            Icon = ImageProvider.GetImageSource(Type.GetSmallImage());
        }
    }
}
