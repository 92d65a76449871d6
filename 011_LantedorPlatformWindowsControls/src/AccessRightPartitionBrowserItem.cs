/*
 * Browser item for a partition whose expansion runs on a worker thread and returns the ids of
 * child partitions the logged-on user can load. It also fetches details for those children in one
 * batched query and passes the full child list to the access-rights view. Whether the user may
 * edit depends on their description-modify access on the privileged entity.
 */
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents item when partition belongs to datastore
    /// </summary>
    public class AccessRightPartitionBrowserItem : AccessRightBrowserItem
    {
        #region Properties

        /// <summary>
        /// The cast requires the privileged entity to also implement IBOEntity, or reading this
        /// property throws.
        /// </summary>
        public override bool CanUserModifyPartition => ((IBOEntity)PrivilegedEntity).LoggedOnUserHasAccess(EntityAccessLevel.ModifyDescription);
        public override bool IsPartition => true;

        #endregion

        #region Constructor

        public AccessRightPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity, IBOPrivilegedEntity privilegedEntity, CallflowExecutor callflowExecutor)
            : base(workspace, presenter, boEntity, privilegedEntity, callflowExecutor)
        {
        }

        #endregion

        #region Overrides

        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            // Everything after this point, including the entity lookups, runs on the thread
            // supplied by ExpandThread.
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            var result = new System.Collections.Generic.HashSet<System.Guid>();
            // When the wrapped entity is not a partition, an empty set is returned.
            if (m_boEntity is IBOPartition partition)
            {
                var guidQuery = new EntityGuidQuery();
                System.Collections.Generic.List<System.Guid> childPartitionGuids = partition.ChildPartitions;
                foreach (System.Guid item in childPartitionGuids)
                {
                    // A null lookup means the user cannot reach that child, so it is neither
                    // returned nor queried.
                    if (Proxy.EntityManager.GetEntity<IBOPartition>(item) != null)
                    {
                        result.Add(item);
                        guidQuery.AddQuery(item, EntityType.AccessRightsPartition, ValidFlags.TimeProfiles | ValidFlags.Customs);
                    }
                }
                // This single batched query covers only the reachable children. The view then gets
                // the unfiltered list, and only if the provider is an
                // EntityBrowserAccessRightsView.
                Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
                (Presenter.Provider as EntityBrowserAccessRightsView)?.UpdatePartitionsDefinedByUnavailableAncestors(childPartitionGuids);
            }
            // For example, with children A, B and C where B fails to load, this returns {A, C},
            // queries A and C, and passes A, B and C to the view.
            yield return new CallFlowReturn(result);
        }

        #endregion
    }
}
