/*
 * Backs an entity browser with data virtualization: an AsyncVirtualizingCollection calls
 * FetchCount and FetchRange on its queue thread, and these ask the proxy's entity manager for a
 * count or a page of entity guids and then build BrowserItems on the dispatcher. A filter either
 * supplies an explicit guid data source or a text filter. The text filter adds substring name
 * matching plus extra hits for the system configuration name and for logical IDs. Refresh stores
 * the filter and invalidates the collection's count, and the collection's loading flag is
 * marshalled to OnRefreshing and OnRefreshed. Fetch aligns each request onto one server page, then
 * prefetches related data (access points and their parent groups) before returning the guids.
 * Items cannot be added directly, and removing one defers a recount.
 */
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Common;
using Lantedor.Platform.Security;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Windows.Data.VirtualizingCollection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Define = Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Platform.Windows.Controls
{
    public class EntityBrowserVirtualView : EntityBrowserProvider, IItemsProvider<BrowserItem>, ITextSearchProvider
    {
        /// <summary>
        /// Runs once per AppDomain, so every instance shares one PageSize: 100 by default, replaced
        /// by the configured presentation page size the first time the type is used.
        /// </summary>
        static EntityBrowserVirtualView()
        {
            EntityBrowserVirtualView.PageSize = 100;

            // Override the default page size with the configured page size.
            // First time we attempt to create it, take it. If we have multiple EntityBrowserProviders, use the first value seen.
            UiApplicationConfigurationBase configuration = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            // When there is no current configuration, or it is not a
            // UiApplicationConfigurationBase, the default of 100 is kept.
            if (configuration != null)
            {
                EntityBrowserVirtualView.PageSize = configuration.Presentation.PageSize;
            }
        }

        public EntityBrowserVirtualView() : this(true)
        {
        }

        /// <summary>
        /// The collection is given this instance as its items provider, so it calls FetchCount and
        /// FetchRange back. The collection is assigned before the default view is taken, because
        /// Items returns m_virtualItems and the view would otherwise be built over null.
        /// </summary>
        public EntityBrowserVirtualView(bool startQueueMsgThread)
        {
            this.m_virtualItems = new AsyncVirtualizingCollection(this, EntityBrowserVirtualView.PageSize, startQueueMsgThread);
            this.m_virtualItems.IsLoadingChanged += this.OnVirtualItemsIsLoadingChanged;

            this.m_view = CollectionViewSource.GetDefaultView(this.Items) as ListCollectionView;
        }

        /// <summary>
        /// Static and set only by the static constructor; it sizes both the collection's pages and
        /// the prefetch in BeginEnsureVisible.
        /// </summary>
        public static int PageSize
        {
            get;
            private set;
        }

        public override bool CanFilterOfflineEntities
        {
            get
            {
                return false;
            }
        }

        public override IEntityTypeCollection DefaultEntityTypes
        {
            get
            {
                return new EntityTypeCollection();
            }
        }

        /// <summary>
        /// Holds the filter last passed to Refresh; null means the browser shows the unfiltered
        /// query result.
        /// </summary>
        public EntityBrowserFilter Filter
        {
            get;
            private set;
        }

        public override bool IsExcludedCheckedItemsSupported
        {
            get
            {
                return false;
            }
        }

        public override bool IsHierarchical
        {
            get
            {
                return false;
            }
        }

        public override bool IsReloadPageAutomaticly
        {
            get
            {
                return true;
            }
        }

        public override IEnumerable<BrowserItem> Items
        {
            get
            {
                return this.m_virtualItems;
            }
        }

        public override bool SupportSorting
        {
            get
            {
                return false;
            }
        }

        public override bool UseDataVirtualization
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Fetch overwrites this for each entity it prefetches, so after a fetch it holds the flags
        /// computed for the last resolved entity.
        /// </summary>
        protected virtual ValidFlags PrefetchValidFlags
        {
            get;
            private set;
        }

        /// <summary>
        /// The handler is detached before disposing so the collection cannot raise IsLoadingChanged
        /// into this instance afterwards; setting the field to null makes a second Dispose skip
        /// this block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (this.m_virtualItems != null)
            {
                this.m_virtualItems.IsLoadingChanged -= this.OnVirtualItemsIsLoadingChanged;
                this.m_virtualItems.Dispose();
                this.m_virtualItems = null;
            }
        }

        /// <summary>
        /// Items cannot be inserted into a virtualized list, so a local add only marks the browser
        /// for refresh. It stops at the first added guid that is not already cached, resolves in
        /// the entity manager and passes CanInsertEntity. Nothing happens while no items are
        /// loaded.
        /// </summary>
        protected override void OnProxyEntityAdded(EntityAddedEventArgs e)
        {
            if (this.Proxy != null && e.IsLocalUpdate && this.Items.Any())
            {
                foreach (EventInsertData insertItem in e.Updates)
                {
                    if (!this.Contains(insertItem.EntityGuid))
                    {
                        IBOEntity entity = this.Proxy.EntityManager.GetEntity<IBOEntity>(insertItem.EntityGuid);
                        if (entity != null && this.CanInsertEntity(entity))
                        {
                            this.RequiresRefresh = true;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On log off, the collection's cached pages are cleaned up so no entities of the previous
        /// session stay cached.
        /// </summary>
        protected override void OnProxyLoggedOff(LoggedOffEventArgs e)
        {
            if (this.m_virtualItems != null)
            {
                this.m_virtualItems.Cleanup();
            }
        }

        /// <summary>
        /// The collection may raise this from its queue thread; BeginInvoke posts the refresh
        /// notifications to the dispatcher without blocking that thread.
        /// </summary>
        private void OnVirtualItemsIsLoadingChanged(object sender, EventArgs e)
        {
            if (this.m_virtualItems.IsLoading)
            {
                this.Dispatcher.BeginInvoke((Action)this.OnRefreshing);
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)this.OnRefreshed);
            }
        }

        #region IEntityBrowserProvider 
        public override void AddItem(BrowserItem item)
        {
            // Do nothing. We cannot add an item while we're using Data Virtualization.
        }

        /// <summary>
        /// Chains four steps through the collection's queue. getIndexFunc finds the entity's index,
        /// afterIndexCallback fetches PageSize items starting at that index, the prefetch callback
        /// recounts, and the last callback disconnects the presenter's items source and completes
        /// ar.
        /// </summary>
        public override IAsyncResult BeginEnsureVisible(Guid id, Guid specificPartition, AsyncCallback callback, object state)
        {
            var ar = new EnsureVisibleAsyncResult(callback, state);
            // Shared by the closures below: getIndexFunc writes it and afterIndexCallback reads
            // it, so the fetch relies on running after getIndexFunc has finished.
            int index = 0;

            AsyncCallback pLoadCountCallback = a =>
            {
                this.Presenter.DisconnectItemsSource();
                ar.Complete();
            };

            AsyncCallback pPrefetchCallback = a =>
            {
                this.m_virtualItems.InvalidateCount(pLoadCountCallback, null);
            };

            AsyncCallback afterIndexCallback = a => // Calculate the range to prefetch based on the index.
            {
                this.m_virtualItems.BeginFetchRange(index, PageSize, pPrefetchCallback);
            };

            Action getIndexFunc = () => // Get the index of the entity we want to highlight.
            { 
                index = this.GetIndex(id);
                ar.Index = index;
            };

            // Returns at once; callers learn the index through ar.Index and must wait for ar to
            // complete before relying on it.
            this.m_virtualItems.QueueFunc(getIndexFunc, afterIndexCallback);
            return ar;
        }

        public override void CheckAll()
        {
            this.CheckAllItems(true);
        }

        public override void ClearItems()
        {
            if (this.m_virtualItems != null)
            {
                this.m_virtualItems.Clear();
            }
        }

        /// <summary>
        /// Answers from the collection's own lookup of loaded items, without querying the entity
        /// manager.
        /// </summary>
        public override bool Contains(Guid id)
        {
            BrowserItem item;

            return this.m_virtualItems.TryGetValue(id, out item);
        }

        /// <summary>
        /// Returns 0 when there is no presenter. With a data source, it counts only the guids the
        /// entity manager resolves, matching the filter FetchRange applies to the same source.
        /// Otherwise it asks the server for a count across EntityTypes.
        /// </summary>
        public virtual int FetchCount()
        {
            int count = 0;
            if (this.Presenter == null)
            {
                return count;
            }

            if (this.Filter != null && this.Filter.DataSource != null)
            {
                // Iterates a snapshot copy of the data source rather than the filter's own
                // enumerable.
                List<Guid> dataSource = new List<Guid>(this.Filter.DataSource);
                foreach (Guid guid in dataSource)
                {
                    IBOEntity entity = this.Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entity != null)
                    {
                        count++;
                    }
                }
            }
            else
            {
                int timeStart = Environment.TickCount;
                try
                {
                    // With no entity types the count stays 0, so the collection shows an empty
                    // list without issuing a query.
                    if (this.EntityTypes.Count > 0)
                    {
                        count = this.QueryEntityCount(this.EntityTypes);
                    }
                }
                finally // Make sure we always write the timing, even in case of exception.
                {
                    int timeEnd = Environment.TickCount;
                    Console.WriteLine("FetchCount took {0} ms for {1} entities.", timeEnd - timeStart, this.EntityTypes.Count);
                }
            }

            return count;
        }

        /// <summary>
        /// Fetch the data. Note that this cannot be async because it gets called by the AsyncVirtualizingCollection in the queue thread.
        /// </summary>
        public IList<BrowserItem> FetchRange(int startIndex, int count)
        {
            // Without a presenter, an empty page is returned so the collection still receives a
            // non-null list.
            if (this.Presenter == null)
            {
                return new List<BrowserItem>();
            }

            IList<BrowserItem> lst = null;
            IEnumerable<Guid> entities;
            if (this.Filter != null && this.Filter.DataSource != null)
            {
                // Applies the same resolvable-guid filter as FetchCount before paging, so indexes
                // line up with the count. ToList runs the whole query here on the queue thread.
                entities = this.Filter.DataSource.Where(guid => this.Proxy.EntityManager.GetEntity<IBOEntity>(guid) != null).Skip(startIndex).Take(count).ToList();
            }
            else
            {
                entities = this.Fetch(startIndex, count);
            }

            // BuildItems reads Presenter.CheckedItems and creates items, so it runs on the
            // dispatcher together with OnRefreshed.
            Action addToTree = () =>
            {
                lst = this.BuildItems(entities);
                this.OnRefreshed();
            };

            // Invoke blocks the queue thread until addToTree has run, which guarantees lst is
            // assigned before it is returned.
            this.Dispatcher.Invoke(addToTree);
            return lst;
        }

        /// <summary>
        /// Yields at most one index, because TryGetValue wraps a single cached item; items the
        /// collection cannot place (negative IndexOf) are skipped.
        /// </summary>
        public override void IndexesOf(Guid id, out IList<int> indexes)
        {
            indexes = new List<int>();
            IList<BrowserItem> items;
            if (this.TryGetValue(id, out items))
            {
                foreach (BrowserItem item in items)
                {
                    int index = this.m_virtualItems.IndexOf(item);
                    if (index >= 0)
                    {
                        indexes.Add(index);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server for the first entity whose name starts with the search text and returns
        /// its zero-based position, or -1 when there are no entity types or no match. For example,
        /// a returned index of 5 gives 4.
        /// </summary>
        public int PerformTextSearch(string search)
        {
            if (this.EntityTypes.Count > 0)
            {
                EntityPageQuery pageQuery = new EntityPageQuery();
                pageQuery.EntityTypes.AddRange(this.EntityTypes);
                pageQuery.Name = search;
                pageQuery.NameSearchMode = StringSearchMode.StartsWith;
                pageQuery.ReturnIndexes = true;
                pageQuery.MaxResultsCount = 1;

                // A Role entry is added for each configured role type, carrying that type's
                // external system type as the subtype byte; the same expansion is repeated in
                // every query builder below.
                if (pageQuery.EntityTypes.Contains(EntityType.Role))
                {
                    foreach (var roleTypeGuid in this.RoleTypes)
                    {
                        pageQuery.EntityTypes.Add(EntityType.Role, new[] { (byte)Define.RoleGuids.GetExternalSystemType(roleTypeGuid) });
                    }
                }

                // Custom entities are narrowed to the resolved custom entity types.
                if (pageQuery.EntityTypes.Contains(EntityType.CustomEntity))
                {
                    foreach (var customType in this.ResolvedCustomEntityTypes)
                    {
                        pageQuery.CustomTypes.Add(customType);
                    }
                }

                if (this.EntityOwnerTypes != null)
                {
                    pageQuery.EntityExternalSystemTypes = this.EntityOwnerTypes;
                }

                Synergis.Common.Interfaces.WFEntityQueryResult queryResult = this.Proxy.EntityManager.ExecuteEntityQuery(pageQuery);
                if (queryResult.ReturnedEntitiesWithIndex.Count > 0)
                {
                    // MaxResultsCount is 1, so the loop returns on its first entry; the server's
                    // index is 1-based, hence the minus one.
                    foreach (var kvp in queryResult.ReturnedEntitiesWithIndex)
                    {
                        var index = (int)kvp.Value - 1;
                        return index;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Refresh the data returned by the data virtualization. We'll recount and re-fetch the pages according to our new filter.
        /// </summary>
        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            // OnRefreshing is raised before the filter changes. IsFiltered is true only for a
            // non-null filter that reports itself valid.
            this.OnRefreshing();

            this.UpdateShowLogicalId();
            this.Filter = filter;
            this.IsFiltered = filter != null && filter.IsValid;

            IAsyncResult result;
            if (filter != null && filter.DataSource != null)
            {
                // A data source filter first prefetches its entities, then invalidates the count,
                // so the later fetches find them in the entity manager.
                result = this.InsertEntities(filter.DataSource.ToList(), callback, state);
            }
            else
            {
                // Without a data source, invalidating the count makes the collection call
                // FetchCount and reload its pages with the new Filter.
                result = this.m_virtualItems.InvalidateCount(callback, state);
            }

            return result;
        }

        /// <summary>
        /// The recount is requested 500 ms later rather than immediately, after the item has been
        /// removed from the collection.
        /// </summary>
        public override void RemoveItem(BrowserItem item)
        {
            this.m_virtualItems.Remove(item);
            this.m_virtualItems.DeferInvalidateCount(TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Returns a one-item list when the guid is loaded; otherwise items stays null and the
        /// result is false, including after Dispose has cleared the collection.
        /// </summary>
        public override bool TryGetValue(Guid id, out IList<BrowserItem> items)
        {
            items = null;
            BrowserItem item;
            if (this.m_virtualItems != null && this.m_virtualItems.TryGetValue(id, out item))
            {
                items = new List<BrowserItem> { item };
            }

            return items != null;
        }

        public override void UncheckAll()
        {
            this.CheckAllItems(false);
        }
        #endregion

        /// <summary>
        /// Builds the base query shared by fetching, counting and index lookup. It requests only
        /// guid, type id, name and masked flags, and excludes entities whose SC_STATE_UNFORGIVEN
        /// state is on. Derived classes can override it to add conditions.
        /// </summary>
        protected virtual EntityPageQuery CreatePageQuery()
        {
            var pageQuery = new EntityPageQuery();
            pageQuery.ValidFlag = ValidFlags.PollingGuid | ValidFlags.PollingTypeId | ValidFlags.Name | ValidFlags.IsMasked;

            pageQuery.State.StateMustBeOff(States.SC_STATE_UNFORGIVEN);

            var isOverInLimit = false;
            var excludedEntities = (this.ExcludedEntities != null ? this.ExcludedEntities.ToList() : new List<Guid>());
            var excludedSystemEntities = new List<Guid>();
            // The excluded list is only inspected when it holds more than 1000 guids.
            if (excludedEntities.Count > 1000)
            {
                foreach (var guid in excludedEntities)
                {
                    if (Synergis.Common.Guids.IsDefaultSystemGuid(guid))
                    {
                        excludedSystemEntities.Add(guid);
                    }
                }

                // The excluded list is trimmed only when the non-system guids alone exceed 1000.
                // For example, 1500 excluded with 100 default system guids leaves 1400, so only
                // the 100 system guids are sent. With 1050 excluded and 100 system guids, 950
                // remain and all 1050 are sent.
                if (excludedEntities.Count - excludedSystemEntities.Count > 1000)
                {
                    isOverInLimit = true;
                }
            }
            pageQuery.ExcludedGuids = isOverInLimit ? excludedSystemEntities : excludedEntities;

            // Derived state conditions are applied last, after the exclusions are set.
            this.ApplyQueryStates(pageQuery);

            return pageQuery;
        }

        /// <summary>
        /// Returns the guids for positions startIndex to startIndex + count - 1, reading them from
        /// a single server page. A misaligned start doubles the page size. For example, startIndex
        /// 50 and count 100 give pageSize 200 and page 0, so server page 1 covers 0 to 199.
        /// </summary>
        protected virtual IEnumerable<Guid> Fetch(int startIndex, int count)
        {
            if (this.EntityTypes.Count == 0)
            {
                return new List<Guid>();
            }

            // We want to setup the pagesize such that we always fetch from a single page,
            // even if that means fetching more than requested.
            int pageSize = count;
            if ((startIndex % pageSize) != 0)
            {
                pageSize = count * 2;
            }

            // Calculate the actual page we're looking at.
            int page = startIndex / pageSize; // This truncates down.


            // Setup the query
            EntityPageQuery pageQuery = this.CreatePageQuery();
            // A clone of EntityTypes is added, so the role and custom additions below change only
            // the query.
            pageQuery.EntityTypes.AddRange(((ICloneable)this.EntityTypes).Clone() as IEntityTypeCollection);
            if (this.Filter != null && !string.IsNullOrEmpty(this.Filter.TextFilter))
            {
                pageQuery.Name = this.Filter.TextFilter;
                pageQuery.NameSearchMode = StringSearchMode.Substring;
            }

            if (pageQuery.EntityTypes.Contains(EntityType.Role))
            {
                foreach (var roleTypeGuid in this.RoleTypes)
                {
                    pageQuery.EntityTypes.Add(EntityType.Role, new[] { (byte)Define.RoleGuids.GetExternalSystemType(roleTypeGuid) });
                }
            }

            if (pageQuery.EntityTypes.Contains(EntityType.CustomEntity))
            {
                foreach (var customType in this.ResolvedCustomEntityTypes)
                {
                    pageQuery.CustomTypes.Add(customType);
                }
            }

            if (this.EntityOwnerTypes != null)
            {
                pageQuery.EntityExternalSystemTypes = this.EntityOwnerTypes;
            }

            // The server numbers pages from 1, while the page computed above starts at 0.
            pageQuery.Page = page + 1; // Page is 1-based.
            pageQuery.PageSize = pageSize;

            // Lets derived classes adjust the query after all the standard conditions are set.
            this.OnBeforeQueryLaunched(pageQuery);

            List<Guid> results = new List<Guid>();

            Synergis.Common.Interfaces.WFEntityQueryResult queryResult = this.Proxy.EntityManager.ExecuteEntityQuery(pageQuery);
            results.AddRange(queryResult.Results);

            // The text filter can add rows beyond the paged query. These are hits on the system
            // configuration name and on logical IDs, and they are appended after the page's
            // results.
            if (this.Filter != null && !string.IsNullOrEmpty(this.Filter.TextFilter))
            {
                string systemConfigurationName = this.Proxy.EntityManager.SystemConfiguration.Name;
                string searchTerm = this.Filter.TextFilter;
                // The match is a case-insensitive substring test on the system configuration's
                // name; on a match the same query is rerun with exact matching on
                // TLanguage.GetString(87).
                if (!string.IsNullOrEmpty(searchTerm) && systemConfigurationName.ToLower().Contains(searchTerm.ToLower()))
                {
                    pageQuery.Name = TLanguage.GetString(87);
                    pageQuery.NameSearchMode = StringSearchMode.Exact;
                    var systemConfigurationQueryResult = this.Proxy.EntityManager.ExecuteEntityQuery(pageQuery);
                    results.AddRange(systemConfigurationQueryResult.Results);
                }

                int logicalId;
                // Logical ID hits are appended only for the first page, and only when
                // ShowLogicalId is set and the whole filter text parses as an integer.
                if (page == 0 && this.ShowLogicalId && int.TryParse(this.Filter.TextFilter, out logicalId))
                {
                    var queryResultByLogicalId = this.SearchLogicalIdQueryFetch(logicalId);
                    if (queryResultByLogicalId != null)
                    {
                        results.AddRange(queryResultByLogicalId.Results);
                    }
                }
            }

            // Extract eventual would-be retrieved data left over from the previous page so we're missing data on our first page.
            var remainder = startIndex - (page * pageSize);
            results.RemoveRange(0, remainder);

            // Trim excess data from the last page.
            if (results.Count > count)
            {
                results.RemoveRange(count, results.Count - count);
            }

            // Pre-fetching
            EntityGuidQuery prefetchQuery = new EntityGuidQuery();
            foreach (var guid in results)
            {
                prefetchQuery.AddQuery(guid, EntityType.Entity, ValidFlags.ExtraData);
            }

            this.Proxy.EntityManager.ExecuteEntityQuery(prefetchQuery);

            var lstAPs = new List<IBOAccessPoint>();

            // The second prefetch uses type-specific flags: doors and elevators add
            // DistributedSite, and access points add State and are collected for the parent group
            // step. Guids the entity manager does not resolve are skipped.
            prefetchQuery = new EntityGuidQuery();
            foreach (var guid in results)
            {
                IBOEntity boEntity = this.Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (boEntity != null)
                {
                    var flags = ValidFlags.ExtraData | ValidFlags.ResolveType | ValidFlags.ReferenceForeignKeysOnly;
                    if (boEntity.Type == EntityType.Door || boEntity.Type == EntityType.Elevator)
                    {
                        flags |= ValidFlags.DistributedSite;
                    }

                    if (boEntity.Type == EntityType.AccessPoint)
                    {
                        flags |= ValidFlags.State;
                        lstAPs.Add(boEntity as IBOAccessPoint);
                    }

                    this.PrefetchValidFlags = flags;

                    prefetchQuery.AddQuery(guid, boEntity.Type, this.PrefetchValidFlags);
                }
            }

            this.Proxy.EntityManager.ExecuteEntityQuery(prefetchQuery);

            prefetchQuery = new EntityGuidQuery();

            // Parent access point groups are queued once each; the QueryData key check skips
            // access points that share a group.
            foreach (var ap in lstAPs)
            {
                Guid apgGuid = ap.GetParentAPG();

                if (!prefetchQuery.QueryData.ContainsKey(apgGuid))
                {
                    prefetchQuery.AddQuery(apgGuid, EntityType.Entity, ValidFlags.ExtraData);
                }
            }

            var apgList = this.Proxy.EntityManager.ExecuteEntityQuery(prefetchQuery);

            prefetchQuery = new EntityGuidQuery();

            // The last prefetch loads state and poll status only for parents that resolve as
            // AccessPointGroup.
            var prefetchValidFlags = ValidFlags.ExtraData | ValidFlags.State | ValidFlags.EntityPollStatus;

            foreach (var guid in apgList.Results)
            {
                var apgBOEntity = this.Proxy.EntityManager.GetEntity<IBOAccessPointGroup>(guid);

                if (apgBOEntity != null)
                {
                    if (apgBOEntity.Type == EntityType.AccessPointGroup)
                    {
                        prefetchQuery.AddQuery(guid, EntityType.AccessPointGroup, prefetchValidFlags);
                    }
                }
            }

            this.Proxy.EntityManager.ExecuteEntityQuery(prefetchQuery);

            // Only guids are returned; FetchRange turns them into BrowserItems on the dispatcher.
            return results;
        }

        /// <summary>
        /// Search for a particular logical ID.
        /// </summary>
        private Synergis.Common.Interfaces.WFEntityQueryResult SearchLogicalIdQueryFetch(int logicalId)
        {
            // Returns null when there are no entity types, so Fetch appends nothing.
            if (this.EntityTypes.Count == 0)
            {
                return null;
            }

            // Setup the query
            var pageQuery = this.CreatePageQuery();
            pageQuery.EntityTypes.AddRange(this.EntityTypes);

            // The name is cleared so only the logical ID selects entities; no page or page size is
            // set, so all matches are returned.
            pageQuery.Name = null;
            pageQuery.LogicalId = logicalId;

            if (pageQuery.EntityTypes.Contains(EntityType.Role))
            {
                foreach (var roleTypeGuid in this.RoleTypes)
                {
                    pageQuery.EntityTypes.Add(EntityType.Role, new[] { (byte)Define.RoleGuids.GetExternalSystemType(roleTypeGuid) });
                }
            }

            if (pageQuery.EntityTypes.Contains(EntityType.CustomEntity))
            {
                foreach (var customType in this.ResolvedCustomEntityTypes)
                {
                    pageQuery.CustomTypes.Add(customType);
                }
            }

            if (this.EntityOwnerTypes != null)
            {
                pageQuery.EntityExternalSystemTypes = this.EntityOwnerTypes;
            }

            this.OnBeforeQueryLaunched(pageQuery);

            return this.Proxy.EntityManager.ExecuteEntityQuery(pageQuery);
        }

        /// <summary>
        /// Guids in ExcludedEntities are never selectable, even when they appear in the list;
        /// everything else defers to the base rule.
        /// </summary>
        public override bool IsSelectable(BrowserItem item)
        {
            if (this.ExcludedEntities != null)
            {
                if (this.ExcludedEntities.Contains(item.Guid))
                    return false;
            }
            return base.IsSelectable(item);
        }

        /// <summary>
        /// Querys the count of entities of the provided entity type.
        /// </summary>
        protected int QueryEntityCount(EntityType entityType)
        {
            // Wraps a single type with an empty subtype array and delegates to the collection
            // overload.
            EntityTypeCollection entityTypes = new EntityTypeCollection();
            entityTypes.Add(entityType, new byte[0]);
            return this.QueryEntityCount(entityTypes);
        }

        /// <summary>
        /// Querys the count of entities of the provided entity types.
        /// </summary>
        protected virtual int QueryEntityCount(IEntityTypeCollection entityTypes)
        {
            // Sums the server's count for the query, plus 1 when the text filter matches the
            // system configuration name and SystemConfiguration is among the types, plus the
            // logical ID matches. It returns 0 for no entity types or when Proxy is null.
            int count = 0;
            if (entityTypes.Count == 0)
            {
                return count;
            }

            var isFilteredQuery = this.Filter != null && !string.IsNullOrEmpty(this.Filter.TextFilter);

            // There's no need to re-run the complex query again for every entity type,
            // so the EntityPageQuery with CountOnly = true is used instead.
            var pageQuery = this.CreatePageQuery();
            pageQuery.EntityTypes.AddRange(((ICloneable)entityTypes).Clone() as IEntityTypeCollection);
            pageQuery.CountOnly = true;
            // Only a count is needed, so no entity data is requested.
            pageQuery.ValidFlag = ValidFlags.None;
            if (isFilteredQuery)
            {
                pageQuery.Name = this.Filter.TextFilter;
                pageQuery.NameSearchMode = StringSearchMode.Substring;
            }

            if (pageQuery.EntityTypes.Contains(EntityType.Role))
            {
                foreach (var roleTypeGuid in this.RoleTypes)
                {
                    pageQuery.EntityTypes.Add(EntityType.Role, new[] { (byte)Define.RoleGuids.GetExternalSystemType(roleTypeGuid) });
                }
            }

            if (pageQuery.EntityTypes.Contains(EntityType.CustomEntity))
            {
                foreach (var customType in this.ResolvedCustomEntityTypes)
                {
                    pageQuery.CustomTypes.Add(customType);
                }
            }

            if (this.EntityOwnerTypes != null)
            {
                pageQuery.EntityExternalSystemTypes = this.EntityOwnerTypes;
            }

            this.OnBeforeQueryLaunched(pageQuery);

            if (this.Proxy != null)
            {
                var queryResult = this.Proxy.EntityManager.ExecuteEntityQuery(pageQuery);
                count += queryResult.ResultCount;

                // These additions mirror the extra rows Fetch appends, so the count covers them.
                if (this.Filter != null && !string.IsNullOrEmpty(this.Filter.TextFilter))
                {
                    var systemConfiguration = this.Proxy.EntityManager.SystemConfiguration;
                    if (systemConfiguration != null)
                    {
                        string systemConfigurationName = systemConfiguration.Name;
                        string searchTerm = this.Filter.TextFilter;
                        if (!string.IsNullOrEmpty(searchTerm) && systemConfigurationName != null &&
                            systemConfigurationName.ToLower().Contains(searchTerm.ToLower()) && pageQuery.EntityTypes.Contains(EntityType.SystemConfiguration))
                        {
                            count++;
                        }
                    }

                    int logicalId;
                    // Every logical ID match is added to the count. For example, the filter "12"
                    // with ShowLogicalId gives the substring name matches plus the entities whose
                    // logical ID is 12.
                    if (this.ShowLogicalId && int.TryParse(this.Filter.TextFilter, out logicalId))
                    {
                        int tmp = this.SearchLogicalIdQueryEntityCount(entityTypes, logicalId);
                        count += tmp;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Querys the count of entities of the provided entity types.
        /// </summary>
        private int SearchLogicalIdQueryEntityCount(IEntityTypeCollection entityTypes, int logicalId)
        {
            // Counts the entities whose logical ID equals logicalId, with Name cleared so the name
            // plays no part. It returns 0 when there are no types or no Proxy.
            int count = 0;
            if (entityTypes.Count == 0)
            {
                return count;
            }

            // Query.
            var pageQuery = this.CreatePageQuery();
            pageQuery.EntityTypes.AddRange(entityTypes);
            pageQuery.CountOnly = true;
            pageQuery.ValidFlag = ValidFlags.None;

            pageQuery.Name = null;
            pageQuery.LogicalId = logicalId;

            if (pageQuery.EntityTypes.Contains(EntityType.Role))
            {
                foreach (var roleTypeGuid in this.RoleTypes)
                {
                    pageQuery.EntityTypes.Add(EntityType.Role, new[] { (byte)Define.RoleGuids.GetExternalSystemType(roleTypeGuid) });
                }
            }

            if (pageQuery.EntityTypes.Contains(EntityType.CustomEntity))
            {
                foreach (var customType in this.ResolvedCustomEntityTypes)
                {
                    pageQuery.CustomTypes.Add(customType);
                }
            }

            if (this.EntityOwnerTypes != null)
            {
                pageQuery.EntityExternalSystemTypes = this.EntityOwnerTypes;
            }

            this.OnBeforeQueryLaunched(pageQuery);

            if (this.Proxy != null)
            {
                Synergis.Common.Interfaces.WFEntityQueryResult queryResult = this.Proxy.EntityManager.ExecuteEntityQuery(pageQuery);
                count = queryResult.ResultCount;
            }

            return count;
        }

        /// <summary>
        /// Runs on the dispatcher from FetchRange. It prefetches the types, skips guids the entity
        /// manager cannot resolve, and keeps only items that CanAddItem accepts, so a page can hold
        /// fewer items than guids.
        /// </summary>
        private IList<BrowserItem> BuildItems(IEnumerable<Guid> guids)
        {
            List<Guid> lstGuids = new List<Guid>(guids);
            List<BrowserItem> lstBrowserItem = new List<BrowserItem>(lstGuids.Count);
            PrefetchHelper.PrefetchEntitiesStandard(this.Proxy, lstGuids, ValidFlags.ResolveType);

            foreach (Guid guid in lstGuids)
            {
                IBOEntity boEntity = this.Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                if (boEntity != null)
                {
                    BrowserItem item = this.CreateBrowserItem(boEntity);

                    // Newly created items take their checked state from the presenter's checked
                    // guids, so checks survive pages being reloaded.
                    if (this.Presenter.CheckedItems.Contains(guid))
                    {
                        item.IsChecked = true;
                    }

                    if (this.CanAddItem(item))
                    {
                        lstBrowserItem.Add(item);
                    }
                    else
                    {
                        // A rejected item goes through RemoveItem, which removes it from the
                        // collection and defers a recount so the total drops.
                        this.RemoveItem(item);
                    }
                }
            }

            return lstBrowserItem;
        }

        /// <summary>
        /// Checks or unchecks items only when the whole result fits in one page (Count at most
        /// PageSize); larger results are left unchanged.
        /// </summary>
        private void CheckAllItems(bool isChecked)
        {
            if (this.m_virtualItems.Count <= PageSize)
            {
                List<BrowserItem> items = new List<BrowserItem>(PageSize);
                // The items are copied out first so IsChecked is set after enumerating the
                // collection, not during it.
                foreach (BrowserItem item in this.m_virtualItems)
                {
                    items.Add(item);
                }

                foreach (BrowserItem item in items)
                {
                    item.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Returns the view index of a loaded item, otherwise the server-side index from
        /// GetIndexes, or -1 when neither finds the entity.
        /// </summary>
        private int GetIndex(Guid id)
        {
            // If we already have it in the cache, no need to compute it again.
            BrowserItem item;
            if (this.m_virtualItems.TryGetValue(id, out item))
            {
                return this.m_view.IndexOf(item);
            }
            else // Search the database.
            {
                // Set the index of the entity we want to focus
                List<int> indexList = this.GetIndexes(new List<Guid> { id });
                if (indexList.Count > 0)
                {
                    return indexList[0];
                }
            }
            return -1;
        }

        /// <summary>
        /// Get the indexes of the input entities in the result set.
        /// </summary>
        private List<int> GetIndexes(IEnumerable<Guid> lst)
        {
            // Converts the server's 1-based indexes to zero-based positions; returns an empty list
            // for a null input or when there are no entity types.
            List<int> indexList = new List<int>();

            // Do the query only if we have a least one entity type.
            if (lst != null && this.EntityTypes.Count > 0)
            {
                // Query the list of entities
                EntityPageQuery pgQuery = CreatePageQuery();
                pgQuery.EntityTypes.AddRange(this.EntityTypes);
                pgQuery.EntityGuids.Clear();
                pgQuery.EntityGuids.AddRange(lst);
                // Only indexes are needed, so no entity data is requested.
                pgQuery.ValidFlag = ValidFlags.None;
                pgQuery.ReturnIndexes = true;

                this.OnBeforeQueryLaunched(pgQuery);
                Synergis.Common.Interfaces.WFEntityQueryResult queryResult = this.Proxy.EntityManager.ExecuteEntityQuery(pgQuery);

                if (queryResult.ReturnedEntitiesWithIndex.Count > 0)
                {
                    indexList.Capacity = queryResult.ReturnedEntitiesWithIndex.Count;
                    foreach (KeyValuePair<Guid, long> kvp in queryResult.ReturnedEntitiesWithIndex)
                    {
                        indexList.Add((int)kvp.Value - 1);
                    }
                }
            }

            return indexList;
        }

        /// <summary>
        /// Prefetches the data source's entities before invalidating the count, so the count and
        /// fetches run against entities already loaded.
        /// </summary>
        private IAsyncResult InsertEntities(IEnumerable<Guid> lst, AsyncCallback callback, object state)
        {
            this.PrefetchEntities(lst);
            return this.m_virtualItems.InvalidateCount(callback, state);
        }

        /// <summary>
        /// Owned by this instance: created in the constructor and disposed and set to null in
        /// Dispose.
        /// </summary>
        private AsyncVirtualizingCollection m_virtualItems;
    }
}
