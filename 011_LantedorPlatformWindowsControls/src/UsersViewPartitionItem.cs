/*
 * Lists the contents of a users-and-groups partition node one page at a time.
 * QueryCurrentPageAsync runs as a continuation iterator. It moves to a worker thread and, on page
 * 1, puts the child partitions first. It then starts a server query for valid users and groups in
 * this partition and waits for the callback. Finally it moves to the dispatcher thread, appends
 * the returned IDs and sets CanShowMore. ChildPartitions reads the partition list from the item's
 * entity.
 */
namespace Lantedor.Platform.Windows.Controls;

using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

/// <summary>
/// Class used for partition nodes in an entity browser with the "Sentinel.Users" category
/// </summary>
public class UsersViewPartitionItem : PageBrowserItem
{
    /// <summary>
    /// Gets whether this item is a partition
    /// </summary>
    public override bool IsPartition => true;

    /// <summary>
    /// Gets the valid flags to monitor for user and user group partitions
    /// </summary>
    public override ValidFlags MonitoredValidFlags => base.MonitoredValidFlags | ValidFlags.InUserGroup;

    /// <summary>
    /// Gets the child partitions of this partition entity
    /// </summary>
    protected virtual System.Collections.Generic.List<System.Guid> ChildPartitions
    {
        get
        {
            var result = new System.Collections.Generic.List<System.Guid>();

            // When the entity is missing or isn't an IBOPartition, the empty list made above is
            // returned, so callers can always enumerate the result.
            if (m_boEntity is IBOPartition partition)
            {
                result = partition.ChildPartitions;
            }

            return result;
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="workspace">Workspace</param>
    /// <param name="presenter">The presenter the item is in</param>
    /// <param name="partition">The partition entity (optional)</param>
    public UsersViewPartitionItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity partition)
        : base(workspace, presenter, partition)
    {
    }

    /// <summary>
    /// Starts a asynchronous query to retrieve the contents of the page for this item
    /// </summary>
    protected override System.Collections.Generic.IEnumerator<IContinuation> QueryCurrentPageAsync()
    {
        // Everything up to the dispatcher switch below runs on ExpandThread, keeping the entity
        // lookups and query setup off the UI thread.
        yield return WorkerThreadContinuation.Switch(ExpandThread);

        var results = new System.Collections.Generic.List<System.Guid>();

        // With no entity there is nothing to list, so the empty list is handed back.
        if (m_boEntity == null)
        {
            yield return new CallFlowReturn(results);
        }

        // Child partitions appear only on the first page; later pages hold only query results.
        if (CurrentPage == 1)
        {
            foreach (var childPartition in ChildPartitions)
            {
                results.Add(childPartition);
            }
        }

        // We need the latest last known values for validity flags since multiple stations can be online
        // (could have been edited from a different workstation than we have registered on)
        var partition = Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOPartition>(Guid);
        // If the partition can't be found, only the child partitions gathered so far are returned.
        if (partition == null)
        {
            yield return new CallFlowReturn(results);
        }

        // Because users aren't actual entities, we must do a UserRootEntitiesQuery
        // rather than a RootEntitiesQuery for users to be returned

        var query = new UserRootEntitiesPageQuery
        {
            SpecificPartition = Guid,
            ValidFlag = ValidFlags.Valid,
            PageSize = PageSize,
            Page = CurrentPage
        };

        var asyncContinuation = new AsyncContinuation();
        Proxy.EntityManager.BeginEntityQuery(query, asyncContinuation.Callback, null);
        yield return asyncContinuation;

        // Reading the query result and setting CanShowMore happen on the dispatcher thread.
        yield return DispatcherContinuation.Switch(Dispatcher);

        var result = Proxy.EntityManager.EndEntityQuery(asyncContinuation.CallbackValue);

        if (result != null && result.Results.Count > 0)
        {
            foreach (var item in result.Results)
            {
                results.Add(item);
            }
        }

        // More pages are flagged only when the server returns more than a page's worth: with
        // PageSize 50, 51 results set it true and 50 set it false; a null result sets it false.
        CanShowMore = result != null && result.Results.Count > PageSize;

        yield return new CallFlowReturn(results);
    }
}
