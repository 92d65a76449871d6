namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Concurrency;
    using Lantedor.Epsilon.Common.Interfaces;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// System configuraion specific to the cardholderview used in the graphical tab top level Namespace Tree.
    /// </summary>
    public class CardholderViewSystemConfigBrowserItem : PageBrowserItem
    {
        /// <summary>
        /// This is a flag to know if we are querrying the credentials.
        /// </summary>
        private bool m_queryCredentials;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderViewSystemConfigBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter using this item.</param>
        /// <param name="entity">The entity for the system config.</param>
        public CardholderViewSystemConfigBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity)
        {
        }

        /// <summary>
        /// Gets the actual items in the current page
        /// </summary>
        /// <returns>The list of guids in the current page</returns>
        protected override IEnumerator<IContinuation> QueryCurrentPageAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            List<Guid> rootItems = new List<Guid>();

            // Executes the async call to fetch root entities
            if (m_boEntity != null && Presenter != null && Presenter.Provider != null)
            {
                RootEntitiesPageQuery query  = (m_queryCredentials) ?
                    (RootEntitiesPageQuery)new CredentialRootEntitiesPageQuery() :
                        new CardholderRootEntitiesPageQuery()
                        {
                            ReturnOnlyGroups = !Presenter.Provider.EntityTypes.Contains(EntityType.Cardholder),
                            CanEscort = ((Presenter.Provider as EntityBrowserCardholderView)?.CanEscort)
                        };

                if (!Presenter.AllowSynchronizedEntities)
                {
                    query.State.StateMustBeOff(States.Synchronized);
                }

                query.ValidFlag = ValidFlags.Simple | ValidFlags.BaseLight | ValidFlags.Children;
                query.PageSize = PageSize;
                query.Page = CurrentPage;

                var c1 = new AsyncContinuation();
                Proxy.EntityManager.BeginEntityQuery(query, c1.Callback, null);
                yield return c1;
                var results = Proxy.EntityManager.EndEntityQuery(c1.CallbackValue);

                yield return DispatcherContinuation.Switch(Dispatcher);
                if (results != null && results.Results.Count > 0)
                {
                    foreach (Guid result in results.Results)
                    {
                        rootItems.Add(result);
                    }
                }

                CanShowMore = (results != null) && (results.Results.Count > PageSize);

                // If we've queried cardholders, but we havn't reached the paging limit, start querying for credentials.
                // However, if we are not supposed to find any credentials (Ex. on the cardholder/crededential/accessgroup page), don't query for credentials.
                if (!m_queryCredentials && !CanShowMore && Presenter.Provider.EntityTypes.Contains(EntityType.Credential))
                {
                    m_queryCredentials = true;
                    CurrentPage = 1;

                    var queryCurrectPageContinuation = Callflow.CreateContinuation(QueryCurrentPageAsync(), waitForCompletion: true);

                    yield return queryCurrectPageContinuation;

                    queryCurrectPageContinuation.EndContinuation();

                    rootItems.AddRange((List<Guid>)queryCurrectPageContinuation.Result);
                }

                // Query has reached cardholders limit
                if (!CanShowMore)
                    m_queryCredentials = false;
            }

            yield return new CallFlowReturn(rootItems);
        }
    }
}
