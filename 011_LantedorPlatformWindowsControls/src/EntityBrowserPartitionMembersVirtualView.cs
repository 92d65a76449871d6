/*
 * Restricts entity-browser queries to the members of the partition held in Partition.
 * OnBeforeSearchQueryLaunched narrows search queries, CreatePageQuery builds the paged query and
 * FetchCount runs a separate count-only query. Each of them drops deleted and for-replication
 * entities and leaves out the partition's own guid. When Partition is null, FetchCount returns 0
 * and CreatePageQuery returns a query without these restrictions.
 */
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Entity Browser Partition members virtual view.
    /// </summary>
    public sealed class EntityBrowserPartitionMembersVirtualView : EntityBrowserVirtualView
    {
        /// <summary>
        /// Partition members, can null when first initiate EntityBrowserPartitionMembersView.
        /// </summary>
        public IBOPartition Partition { get; set; }

        /// <summary>
        /// Called when [before search query launched].
        /// </summary>
        /// <param name="query">The query.</param>
        public override void OnBeforeSearchQueryLaunched(EntityPageQuery query)
        {
            base.OnBeforeSearchQueryLaunched(query);
            // Search queries take the partition as a one-element list, while the page and count
            // queries take a single guid.
            if (Partition != null) query.Partition = Partition.EntityGuid.ObjectToList();

            query.State.StateMustBeOff(States.Deleted | States.ForReplication);
            // Keeps the partition itself out of its own member results.
            if (Partition != null) query.ExcludedGuids.Add(Partition.EntityGuid);
        }

        /// <summary>
        /// Fetches the count.
        /// </summary>
        public override int FetchCount()
        {
            // With no partition there are no members, so no query is sent.
            if (Partition == null) return 0;
            var query = new PartitionMembersPageQuery();
            query.EntityTypes.AddRange(EntityTypes);

            if (Filter != null)
            {
                if (!string.IsNullOrEmpty(Filter.TextFilter))
                {
                    query.Name = Filter.TextFilter;
                    query.NameSearchMode = StringSearchMode.Contains;
                }
                if (Filter.DataSource != null)
                {
                    // A filter data source narrows the count to those guids only.
                    foreach (Guid guid in Filter.DataSource) query.EntityGuids.Add(guid);
                }
            }
            query.State.StateMustBeOff(States.Deleted | States.ForReplication);

            query.ExcludedGuids.Add(Partition.EntityGuid);

            query.Partition = Partition.EntityGuid;

            // Only the total is used; the returned guid list and error are ignored.
            query.CountOnly = true;
            List<Guid> dummyList = new List<Guid>();
            SystemError dummyError = null;
            int totalCount = 0;
            Proxy.EntityManager.EntityQuery(query, out dummyList, out dummyError, out totalCount);

            if (Filter != null && !string.IsNullOrEmpty(Filter.TextFilter))
            {
                string partitionName = Proxy.EntityManager.SystemConfiguration.Name;
                string text = Filter.TextFilter;

                // The match ignores case and compares against the system configuration's name. For
                // example, filter "site" against the name "Main Site" adds one to the count.
                if (!string.IsNullOrEmpty(text) && partitionName.ToLower().Contains(text.ToLower()))
                    totalCount++;
            }

            // A negative total from the query is reported as zero.
            if (totalCount < 0)
                totalCount = 0;

            return totalCount;
        }

        /// <summary>
        /// Creates the page query.
        /// </summary>
        protected override EntityPageQuery CreatePageQuery()
        {
            PartitionMembersPageQuery query = new PartitionMembersPageQuery();

            // Without a partition the query is returned with no types, partition, state or
            // exclusion set.
            if (Partition == null) return query;

            query.EntityTypes.AddRange(EntityTypes);
            query.Partition = Partition.EntityGuid;
            // Only the page query sets these valid flags; the count and search queries leave them
            // unchanged.
            query.ValidFlag = ValidFlags.Valid | ValidFlags.DevicesOfUnitBe | ValidFlags.NetworkChildrenOfBe | ValidFlags.NetworkParentOfBe | ValidFlags.GisLocationOfBe | ValidFlags.PartitionsOfBe;
            query.State.StateMustBeOff(States.Deleted | States.ForReplication);
            query.ExcludedGuids.Add(Partition.EntityGuid);

            return query;
        }
    }
}
