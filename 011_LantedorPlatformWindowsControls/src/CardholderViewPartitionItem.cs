/*
 * Loads one page of a partition's contents for the tree browser, running as a stepwise call flow
 * that starts on a worker thread and finishes on the dispatcher thread. The first cardholder page
 * also lists the child partitions. When the cardholder pages run out and the provider shows
 * credentials, the item switches to credential pages starting again at page one. The
 * m_queryCredentials flag carries that choice from one page request to the next.
 */
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Lantedor.Platform.Windows.Controls
{
    public class CardholderViewPartitionItem : PageBrowserItem
    {
        /// <summary>
        /// Gives an empty list when the entity is not a partition; otherwise it gives the
        /// partition's own ChildPartitions list.
        /// </summary>
        protected virtual List<Guid> ChildPartitions
        {
            get
            {
                List<Guid> partitions = new List<Guid>();
                if (m_boEntity is IBOPartition partition)
                {
                    partitions = partition.ChildPartitions;
                }
                return partitions;
            }
        }

        public override bool IsPartition
        {
            get { return true; }
        }

        #region Constructor
        public CardholderViewPartitionItem(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity partition)
            : base(workspace, presenter, partition)
        {
        }
        #endregion Constructor

        #region Members
        /// <summary>
        /// When true, page requests query credentials instead of cardholders. It stays set across
        /// pages until a query reports no further page.
        /// </summary>
        private bool m_queryCredentials;
        #endregion Members

        #region Events Methods
        protected override IEnumerator<Lantedor.Concurrency.IContinuation> QueryCurrentPageAsync()
        {
            yield return Lantedor.Concurrency.WorkerThreadContinuation.Switch(ExpandThread);// goto a thread pool thread, not the UI thread

            List<Guid> entities = new List<Guid>();
            if (m_boEntity == null)
            {
                yield return new Lantedor.Concurrency.CallFlowReturn(entities);
            }

            // Child partitions are added only once, ahead of the first cardholder page. They are
            // skipped on every credential page.
            if (CurrentPage == 1 && !m_queryCredentials)
            {
                List<Guid> childPartitions = ChildPartitions;
                foreach (Guid child in childPartitions)
                {
                    entities.Add(child);
                }
            }

            IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(Guid);
            if (partition == null)
            {
                yield return new Lantedor.Concurrency.CallFlowReturn(entities);
            }

            RootEntitiesPageQuery query;
            if (m_queryCredentials)
            {
                query = new CredentialRootEntitiesPageQuery();
            }
            else
            {
                query = new CardholderRootEntitiesPageQuery();
            }
            query.SpecificPartition = Guid;
            // Only valid, assigned entities are queried, with categories included, limited to this
            // partition.
            query.ValidFlag = ValidFlags.ValidOnly | ValidFlags.AssignedOnly | ValidFlags.IncludingCategories;
            query.PageSize = PageSize;
            query.Page = CurrentPage;

            var result = new Lantedor.Concurrency.AsyncContinuation();
            Proxy.EntityManager.BeginEntityQuery(query, result.Callback, null);
            yield return result;

            WFEntityQueryResult wfResult = Proxy.EntityManager.EndEntityQuery(result.CallbackValue);
            // The result is read on the worker thread, and the list and CanShowMore are then
            // updated on the dispatcher thread.
            yield return Lantedor.Concurrency.DispatcherContinuation.Switch(Dispatcher);
            if (wfResult != null && wfResult.Results.Count > 0)
            {
                foreach (Guid guid in wfResult.Results)
                {
                    entities.Add(guid);
                }
            }

            // Another page exists only when the query returned more rows than PageSize. For
            // example, with PageSize 50, 51 results sets it true and 50 sets it false.
            CanShowMore = ((null != wfResult && wfResult.Results.Count > PageSize));
            // After the last cardholder page, the same method is run again as a nested
            // continuation with the flag set. The credential rows are then appended to this page.
            // The nested run skips child partitions and cannot recurse again, because the flag is
            // already true.
            if (!m_queryCredentials && !CanShowMore &&
                Presenter != null && Presenter.Provider != null && Presenter.Provider.EntityTypes.Contains(EntityType.Credential))
            {
                //Go to credentials
                m_queryCredentials = true;
                CurrentPage = 1;
                var continuation = Lantedor.Concurrency.Callflow.CreateContinuation(QueryCurrentPageAsync(), true);
                yield return continuation;
                continuation.EndContinuation();

                entities.AddRange((List<Guid>)continuation.Result);
                continuation = null;
            }

            // Clears the flag once nothing remains, so the next first-page load starts from
            // cardholders again.
            if (!CanShowMore)
            {
                m_queryCredentials = false;
            }
            yield return new Lantedor.Concurrency.CallFlowReturn(entities);
        }
        #endregion Events Methods     
    }
}
