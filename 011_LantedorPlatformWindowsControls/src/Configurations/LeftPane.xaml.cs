/*
 * Hosts an entity browser and an option list for one configuration page, and keeps the browser,
 * the page and the data-store proxy in step. Initialize must run first: it stores the workspace,
 * proxy and page and attaches to their events, and until then the Loaded refresh returns early
 * because Page is null. Refresh rebuilds the browser's entity, role and selectable type lists from
 * the page and then reloads the browser. Browser selections are copied to Page.SelectedItems
 * either at once or, when they arrive in quick succession, after a timer delay. Page events drive
 * reselection, renaming and partition display, and Dispose detaches every subscription.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Interaction logic for LeftPane.xaml
    /// </summary>
    public partial class LeftPane : IDisposable
    {
        /// <summary>
        /// Quiet time in milliseconds for browser selections. A selection made more than this long
        /// after the previous one is applied at once, and a closer one is deferred to the timer.
        /// For example, with changes at ticks 1000 and 1300 the gap is 300, which is not over 500,
        /// so the second change is deferred.
        /// </summary>
        const int SelectionTimeout = 500;

        /// <summary>
        /// Read-only key, so only this class can set Page, through the private setter. Readers use
        /// the public DependencyProperty exposed by the key.
        /// </summary>
        private static readonly DependencyPropertyKey PagePropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Page), typeof(IConfigurationPage), typeof(LeftPane), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false and is recomputed by UpdateHasMultiplePartitions after Initialize and
        /// whenever a partition is added or removed.
        /// </summary>
        public static readonly DependencyProperty HasMultiplePartitionsProperty = DependencyProperty.Register(
            nameof (HasMultiplePartitions),
            typeof (bool), typeof (LeftPane), new PropertyMetadata(false));

        /// <summary>
        /// True only while OnOptionListSelectionChanged puts back the previous item, so the
        /// SelectionChanged event that this raises returns early.
        /// </summary>
        private bool                m_isInternalSelection;
        /// <summary>
        /// Environment.TickCount at the last applied or deferred selection.
        /// OnEntityBrowserSelectionChanged compares it with SelectionTimeout to choose between
        /// applying and deferring.
        /// </summary>
        private int                 m_lastSelectionChange;
        /// <summary>
        /// Restarted on every deferral, so it ticks only after a full quiet interval. A burst of
        /// selections therefore produces one ApplySelection call.
        /// </summary>
        private readonly DispatcherTimer m_selectionChangeTimer = new DispatcherTimer();
        /// <summary>
        /// Initialized with the browser and page in Initialize. Dispose disposes it and sets it to
        /// null.
        /// </summary>
        private EntityBrowserDragDropManager m_entityBrowserDragDropManager = new EntityBrowserDragDropManager();
        /// <summary>
        /// Created lazily the first time the page's active view type differs from the browser's
        /// view type. It is used to watch the browser's ViewType until the two match.
        /// </summary>
        private DependencyPropertyDescriptor m_EntityBrowserViewTypeDescriptor;

        #region Public EventHandler
        /// <summary>
        /// Raised when the selection in the navigation bar has changed.
        /// </summary>
        public event EventHandler<EventArgs<Enum>> OptionListSelectionChanged;
        #endregion

        /// <summary>
        /// Gets the partition currently being viewed.
        /// </summary>
        public IConfigurationPage Page
        {
            get { return (IConfigurationPage) GetValue(PagePropertyKey.DependencyProperty); }
            private set { SetValue(PagePropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets an indication of multiple partitions being present.
        /// </summary>
        public bool HasMultiplePartitions
        {
            get { return (bool) GetValue(HasMultiplePartitionsProperty); }
            set { SetValue(HasMultiplePartitionsProperty, value); }
        }

        /// <summary>
        /// Gets the data-store proxy.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #region Constructor
        public LeftPane()
        {
            // Must come before SubscribeNavigationBarEvents, because m_optionList is created from
            // the XAML here and the subscription is skipped while it is null.
            InitializeComponent();

            // The Loaded refresh does nothing unless Initialize has already set Page.
            Loaded += OnLoaded;
            SubscribeNavigationBarEvents();

            // Deferred selections are applied 250 ms after the last deferral.
            m_selectionChangeTimer.Interval = TimeSpan.FromMilliseconds(250);
            m_selectionChangeTimer.Tick += OnTimerSelectionChangeTick;
        }
        #endregion

        #region Initialization
        /// <inheritdoc/>
        public void Initialize(IWorkspace workspace, IConfigurationPage page)
        {
            // Only workspace is checked. With a null page, SubscribePage attaches nothing and
            // Refresh returns early.
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            Workspace = workspace;
            // Proxy comes from the workspace. SubscribeProxy and UpdateHasMultiplePartitions read
            // Proxy.EntityManager.
            Proxy = workspace.Proxy;
            Page = page;

            m_entityBrowser.Initialize(workspace);
            m_entityBrowserDragDropManager.Initialize(workspace, page, m_entityBrowser);

            // The subscriptions run after the properties are assigned because each Subscribe
            // method tests its own source for null first.
            SubscribeProxy();
            SubscribeEntityBrowser();
            SubscribePage();
            // Needs Proxy.EntityManager to be present. If SystemConfiguration is null, the
            // property keeps its default of false.
            UpdateHasMultiplePartitions();
        }

        /// <summary>
        /// Refreshes the entity browser.
        /// </summary>
        /// <param name="async">Whether to refresh asynchronously.</param>
        /// <param name="clearSelection">If true, the selected items are cleared.</param>
        /// <param name="clearFilter">If true, the filter string is cleared.</param>
        public void Refresh(bool async, bool clearSelection, bool clearFilter)
        {
            // IMPORTANT: Order is important!

            // 1. Clear before initializing/initializing
            // 2. Then configure the entity browser
            // 3. Refresh

            if (m_entityBrowser == null)
                return;

            var page = Page;
            if (page == null)
                return;

            // Entity types
            m_entityBrowser.EntityTypes.Clear();
            // The browser's type list is replaced with the page's types.
            m_entityBrowser.EntityTypes.AddRange(page.EntityTypes);
            // Built from the page's types alone. Partition and access control unit types added
            // below therefore become searchable only when the page already lists them.
            m_entityBrowser.SearchableEntityTypes = new EntityTypeCollection(page.EntityTypes);

            // A partition view provider needs partitions and access control units listed, and each
            // is added at most once. Any other provider has Partition removed. For example, page
            // types {Door, Partition} give {Door} under a plain provider and {Door, Partition,
            // AccessControlUnit} under a partition view.
            var partitionView = m_entityBrowser.Provider as EntityBrowserPartitionView;
            if (partitionView != null)
            {
                if (!m_entityBrowser.EntityTypes.Contains(EntityType.AccessControlUnit))
                {
                    m_entityBrowser.EntityTypes.Add(EntityType.AccessControlUnit);
                }

                if (!m_entityBrowser.EntityTypes.Contains(EntityType.Partition))
                {
                    m_entityBrowser.EntityTypes.Add(EntityType.Partition);
                }
            }
            else if (m_entityBrowser.EntityTypes.Contains(EntityType.Partition))
            {
                m_entityBrowser.EntityTypes.Remove(EntityType.Partition);
            }

            // Roles
            var provider = m_entityBrowser.Provider;
            if (provider != null)
            {
                provider.RoleTypes.Clear();
                // Role types are replaced only when the browser has a provider. Without one, roles
                // are left untouched.
                provider.RoleTypes.AddRange(Page.RoleTypes);
            }

            // Selectables (needs to be after provider because of role types)
            m_entityBrowser.SelectableEntityTypes.Clear();
            // Copied from the final EntityTypes, so every type added above is also selectable.
            foreach (var type in m_entityBrowser.EntityTypes)
                m_entityBrowser.SelectableEntityTypes.Add(type);

            // Selection & filter.
            if (clearSelection)
                m_entityBrowser.ClearSelectedItems();
            if (clearFilter)
                m_entityBrowser.ClearFilter();

            // If this is an active failover pair task control, enable auto update.
            if (m_entityBrowser.EntityTypes.Contains(EntityType.ActiveFailoverPairTask))
                m_entityBrowser.AutoUpdate = true;

            // OnBrowserRefreshed runs after the reload to select the page's displayed entity or
            // the first entity.
            m_entityBrowser.Refresh(async, OnBrowserRefreshed, null);
            // Scrolls to the top on every refresh, whether or not the selection was kept.
            m_entityBrowser.ScrollToTop();
        }
        #endregion

        #region Subscriptions
        /// <summary>
        /// Subscribes the "SelectionChanged" event in the navigation bar control.
        /// </summary>
        private void SubscribeNavigationBarEvents()
        {
            if (m_optionList != null)
                m_optionList.SelectionChanged += OnOptionListSelectionChanged;
        }

        ///<summary>
        /// Unsubscribes the "SelectionChanged" event in the navigation bar control.
        ///</summary>
        private void UnsubscribeNavigationBarEvents()
        {
            if (m_optionList != null)
                m_optionList.SelectionChanged -= OnOptionListSelectionChanged;
        }

        /// <summary>
        /// Entity additions and removals are watched only to detect partition changes.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded += OnEntityAdded;
                Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityAdded -= OnEntityAdded;
                Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
            }
        }

        /// <summary>
        /// Mirrors UnsubscribeEntityBrowser, which Dispose calls to detach the same three handlers.
        /// </summary>
        private void SubscribeEntityBrowser()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.PreviewSelectionChanged += OnEntityBrowserPreviewSelectionChanged;
                m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
                m_entityBrowser.ShowPartitionsChanged += OnEntityBrowserShowPartitionsChanged;
            }
        }

        private void UnsubscribeEntityBrowser()
        {
            if (m_entityBrowser != null)
            {
                m_entityBrowser.PreviewSelectionChanged -= OnEntityBrowserPreviewSelectionChanged;
                m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
                m_entityBrowser.ShowPartitionsChanged -= OnEntityBrowserShowPartitionsChanged;
            }
        }

        /// <summary>
        /// Mirrors UnsubscribePage, which detaches these handlers from the current Page.
        /// </summary>
        private void SubscribePage()
        {
            if (Page != null)
            {
                Page.ActiveViewTypeChanged += OnPageActiveViewTypeChanged;
                Page.DeleteCompleted += OnDeleteCompleted;
                Page.DisplayedEntityChanged += OnPageDisplayedEntityChanged;
                Page.IsShowPartitionsEnabledChanged += OnEntityBrowserIsShowPartitionsEnabledChanged;
                Page.RefreshRequired += OnPageRefreshRequired;
                Page.RenameSelectedEntityRequested += OnPageRenameSelectedEntityRequested;
            }
        }

        private void UnsubscribePage()
        {
            if (Page != null)
            {
                Page.ActiveViewTypeChanged -= OnPageActiveViewTypeChanged;
                Page.DeleteCompleted -= OnDeleteCompleted;
                Page.DisplayedEntityChanged -= OnPageDisplayedEntityChanged;
                Page.IsShowPartitionsEnabledChanged -= OnEntityBrowserIsShowPartitionsEnabledChanged;
                Page.RefreshRequired -= OnPageRefreshRequired;
                Page.RenameSelectedEntityRequested -= OnPageRenameSelectedEntityRequested;
            }
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Applies the selection immediately.
        /// </summary>
        private void ApplySelection()
        {
            // Stops the timer so a pending tick does not apply the same selection a second time.
            // It also records the time, so a change within SelectionTimeout of this one is
            // deferred.
            m_selectionChangeTimer.Stop();
            m_lastSelectionChange = Environment.TickCount;

            // Page is dereferenced without a check, so this assumes Initialize has set it.
            if (m_entityBrowser != null)
                Page.SelectedItems = m_entityBrowser.SelectedEntityItems;
        }

        /// <summary>
        /// Defers the selection change until the fast updates are done.
        /// </summary>
        private void DeferSelection()
        {
            m_lastSelectionChange = Environment.TickCount;
            // Stopping and then starting restarts the 250 ms countdown from now.
            m_selectionChangeTimer.Stop();
            m_selectionChangeTimer.Start();
        }

        /// <summary>
        /// Gets the navigable entity from an entity that might not be navigable.
        /// </summary>
        /// <param name="entityId">Entity ID.</param>
        /// <returns>Current entity if it is navigable, else the parent role.</returns>
        private Guid GetViewableEntity(Guid entityId)
        {
            // An agent resolves to its role's id. Any other entity, or an id the manager returns
            // no entity for, is returned unchanged.
            var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity is IBOAgent)
                return ((IBOAgent)entity).RoleId;
            return entityId;
        }

        /// <summary>
        /// Updates the <see cref="HasMultiplePartitions"/> property.
        /// </summary>
        private void UpdateHasMultiplePartitions()
        {
            // Returns without changing the property when either the system configuration or the
            // browser is missing.
            if (Proxy.EntityManager.SystemConfiguration == null || m_entityBrowser == null)
                return;

            // True only when at least one root partition exists and the feature with the
            // identifier given here is reported available.
            HasMultiplePartitions = Proxy.EntityManager.SystemConfiguration.RootPartitions.Count > 0 &&
                FeatureAvailabilityManager.Instance.IsAvailable(new[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" });

            // Hides partitions in the browser once the condition fails.
            if (!HasMultiplePartitions)
            {
                m_entityBrowser.ShowPartitions = false;
            }
        }
        #endregion

        #region Event handlers

        private void OnEntityAdded(object sender, EntityAddedEventArgs e)
        {
            // Recomputes once per batch: the loop stops at the first partition update.
            foreach (var update in e.Updates)
            {
                if (update.EntityType == EntityType.Partition)
                {
                    UpdateHasMultiplePartitions();
                    break;
                }
            }
        }

        private void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            foreach (var update in e.Updates)
            {
                if (update.EntityType == EntityType.Partition)
                {
                    UpdateHasMultiplePartitions();
                    break;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Keeps any existing selection and filter when the control loads.
            Refresh(true, false, false);
        }

        private void OnBrowserRefreshed(IAsyncResult ar)
        {
            // A displayed entity is reselected only when the browser is not already showing it.
            // With no displayed entity, the first entity is selected only when the page asks for
            // it.
            if (Page.DisplayedEntity != Guid.Empty)
            {
                // Select displayed entity
                if (Page.DisplayedEntity != m_entityBrowser.SelectedEntity)
                    m_entityBrowser.SelectEntity(Page.DisplayedEntity);
            }
            else
            {
                // Select first entity
                if (Page.AutoSelectFirstEntity)
                {
                    m_entityBrowser.SelectFirstEntity();
                }
                else if (Page.DisplayedEntity != Guid.Empty)
                {
                    if (Page.DisplayedEntity != m_entityBrowser.SelectedEntity)
                        m_entityBrowser.SelectEntity(Page.DisplayedEntity);
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="m_selectionChangeTimer"/>'s Tick event.
        /// </summary>
        private void OnTimerSelectionChangeTick(object sender, EventArgs e)
        {
            // Runs once the selection has been quiet for the timer interval.
            ApplySelection();
        }

        private void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            // When the delete fails, the browser is reloaded so it matches the data store again.
            var success = Page.DeleteSelectedEntities();
            if (!success)
            {
                if (m_entityBrowser != null)
                    m_entityBrowser.Refresh();
            }
        }

        private void OnDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Delete command is enabled only when the page allows deleting its current
            // selection.
            e.CanExecute = Page.CanDeleteSelectedEntities();
        }

        private void OnEntityBrowserPreviewSelectionChanged(object sender, CancelEventArgs e)
        {
            // The selection change is cancelled unless the page confirms that pending edits are
            // finished. A null answer counts as a refusal.
            e.Cancel = !(Page.EndModifications() ?? false);
        }

        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            // Selections that include the empty placeholder item are not passed to the page.
            if (m_entityBrowser == null || m_entityBrowser.SelectedEntityItems.Contains(BrowserItem.Empty))
                return;

            // Defer selection until fast updates are done.
            var currentTick = Environment.TickCount;
            // The gap is measured from the last applied or deferred change. A lone change after a
            // pause is applied at once, while rapid changes keep being deferred until the timer
            // fires.
            if ((currentTick - m_lastSelectionChange) > SelectionTimeout)
            {
                ApplySelection();
            }
            else
            {
                DeferSelection();
            }
        }

        private void OnEntityBrowserShowPartitionsChanged(object sender, EventArgs e)
        {
            // Only a ConfigurationPage can take the browser's partition setting and rebuild its
            // active view. Other page types ignore the change.
            var page = Page as ConfigurationPage;
            if (page != null)
            {
                page.IsShowPartitionsEnabled = m_entityBrowser.ShowPartitions;
                page.UpdateActiveView();
            }
        }

        private void OnDeleteCompleted(object sender, DeleteCompletedEventArgs e)
        {
            // Reloads only when nothing was deleted, so the browser again shows the entities that
            // are still present.
            if (e.DeletedEntities.Count == 0)
            {
                if (m_entityBrowser != null)
                    m_entityBrowser.Refresh();
            }
        }

        /// <summary>
        /// The refresh runs only once the browser's ViewType matches the page's active view type.
        /// Until then, OnEntityBrowserViewTypeChanged waits for the browser to catch up.
        /// </summary>
        private void OnPageActiveViewTypeChanged(object sender, EventArgs e)
        {
            // Don't change tabs before the entity browser has it's view attribute.
            if (m_entityBrowser.ViewType == Page.ActiveViewType)
            {
                Refresh(async: true, clearSelection: false, clearFilter: false);
            }
            else
            {
                if (m_EntityBrowserViewTypeDescriptor == null)
                    m_EntityBrowserViewTypeDescriptor = DependencyPropertyDescriptor.FromProperty(EntityBrowser.ViewTypeProperty, typeof (EntityBrowser));
                if (m_EntityBrowserViewTypeDescriptor != null)
                {
                    // Removing before adding keeps a single handler attached when the view type
                    // changes more than once before the browser catches up.
                    m_EntityBrowserViewTypeDescriptor.RemoveValueChanged(m_entityBrowser, OnEntityBrowserViewTypeChanged);
                    m_EntityBrowserViewTypeDescriptor.AddValueChanged(m_entityBrowser, OnEntityBrowserViewTypeChanged);
                }
            }
        }

        private void OnEntityBrowserViewTypeChanged(object sender, EventArgs e)
        {
            // Ignores intermediate view types. The watcher is detached once the types match, so
            // the refresh runs once per change.
            if (m_entityBrowser.ViewType == Page.ActiveViewType)
            {
                if (m_EntityBrowserViewTypeDescriptor != null)
                    m_EntityBrowserViewTypeDescriptor.RemoveValueChanged(m_entityBrowser, OnEntityBrowserViewTypeChanged);
                Refresh(async: true, clearSelection: false, clearFilter: false);
            }
        }

        private void OnPageDisplayedEntityChanged(object sender, EventArgs e)
        {
            // Before Loaded, the browser has not been refreshed yet, and OnBrowserRefreshed will
            // select the displayed entity then.
            if (!IsLoaded)
                return;

            // Agents are shown through their role, so the role is the item to select.
            var viewableEntity = GetViewableEntity(Page.DisplayedEntity);
            if (m_entityBrowser != null && !m_entityBrowser.SelectedEntities.Contains(viewableEntity))
            {
                // Ids that the entity manager cannot resolve are skipped, which leaves the current
                // selection in place.
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(viewableEntity);
                if (entity != null)
                {
                    m_entityBrowser.ClearSelectedItems();
                    // A filter could hide the entity, so the filter is cleared and the browser
                    // reloaded before the entity is selected.
                    if (m_entityBrowser.IsFiltered)
                    {
                        m_entityBrowser.ClearFilter();
                        m_entityBrowser.Refresh();
                    }
                    m_entityBrowser.SelectEntity(viewableEntity);
                    m_entityBrowser.ScrollIntoView();
                }
            }
        }

        /// <summary>
        /// This handles the page-to-browser direction, while OnEntityBrowserShowPartitionsChanged
        /// copies the setting from the browser to the page.
        /// </summary>
        private void OnEntityBrowserIsShowPartitionsEnabledChanged(object sender, EventArgs e)
        {
            var page = Page as ConfigurationPage;
            if (page != null)
            {
                m_entityBrowser.ShowPartitions = page.IsShowPartitionsEnabled;
            }
        }

        private void OnPageRenameSelectedEntityRequested(object sender, EventArgs e)
        {
            // Starts an in-place rename of the page's displayed entity in the browser.
            m_entityBrowser.StartRenameEntity(Page.DisplayedEntity);
        }
        
        private void OnPageRefreshRequired(object sender, RefreshRequiredEventArgs e)
        {
            // Passes the page's requested refresh mode through unchanged.
            Refresh(@async: e.IsAsync, clearSelection: e.ClearSelection, clearFilter: e.ClearFilter);
        }

        private void OnOptionListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is forwarded when no one listens, or when this change is the reversion made
            // below.
            if (OptionListSelectionChanged == null || m_isInternalSelection)
                return;

            // When the page refuses to end its edits, the first removed item is reselected under
            // the guard flag. If nothing was removed, the selection is cleared.
            if (!(Page.EndModifications() ?? false))
            {
                try
                {
                    m_isInternalSelection = true;
                    m_optionList.SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                }
                finally
                {
                    m_isInternalSelection = false;
                }
                return;
            }

            // Only items whose content is a TaskCustomItem are forwarded, and any other added item
            // is ignored. When nothing was added, the general page is requested with
            // EntityType.Role.
            if (e.AddedItems.Count > 0)
            {
                var navigationBarItem = e.AddedItems[0] as Lantedor.Windows.Controls.NavigationBarItem;
                if (navigationBarItem == null)
                    return;
                if (navigationBarItem.Content is TaskCustomItem)
                {
                    var customItem = (TaskCustomItem)navigationBarItem.Content;
                    OptionListSelectionChanged(sender, new EventArgs<Enum>(customItem));
                }
            }
            else
            {
                // Show general page.
                OptionListSelectionChanged(sender, new EventArgs<Enum>(EntityType.Role));
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Reloads the browser with its current settings.
        /// </summary>
        private void OnRefresh(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_entityBrowser != null)
                m_entityBrowser.Refresh();
        }

        private void OnRefreshCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Refresh command is always enabled.
            e.CanExecute = true;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Detaches every event subscription before disposing the children. Setting the browser to
        /// null makes the handlers that check it do nothing afterwards.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeProxy();
            UnsubscribeEntityBrowser();
            UnsubscribePage();
            UnsubscribeNavigationBarEvents();

            if (m_entityBrowserDragDropManager != null)
            {
                m_entityBrowserDragDropManager.Dispose();
                m_entityBrowserDragDropManager = null;
            }
            if (m_entityBrowser != null)
            {
                // The view type watcher is removed while the browser is still alive, before the
                // browser is disposed.
                if (m_EntityBrowserViewTypeDescriptor != null)
                    m_EntityBrowserViewTypeDescriptor.RemoveValueChanged(m_entityBrowser, OnEntityBrowserViewTypeChanged);
                m_entityBrowser.Dispose();
                m_entityBrowser = null;
            }
        }
        #endregion
    }
}
