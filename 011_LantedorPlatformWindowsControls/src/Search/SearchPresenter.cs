/*
 * Runs one entity search at a time for a WPF view. Callers gather the entity-type, application,
 * role, owner and exclusion settings, call Initialize with a workspace, then call Search. The
 * provider is created lazily from the workspace's search service and filled from these settings
 * plus the current user's page size and search mode, and the presenter subscribes to its
 * SearchCompleted before launching. On completion the presenter trims the page, prefetches
 * entities in the background and keeps only the available ones. It then raises SearchCompleted
 * through the dispatcher captured at construction. Search sets the activated flag and only the
 * completion handler clears it, so a Search call made while one is pending is ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Resources;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Platform.Windows.Controls.Search.Fields;
using Lantedor.Platform.Windows.Controls.Search.Filters;
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Threading.Tasks;

namespace Lantedor.Platform.Windows.Controls.Search
{
    public class SearchPresenter : DependencyObject, IDisposable
    {
        private readonly List<ApplicationType> m_colAvailableApplicationTypes = new List<ApplicationType>();
        private readonly List<ExternalSystemType> m_entityOwnerTypes = new List<ExternalSystemType>();
        private readonly List<Guid> m_excludedEntities = new List<Guid>();
        /// <summary>
        /// Captured on the constructing thread, and completion notifications are marshalled back
        /// through it.
        /// </summary>
        private readonly Dispatcher m_currentDispatcher;
        private int m_itemsCount;
        /// <summary>
        /// Holds the GUIDs kept from the last completed search, and ItemsCount mirrors its count.
        /// </summary>
        private readonly IList<Guid> m_results = new List<Guid>();
        private readonly List<Guid> m_roleTypes = new List<Guid>();
        private SearchProviderBase m_provider;
        private Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilterBase m_searchFilter;
        /// <summary>
        /// Loaded once from the current user on the first use of PageSize or SearchMode, then
        /// cached.
        /// </summary>
        private SearchParameters m_searchParameters;
        /// <summary>
        /// True from the start of Search until its completion handler finishes. It blocks
        /// overlapping searches and makes completions that arrive outside a search be ignored.
        /// </summary>
        private bool m_searchPresenterActivated;

        public SearchPresenter()
        {
            this.EntityTypeMask = new EntityTypeDataFilterSet();
            this.Page = 1;
            this.CanExecutePreviousPage = false;
            this.CanExecuteNextPage = false;
            m_currentDispatcher = Dispatcher.CurrentDispatcher;
        }

        public List<ApplicationType> AvailableApplicationTypes
        {
            get { return m_colAvailableApplicationTypes; }
        }

        /// <summary>
        /// True when the last result held more GUIDs than PageSize. It also selects page trimming
        /// in ResultItems and AddResults.
        /// </summary>
        public bool CanExecuteNextPage { get; private set; }

        /// <summary>
        /// True only when the last search returned a result and Page is above 1.
        /// </summary>
        public bool CanExecutePreviousPage { get; private set; }

        /// <summary>
        /// Gets or sets the entity type mask.
        /// </summary>
        public EntityTypeDataFilterSet EntityTypeMask { get; set; }

        public List<ExternalSystemType> EntityOwnerTypes
        {
            get { return m_entityOwnerTypes; }
        }

        /// <summary>
        /// Gets the collection of entity type
        /// </summary>
        public ICollection<EntityType> EntityTypes
        {
            get { return EntityTypeMask.EntityTypes; }
        }

        public List<Guid> ExcludedItems
        {
            get
            {
                return m_excludedEntities;
            }
        }

        /// <summary>
        /// The collection of displayable fields. Used to initialize the grid view.
        /// </summary>
        public IFieldCollection Fields
        {
            get
            {
                return Provider.Fields;
            }
        }

        /// <summary>
        /// Gets the filters collection
        /// </summary>
        public List<FilterBase> Filters
        {
            // The filter set is taken from the provider once. Its entity types and role types are
            // copied from the mask and RoleTypes at that first access only, so later changes to
            // them are not pushed into it.
            get
            {
                // Only create the search filter when needed, this helps to cut down start up time
                if (m_searchFilter == null)
                {
                    m_searchFilter = Provider.SearchFilter as Lantedor.Platform.Windows.Controls.Search.Filters.SearchFilterBase;
                    if (m_searchFilter != null)
                    {
                        m_searchFilter.EntityTypes.Clear();
                        m_searchFilter.EntityTypes.IntersectWith(EntityTypeMask);
                        m_searchFilter.RoleTypes.Clear();
                        foreach (Guid roleType in RoleTypes)
                        {
                            m_searchFilter.RoleTypes.Add(roleType);
                        }
                    }
                }

                return m_searchFilter.Filters;
            }
        }

        /// <summary>
        /// Gets a value indicating if the presenter is in search state.
        /// </summary>
        public bool IsSearchActivated => m_searchPresenterActivated;

        /// <summary>
        /// Gets the number of items returned by the last search.
        /// </summary>
        public int ItemsCount => m_itemsCount;

        /// <summary>
        /// Gets or sets the search start index. <code>Page</code> is a one-based index.
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// Gets or sets the search provider.
        /// </summary>
        public IEntitySearchProvider Provider
        {
            // Created at most once, and only after Initialize has set Workspace; before that it
            // returns null. The new provider's entity types are reset to the mask, and
            // OnProviderChanged reads Provider again, which returns the stored instance instead of
            // recursing.
            get
            {
                if (m_provider == null && Workspace != null)
                {
                    var searchService = ((Lantedor.Workspace.IWorkspace) Workspace).Services.Get<ISearchService>();
                    if (searchService != null)
                    {
                        m_provider =
                            searchService.CreateEntitySearchProvider(new EntityTypeCollection(EntityTypes),
                                                                        AvailableApplicationTypes, RoleTypes,
                                                                        EntityOwnerTypes) as SearchProviderBase;
                    }

                    if (m_provider != null)
                    {
                        m_provider.EntityTypes.Clear();
                        m_provider.EntityTypes.IntersectWith(EntityTypeMask);
                        OnProviderChanged();
                    }
                }
                return m_provider;
            }
            set
            {
                // The old provider's handler is detached only if it reports a subscription, so a
                // later Search subscribes the new one. A value that is not a SearchProviderBase is
                // stored as null, which lets the getter create a provider lazily.
                if (!ReferenceEquals(m_provider, value))
                {
                    IEntitySearchProvider oldProvider = m_provider;
                    if (oldProvider != null && oldProvider.AlreadySubscribeToSearchCompleted)
                    {
                        oldProvider.SearchCompleted -= OnSearchCompleted;
                    }
                    m_provider = value as SearchProviderBase;
                    OnProviderChanged();
                }
            }
        }

        /// <summary>
        /// Datastore proxy of the search.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the items collection view.
        /// </summary>
        public ICollectionView ResultItems
        {
            get
            {
                if (m_provider == null)
                {
                    return null;
                }

                // When a next page exists, the view trimmed to the page size is returned instead
                // of the full one.
                if (CanExecuteNextPage)
                {
                    return m_provider.GetResultsViewTrimmedToPageSize();
                }

                return m_provider.ResultsView;
            }
        }

        public List<Guid> RoleTypes
        {
            get { return m_roleTypes; }
        }

        /// <summary>
        /// TaskWorkspace containing the search presenter. <b>Must</b> be set before calling Search(...) method.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// PageSize and SearchMode both read Proxy, so Initialize must run first. A user that is
        /// not a TBOUser leaves the SearchParameters defaults.
        /// </summary>
        private int PageSize
        {
            get
            {
                if (m_searchParameters == null)
                {
                    m_searchParameters = RetrieveSearchParameters(Proxy);
                }
                return m_searchParameters.PageSize;
            }
        }

        private StringSearchMode SearchMode
        {
            get
            {
                if (m_searchParameters == null)
                {
                    m_searchParameters = RetrieveSearchParameters(Proxy);
                }
                return m_searchParameters.SearchMode;
            }
        }

        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;
        public event EventHandler ProviderChanged;
        public event EventHandler SearchCompleted;
        public event EventHandler<EntityQueryCompletedEventArgs> FilterResults;

        /// <summary>
        /// Reading Provider here can create a provider if none exists yet and a workspace is set.
        /// Every filter in the cached set is disposed and the set is dropped, so a later Filters
        /// access fetches it again from the provider.
        /// </summary>
        public void Dispose()
        {
            if (Provider != null && Provider.AlreadySubscribeToSearchCompleted)
            {
                Provider.SearchCompleted -= OnSearchCompleted;
            }

            if (m_searchFilter != null &&
                m_searchFilter.Filters != null)
            {
                foreach (FilterBase filter in m_searchFilter.Filters)
                {
                    filter.Dispose();
                }
                m_searchFilter = null;
            }
        }

        /// <summary>
        /// Static callback in the shape of a dependency-property change handler. It forwards to the
        /// instance when the sender is a SearchPresenter.
        /// </summary>
        protected static void OnPropertyProviderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var presenter = sender as SearchPresenter;
            if (presenter != null)
            {
                presenter.OnProviderChanged();
            }
        }

        protected void OnProviderChanged()
        {
            // Reading Provider may trigger its lazy creation, and the event is raised only when a
            // provider exists.
            if (Provider != null)
            {
                var handler = ProviderChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ignores completions when no search is active. A null e, which Search passes when the
        /// mask is empty, skips FilterResults, clears both paging flags and the results, and still
        /// raises SearchCompleted with ItemsCount 0.
        /// </summary>
        private async void OnSearchCompleted(object sender, EntityQueryCompletedEventArgs e)
        {
            if (!m_searchPresenterActivated)
                return;

            EventHandler<EntityQueryCompletedEventArgs> filterResults = FilterResults;
            if (filterResults != null && e != null)
            {
                filterResults(this, e);
            }

            // Paging flags are computed before AddResults because the trim there depends on
            // CanExecuteNextPage.
            RefreshCanExecuteCommands(e);

            await AddResults(e);

            m_itemsCount = m_results.Count;
            // SearchCompleted is raised on the captured dispatcher because this method continues
            // after awaiting background work.
            await m_currentDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) delegate
            {
                if (SearchCompleted != null)
                    SearchCompleted(this, EventArgs.Empty);
            });

            // Cleared last, so a Search started from a SearchCompleted handler is still ignored.
            m_searchPresenterActivated = false;
        }

        public void AddApplicationToFilters(ApplicationType applicationType)
        {
            // Duplicate application types are ignored.
            if (!m_colAvailableApplicationTypes.Contains(applicationType))
            {
                m_colAvailableApplicationTypes.Add(applicationType);
            }
        }

        /// <summary>
        /// Adds one type to the mask unless it is already there, with a null subtype filter. The
        /// type is added only if security displays it, its feature is available and its definition
        /// is displayed; this needs Proxy from Initialize.
        /// </summary>
        public void SetEntityTypeFilters(EntityType entityType, bool bSelected)
        {
            if (EntityTypeMask.ContainsAny(entityType))
            {
                return;
            }

            if (Proxy.SecurityManager.IsEntityTypeDisplayed(entityType) && FeatureAvailabilityManager.Instance.IsAvailable(entityType))
            {
                EntityTypeDefinition entityDef = GlobalTypes.GetEntityDefinition(entityType);
                if (entityDef.IsDisplayed)
                {
                    EntityTypeMask.SetSubtypeFilter(entityType, null);
                }
            }
        }

        /// <summary>
        /// This overload and the two below replace the whole mask rather than add to it. A provider
        /// or filter set that was already built keeps the types it copied earlier.
        /// </summary>
        public void SetEntityTypeFilters(EntityTypeDataFilterSet entityTypeCollection, bool isSelected)
        {
            EntityTypeMask = entityTypeCollection;
        }

        public void SetEntityTypeFilters(IEntityTypeCollection entityTypeCollection, bool isSelected)
        {
            EntityTypeMask = new EntityTypeDataFilterSet(entityTypeCollection);
        }

        public void AddEntityOwnerType(ExternalSystemType externalSystemType)
        {
            // Duplicate owner types are ignored.
            if (!m_entityOwnerTypes.Contains(externalSystemType))
            {
                m_entityOwnerTypes.Add(externalSystemType);
            }
        }

        public void SetEntityTypeFilters(IList<EntityType> lstTypes, bool isSelected)
        {
            EntityTypeMask = new EntityTypeDataFilterSet(lstTypes);
        }

        public void AddRoleType(Guid roleType)
        {
            // Duplicate role types are ignored.
            if (!m_roleTypes.Contains(roleType))
            {
                m_roleTypes.Add(roleType);
            }
        }

        /// <summary>
        /// Must run before Search. It supplies the workspace from which the provider is created and
        /// the proxy used for user settings, security and entity lookup.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;
        }

        public void Search(List<ISearchCriteria> searchFields)
        {
            // A search already in progress makes this call a no-op.
            if (this.m_searchPresenterActivated)
                return;

            // With no entity types nothing is queried. Completion is simulated with null so
            // listeners still get SearchCompleted and an empty result.
            if (EntityTypeMask == null || EntityTypeMask.EntityTypes.Count <= 0)
            {
                m_searchPresenterActivated = true;
                OnSearchCompleted(this, null);
                return;
            }

            m_searchPresenterActivated = true;

            // Order matters here: reset, fill the parameters and subscribe, add the exclusions,
            // notify listeners, then launch.
            Provider.ResetQuery();

            InitializeProviderParameters(searchFields);

            bool bTooManyExcludedItems = false;

            // This will contain the excluded items in case the list is too long
            var excludedSystemItems = new List<Guid>();

            // Workaround to prevent the search to fail when too many items are excluded:
            // Temporary SQL Server fix for preventing exception due to too may parameters in search query
            if (m_excludedEntities.Count > 1000)
            {
                // Keep only the system items
                foreach (var entityGuid in m_excludedEntities)
                {
                    if (Guids.IsDefaultSystemGuid(entityGuid))
                    {
                        excludedSystemItems.Add(entityGuid);
                    }
                }

                // Example: 1500 exclusions with 100 system GUIDs leave 1400 others, which is over
                // 1000, so only the 100 system GUIDs are sent. 1200 exclusions with 300 system
                // GUIDs leave 900, so all 1200 are sent.
                if (m_excludedEntities.Count - excludedSystemItems.Count > 1000)
                {
                    bTooManyExcludedItems = true;
                }
            }

            // Need to add custom filter for entities that cannot be edited by the given application type
            // AND that are not filtered out by the given select filter.
            if (Provider.Query is EntityPageQuery sqlProvider)
            {
                // ExcludedGuids is appended to, not replaced, and exclusions are added only when
                // the query is an EntityPageQuery.
                sqlProvider.ExcludedGuids.AddRange(bTooManyExcludedItems ? excludedSystemItems :  m_excludedEntities);
            }

            // Listeners see the query with the exclusions already added, just before launch.
            HandleBeforeQueryLaunched();

            Provider.LaunchQuery();
        }

        /// <summary>
        /// Copies the items into the owned list, so later changes to the caller's list do not
        /// affect searches.
        /// </summary>
        public void SetExcludedItems(IList<Guid> excludedEntities)
        {
            m_excludedEntities.Clear();
            foreach (Guid item in excludedEntities)
            {
                m_excludedEntities.Add(item);
            }
        }

        private static SearchParameters RetrieveSearchParameters(IDatastoreProxy proxy)
        {
            var result = new SearchParameters();
            var tBOUser = proxy.EntityManager.CurrentUser as TBOUser;
            if (tBOUser != null)
            {
                TBOUser.SearchPreference sp = tBOUser.SearchOptions;
                result.SearchMode = sp.SearchMode;
                result.PageSize = sp.PageSize;
            }
            return result;
        }

        private async Task AddResults(EntityQueryCompletedEventArgs e)
        {
            // The previous results are cleared first, so a null or empty result leaves ItemsCount
            // at 0.
            m_results.Clear();

            if (e?.Result == null || e.Result.Count <= 0)
            {
                return;
            }
            
            if (CanExecuteNextPage)
            {
                var itemsToRemove = new List<int>();
                // Example: with PageSize 50 and 51 GUIDs, only index 50 is collected. Indexes are
                // gathered from the end, so each removal leaves the pending lower indexes valid.
                for (int idx = e.Result.Count - 1; idx >= PageSize; idx--)
                {
                    itemsToRemove.Add(idx);
                }

                foreach (int idxToRemove in itemsToRemove)
                {
                    e.Result.RemoveAt(idxToRemove);
                }
            }

            // Prefetch the entities in the background
            var prefetchWorker = new TaskWorkerThread();

            await prefetchWorker.ExecuteAsync(() => Provider.PrefetchEntities(e.Result));

            foreach (Guid entityGuid in e.Result)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                // GUIDs whose entity cannot be loaded or whose type is unavailable are dropped, so
                // ItemsCount can fall below the page size even on a full page.
                if (entity == null || !FeatureAvailabilityManager.Instance.IsAvailable(entity.Type))
                {
                    continue;
                }

                m_results.Add(entityGuid);
            }
        }

        private void HandleBeforeQueryLaunched()
        {
            // The query is passed as an EntityPageQuery, so listeners get null for any other query
            // type.
            if (BeforeQueryLaunched != null)
                BeforeQueryLaunched(this, new BeforeQueryLaunchedEventArgs(Provider.Query as EntityPageQuery));
        }

        private void InitializeProviderParameters(List<ISearchCriteria> searchFields)
        {
            // Every setting is pushed to the provider before FillQuery, which builds the query
            // from them. Subscribing runs on each search but is guarded against repeats.
            Provider.Page = Page;
            Provider.PageSize = PageSize;
            Provider.SearchMode = SearchMode;
            Provider.ClearSearchFields();
            Provider.AddSearchFields(searchFields);
            Provider.RoleTypes = RoleTypes;
            Provider.EntityOwnerTypes = EntityOwnerTypes;
            Provider.FillQuery();
            SubscribeToSearchCompleted();
        }

        private void RefreshCanExecuteCommands(EntityQueryCompletedEventArgs e)
        {
            bool newCanExecutePrevious = false;
            bool newCanExecuteNext = false;

            if (e != null && e.Result != null)
            {
                // Example: Page 3 with any result enables previous. With PageSize 50, 51 GUIDs
                // enable next, but 50 do not.
                newCanExecutePrevious = Page > 1;
                newCanExecuteNext = e.Result.Count > PageSize;
            }

            this.CanExecutePreviousPage = newCanExecutePrevious;
            this.CanExecuteNextPage = newCanExecuteNext;
        }

        private void SubscribeToSearchCompleted()
        {
            // The provider's flag prevents a second subscription, which would otherwise run
            // OnSearchCompleted twice per search.
            if (!Provider.AlreadySubscribeToSearchCompleted)
            {
                Provider.SearchCompleted += OnSearchCompleted;
            }
        }

    }
}
