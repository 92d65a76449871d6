using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents an Exploring partition representation in the logical view
    /// </summary>
    /// <remarks>
    /// This item class contains all the partition or ssytem configuration logic to handle its children
    /// </remarks>
    public class LogicalViewPartitionItem : BrowserItem
    {
        /// <summary>
        /// Gets the children partition of the item
        /// </summary>
        protected virtual List<Guid> ChildPartitions
        {
            get
            {
                List<Guid> childrenPartition = new List<Guid>();
                if (m_boEntity is IBOPartition partition)
                {
                    childrenPartition = partition.ChildPartitions;
                }

                return childrenPartition;
            }
        }

        /// <summary>
        /// Gets whether the encapsulated entity is a partition
        /// </summary>
        public override bool IsPartition
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Get the unique identifier
        /// </summary>
        protected override string UniqueIdentifier
        {
            get
            {
                var result = base.UniqueIdentifier;
                if (Entity.EntityGuid == Guids.SystemPartition)
                {
                    return " 01" + result;
                }
                else
                {
                    return " 00" + result;
                }
            }
        }

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="workspace"> current workspace isntance</param>
        /// <param name="presenter">The presenter for the Entity Browser which contains this item</param>
        /// <param name="partition"> the partition represente by this item</param>
        public LogicalViewPartitionItem(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity partition) : base(workspace, presenter, partition)
        {
            Children.Add(Empty);
        }

        /// <summary>
        /// This method processes the inthernal version of the expand operation
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            // Switch to our worker thread
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            var query = Callflow.CreateContinuation(QueryChildrenAsync(), true);
            yield return query;
            query.EndContinuation();
            var result = new HashSet<Guid>((List<Guid>)query.Result);
            yield return new CallFlowReturn(result);
        }

        /// <summary>
        /// Returns the list of child parititon and resources, the partition pages are expanded to fit the partition filter
        /// </summary>
        protected IEnumerator<IContinuation> QueryChildrenAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            var query = new List<Guid>();

            if (m_boEntity == null)
            {
                yield return new CallFlowReturn(query);
            }

            foreach (var partition in ChildPartitions)
            {
                query.Add(partition);
            }


            if (Proxy.EntityManager.GetEntity<IBOPartition>(Guid) == null)
            {
                yield return new CallFlowReturn(query);
            }

            var logicalQuery = new EntityLogicalChildQuery();
            logicalQuery.QueryData = new Dictionary<Guid, EntityGuidQueryData>();
            logicalQuery.QueryData.Add(Guids.SystemConfiguration, new EntityGuidQueryData(Guids.SystemConfiguration, EntityType.SystemConfiguration, ValidFlags.Exists));
            logicalQuery.SpecificPartition = Guid;
            var streamedResult = new AsyncContinuation();
            Proxy.EntityManager.BeginEntityQuery(logicalQuery, streamedResult.Callback, null);
            yield return streamedResult;
            yield return DispatcherContinuation.Switch(Dispatcher);
            var fullQueryResult = Proxy.EntityManager.EndEntityQuery(streamedResult.CallbackValue);
            if (fullQueryResult != null && fullQueryResult.Results.Count > 0)
            {
                foreach (var partition in fullQueryResult.Results)
                {
                    query.Add(partition);
                }
            }

            yield return new CallFlowReturn(query);
        }
    }
}
