using System;
using System.Collections.Generic;
using System.Diagnostics;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Partition member view item.
    /// </summary>
    public class PartitionMembersViewItem : PageBrowserItem
    {
        /// <summary>
        /// Gets the child partitions.
        /// </summary>
        /// <value>
        /// The child partitions.
        /// </value>
        protected virtual List<Guid> ChildPartitions
        {
            get
            {
                var childPartitions = new List<Guid>();

                var partition = m_boEntity as IBOPartition;
                if (partition != null)
                    childPartitions = partition.ChildPartitions;

                return childPartitions;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is a partition.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is partition; otherwise, <c>false</c>.
        /// </value>
        public override bool IsPartition
        {
            get { return true; }
        }

        /// <summary>
        /// Partition members view item constructor.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        /// <param name="partition">The partition.</param>
        public PartitionMembersViewItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity partition)
            : base(workspace, presenter, partition)
        { }

        /// <summary>
        /// Queries the current page asynchronous: assumes that the preconditions were all validated.
        /// </summary>
        protected override IEnumerator<IContinuation> QueryCurrentPageAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var results = new List<Guid>();
            if (m_boEntity == null)
            {
                yield return new CallFlowReturn(results);
                yield break;
            }

            // On the first page, all child partitions are added as results
            if (CurrentPage == 1)
            {
                foreach (Guid childPartition in ChildPartitions)
                {
                    results.Add(childPartition);
                }
            }

            var view = Presenter.Provider as EntityBrowserPartitionMembersView;

            var query = new PartitionMembersPageQuery{ Partition = Guid };
            query.EntityTypes.AddRange(view.PartitionChildrenEntityTypes);

            // We do not include the system configuration or partitions: partitions are fetched in the first chunk above
            query.EntityTypes.Remove(EntityType.SystemConfiguration);
            query.EntityTypes.Remove(EntityType.Partition);

            query.State.StateMustBeOff(States.Deleted);
            query.ValidFlag = ValidFlags.Valid;
            query.ExcludedGuids = Presenter.ExcludedEntities;
            query.PageSize = PageSize;
            query.Page = CurrentPage;

            if (query.EntityTypes.Contains(EntityType.Role))
            {
                foreach (Guid roleType in view.RoleTypes)
                {
                    query.EntityTypes.Add(EntityType.Role, new[] { (byte)RoleGuids.GetExternalSystemType(roleType) });
                }
            }

            if(view.EntityOwnerTypes !=null)
                query.EntityExternalSystemTypes = view.EntityOwnerTypes;

            var asyncResult = new AsyncContinuation();
            Proxy.EntityManager.BeginEntityQuery(query, asyncResult.Callback, null);
            yield return asyncResult;

            yield return DispatcherContinuation.Switch(Dispatcher);

            var queryResult = Proxy.EntityManager.EndEntityQuery(asyncResult.CallbackValue);
            if (queryResult != null && queryResult.Results.Count > 0)
            {
                foreach (Guid guid in queryResult.Results)
                {
                    if (guid != Guid)
                        results.Add(guid);
                }
            }
            CanShowMore = queryResult != null && queryResult.Results.Count > PageSize;
            yield return new CallFlowReturn(results);
        }
    }

    /// <summary>
    /// Partition members view system configuration browser item.
    /// </summary>
    public class PartitionMembersViewSystemConfigBrowserItem : PartitionMembersViewItem
    {
        /// <summary>
        /// Type of the browser item.
        /// </summary>
        public override EntityType Type
        {
            get { return EntityType.SystemConfiguration; }
        }

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        public override Guid Guid
        {
            get { return Guids.RootPartition; }
        }

        /// <summary>
        /// Gets the child partitions.
        /// </summary>
        /// <value>
        /// The child partitions.
        /// </value>
        protected override List<Guid> ChildPartitions
        {
            get
            {
                var childPartitions = new List<Guid>();

                var systemConfig = m_boEntity as IBOSystemConfiguration;
                if (systemConfig != null)
                    childPartitions = systemConfig.RootPartitions;

                return childPartitions;
            }
        }

        /// <summary>
        /// Partition members system configuration browser item constructor.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        /// <param name="systemConfig">The system config.</param>
        public PartitionMembersViewSystemConfigBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity systemConfig)
            : base(workspace, presenter, systemConfig)
        { }

        /// <summary>
        /// Updates the icon of the displayed item.
        /// </summary>
        public override void UpdateIcon()
        {
            Icon = ImageProvider.GetImageSource(Type.GetSmallImage());
        }
    }
}
