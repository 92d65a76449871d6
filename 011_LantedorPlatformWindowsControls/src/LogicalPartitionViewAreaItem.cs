using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents an area in the logical partition view
    /// </summary>
    public class LogicalPartitionViewAreaItem : AreaBrowserItem
    {
        /// <summary>
        /// Creates a new instane of <see cref="LogicalPartitionViewAreaItem"/>
        /// </summary>
        /// <param name="workspace">The current Workspace instance</param>
        /// <param name="presenter">The presenter managing the item</param>
        /// <param name="area">The area represented by this item</param>
        public LogicalPartitionViewAreaItem(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOArea area) : base(workspace, presenter, area)
        {
        }

        /// <summary>
        /// The <see cref="AreaBrowserItem"/> implemented with Workerthreads instead of BackgroundWorkers
        /// </summary>
        /// <returns></returns>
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
        /// Returns the list of results, the partition pages are expanded to fit the partition filter
        /// </summary>
        protected IEnumerator<IContinuation> QueryChildrenAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            var query = new List<Guid>();

            if (m_boEntity == null)
            {
                yield return new CallFlowReturn(query);
            }

            if (SpecificPartition != Guid.Empty)
            {
                if (Proxy.EntityManager.GetEntity<IBOPartition>(SpecificPartition) == null)
                {
                    yield return new CallFlowReturn(query);
                }
            }

            var logicalQuery = new EntityLogicalChildQuery();
            logicalQuery.QueryData = new Dictionary<Guid, EntityGuidQueryData>();
            logicalQuery.QueryData.Add(Guid, new EntityGuidQueryData(Guid, EntityType.Area, ValidFlags.Exists));
            logicalQuery.SpecificPartition = SpecificPartition;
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
