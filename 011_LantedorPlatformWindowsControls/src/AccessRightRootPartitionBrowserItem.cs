/*
 * Top item of the partition tree. Its entity is the system configuration rather than a partition,
 * so expansion walks the configuration's root partitions with the same filtering, batched query
 * and view update as a child partition. Partition resolves lazily to the root partition and caches
 * it. Editing also requires that the root partition can be loaded for the user. The icon never
 * depends on the wrapped entity.
 */
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents item when partition belongs to datastore
    /// </summary>
    public class AccessRightRootPartitionBrowserItem : AccessRightPartitionBrowserItem
    {
        #region Properties

        public override bool CanUserModifyPartition
        {
            // The base access check runs first, so the root partition lookup happens only when
            // that check passes.
            get { return base.CanUserModifyPartition && Proxy.EntityManager.GetEntity<IBOPartition>(Lantedor.Synergis.Common.Guids.RootPartition) != null; }
        }
        public override IBOPartition Partition
        {
            get
            {
                // The root partition is cached once found. While it stays null, because there is
                // no Proxy or the lookup fails, every read tries again.
                if (m_partition == null && Proxy != null)
                {
                    m_partition = Proxy.EntityManager.GetEntity<IBOPartition>(Lantedor.Synergis.Common.Guids.RootPartition);
                }

                return m_partition;
            }
        }
        /// <summary>
        /// Reports the partition type even though the wrapped entity is the system configuration.
        /// </summary>
        public override EntityType Type => EntityType.AccessRightsPartition;

        #endregion

        #region Constructor

        public AccessRightRootPartitionBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boEntity, IBOPrivilegedEntity privilegedEntity, CallflowExecutor callflowExecutor)
            : base(workspace, presenter, boEntity, privilegedEntity, callflowExecutor)
        {
        }

        #endregion

        #region Overrides

        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            var result = new System.Collections.Generic.HashSet<System.Guid>();
            // If the wrapped entity is not the system configuration, expansion yields an empty
            // set.
            if (m_boEntity is IBOSystemConfiguration configuration)
            {
                var guidQuery = new EntityGuidQuery();
                System.Collections.Generic.List<System.Guid> rootPartitionGuids = configuration.RootPartitions;
                foreach (System.Guid item in rootPartitionGuids)
                {
                    // Root partitions the user cannot load are left out of both the result and the
                    // query.
                    if (Proxy.EntityManager.GetEntity<IBOPartition>(item) != null)
                    {
                        result.Add(item);
                        guidQuery.AddQuery(item, EntityType.AccessRightsPartition, ValidFlags.TimeProfiles | ValidFlags.Customs);
                    }
                }

                // Unreachable ids are not queried, but they still appear in the list sent to the
                // view, so it can account for every root partition.
                Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
                (Presenter.Provider as EntityBrowserAccessRightsView)?.UpdatePartitionsDefinedByUnavailableAncestors(rootPartitionGuids);
            }
            // The ids of the reachable root partitions become the expansion result.
            yield return new CallFlowReturn(result);
        }

        public override void UpdateIcon()
        {
            // Always shows the access-rights partition small image, whatever entity this item
            // holds.
            Icon = ImageProvider.GetImageSource(EntityType.AccessRightsPartition.GetSmallImage());
        }

        #endregion
    }
}
