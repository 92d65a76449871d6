namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Concurrency;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System.Collections.Generic;

    /// <summary>
    /// Abstract class for accessible entity browser item.
    /// </summary>
    public abstract class AccessibleBrowserItem : BrowserItem
    {
        protected IBOPrivilegedEntity PrivilegedEntity { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessibleBrowserItem"/> class.
        /// </summary>
        protected AccessibleBrowserItem(
            Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace,
            EntityBrowserPresenter presenter,
            IBOEntity boEntity,
            IBOPrivilegedEntity privilegedEntity)
            : base(workspace, presenter, boEntity)
        {
            PrivilegedEntity = privilegedEntity;
            Children.Add(BrowserItem.Empty);
        }
    }

    /// <summary>
    /// Partition entity browser item.
    /// </summary>
    public class AccessiblePartitionBrowserItem : AccessibleBrowserItem
    {
        /// <summary>
        /// Gets a value indicating whether the entity represented by this item is a partition.
        /// </summary>
        public override bool IsPartition
        {
            get { return true; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessiblePartitionBrowserItem"/> class.
        /// </summary>
        public AccessiblePartitionBrowserItem(
            Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace,
            EntityBrowserPresenter presenter,
            IBOEntity boEntity,
            IBOPrivilegedEntity privilegedEntity)
            : base(workspace, presenter, boEntity, privilegedEntity)
        {
        }

        /// <summary>
        /// Loads the child partitions accessible by the privileged entity.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(BrowserItem.ExpandThread);
            var children = PartitionHelper.GetChildPartitions(Proxy, m_boEntity, PrivilegedEntity);
            var uniqueChildren = new HashSet<System.Guid>();
            var query = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
            foreach (var childGuid in children)
            {
                uniqueChildren.Add(childGuid);
                query.AddQuery(childGuid, EntityType.Partition, ValidFlags.EntityIdentityInfo | ValidFlags.Hierarchy);
            }

            Proxy.EntityManager.ExecuteEntityQuery(query);

            yield return new CallFlowReturn(uniqueChildren);
        }
    }

    /// <summary>
    /// The ancestor partition item.
    /// </summary>
    public class AccessibleRootPartitionBrowserItem : AccessiblePartitionBrowserItem
    {
        /// <summary>
        /// Gets the type of the entity that is represented by this item.
        /// </summary>
        public override EntityType Type => EntityType.Partition;

        ///<inheritdoc/>
        protected override string UniqueIdentifier => " 0001" + base.UniqueIdentifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessibleRootPartitionBrowserItem"/> class.
        /// </summary>
        public AccessibleRootPartitionBrowserItem(
            Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace,
            EntityBrowserPresenter presenter,
            IBOEntity boEntity,
            IBOPrivilegedEntity privilegedEntity)
            : base(workspace, presenter, boEntity, privilegedEntity)
        {
        }

        /// <summary>
        /// Updates the icon of the item.
        /// </summary>
        public override void UpdateIcon()
        {
            Icon = ImageProvider.GetImageSource(EntityType.Partition.GetSmallImage());
        }
    }
}
