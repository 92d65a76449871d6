using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The entity item for partition
    /// </summary>
    [EntityBrowserItem(EntityType.Partition)]
    public class PartitionBrowserItem : BrowserItem
    {
        #region Properties

        /// <summary>
        /// Gets a boolean indicating whether this entity is a partition or not.
        /// </summary>
        public override bool IsPartition => true;

        /// <summary>
        /// Gets the unique identifier to use in the flat view.
        /// </summary>
        protected override string UniqueIdentifier
        {
            get
            {
                if (Presenter.ViewType == typeof(EntityBrowserFlatView))
                {
                    // No sort prefix in the flat view.
                    return base.UniqueIdentifier;
                }

                var identifier = base.UniqueIdentifier;

                if (Entity.EntityGuid == Guids.SystemPartition)
                    return $" 01{identifier}";
                else
                    return $" 00{identifier}";
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="boPartition">The entity.</param>
        public PartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boPartition) : base(workspace, presenter, boPartition)
        {
            Children.Add(Empty);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Expands [un]expanded asynchronously.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            if (m_boEntity is IBOPartition partition)
            {
                yield return new CallFlowReturn(new HashSet<Guid>(partition.ChildPartitions));
            }
        }
        #endregion
    }
}
