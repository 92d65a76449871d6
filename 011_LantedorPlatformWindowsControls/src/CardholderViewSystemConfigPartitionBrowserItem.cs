namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a <see cref="CardholderViewPartitionItem"/> for '_System_' root of partition tree.
    /// </summary>
    public class CardholderViewSystemConfigPartitionBrowserItem : CardholderViewPartitionItem
    {
        #region Public Properties

        /// <summary>
        /// Gets the unique identifier of the EntityBrowserItem.
        /// </summary>
        public override Guid Guid
        {
            get
            {
                return Lantedor.Synergis.Common.Guids.RootPartition;
            }
        }

        /// <summary>
        /// Gets the type of the EntityBrowserItem.
        /// </summary>
        public override EntityType Type
        {
            get
            {
                return EntityType.SystemConfiguration;
            }
        }

        /// <summary>
        /// Gets the child partitions of the current item.
        /// </summary>
        protected override List<Guid> ChildPartitions
        {
            get
            {
                List<Guid> partitions = new List<Guid>();

                if (m_boEntity is IBOSystemConfiguration partition)
                {
                    partitions = partition.RootPartitions;
                }

                return partitions;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderViewSystemConfigPartitionBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The current <see cref="IWorkspace"/> instance.</param>
        /// <param name="presenter">The <see cref="EntityBrowserPresenter"/> owner of the item.</param>
        /// <param name="systemConfig">The <see cref="IBOEntity"/> to browse.</param>
        public CardholderViewSystemConfigPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity systemConfig)
            : base(workspace, presenter, systemConfig)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the icon.
        /// </summary>
        public override void UpdateIcon()
        {
            Icon = Resources.ImageProvider.GetImageSource(EntityType.SystemConfiguration.GetSmallImage());
        }

        #endregion
    }
}
