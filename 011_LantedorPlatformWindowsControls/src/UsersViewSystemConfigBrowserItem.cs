/*
 * Loads one page of user root entity ids for the users view. QueryCurrentPageAsync is an iterator
 * of continuations: it moves to a worker thread, starts an asynchronous entity query, waits for
 * its callback, and returns to the dispatcher to end the query. The ids are handed back through a
 * CallFlowReturn, and CanShowMore is set from the size of the result.
 */
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.ReportQuery;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
    //=====================================================================================================================
    /// <summary>
    /// This is used for the root element of the users engine : "Real user roots"
    /// </summary>
    public class UsersViewSystemConfigBrowserItem : PageBrowserItem
    {
        //-----------------------------------------------------------------------------------------------------------------
        public UsersViewSystemConfigBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity)
        { }

        //-----------------------------------------------------------------------------------------------------------------
        protected override IEnumerator<IContinuation> QueryCurrentPageAsync()
        {
            // Runs the query setup on the ExpandThread worker rather than on the UI thread.
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var userRootIds = new List<Guid>();

            // Requests only valid user roots, for the page at CurrentPage with PageSize entries.
            var atRootEntitiesPageQuery = new UserRootEntitiesPageQuery
            {
                ValidFlag = ValidFlags.Valid, 
                PageSize = PageSize, 
                Page = CurrentPage
            };
            var asyncBeginEntityQuery = new AsyncContinuation();
            Proxy.EntityManager.BeginEntityQuery(atRootEntitiesPageQuery, asyncBeginEntityQuery.Callback, null);
            // Yielding the AsyncContinuation suspends the iterator until the query's callback
            // supplies the result handle.
            yield return asyncBeginEntityQuery;

            // Returns to the dispatcher thread before ending the query and setting CanShowMore.
            yield return DispatcherContinuation.Switch(Dispatcher);

            var queryResult = Proxy.EntityManager.EndEntityQuery(asyncBeginEntityQuery.CallbackValue);

            // If the result is null or empty, the empty list created above is returned.
            if (queryResult != null && queryResult.Results.Count > 0)
            {
                userRootIds = queryResult.Results;
            }

            // Example: with PageSize 50, a result of 51 ids sets CanShowMore to true, and a result
            // of 50 ids sets it to false.
            CanShowMore = queryResult != null && queryResult.Results.Count > PageSize;
            
            yield return new CallFlowReturn(userRootIds);
        }
    }
}
