using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Platform.Windows.Data;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data;
using DispatcherContinuation = Lantedor.Concurrency.DispatcherContinuation;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Presenter for the EntityBrowser
    /// </summary>
    public sealed class EntityBrowserPresenter : DependencyObject, IEntityBrowserPresenter, IEventLauncherSynchronize, IDisposable
    {
        #region Public Dependency Properties

        /// <summary>
        /// IsQuerying dependency property
        /// </summary>
        public static readonly DependencyProperty IsQueryingProperty =
            DependencyProperty.Register("IsQuerying", typeof(bool), typeof(EntityBrowserPresenter), new PropertyMetadata(false, OnIsQueryingPropertyChanged));
        #endregion

        #region Events

        #region Public

        /// <summary>
        /// Raised right before executing a query
        /// </summary>
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        /// <summary>
        /// Raised when an error occured
        /// </summary>
        public event EventHandler<EntityBrowserErrorEventArgs> Error;

        /// <summary>
        /// Raised when the IsFiltered property changed
        /// </summary>
        public event EventHandler IsFilteredChanged;

        /// <summary>
        /// Raised when IsQuerying changed.
        /// </summary>
        public EventHandler<EventArgs<bool>> IsQueryingChanged;

        /// <summary>
        /// Raised when the provider changed
        /// </summary>
        public event EventHandler ProviderChanged;

        /// <summary>
        /// Raised when the query is completed
        /// </summary>
        public event EventHandler QueryCompleted;

        /// <summary>
        /// Raised when the query is launced
        /// </summary>
        public event EventHandler QueryLaunched;
        #endregion

        #region Internal

        /// <summary>
        /// Raised when scroll to top.
        /// </summary>
        internal event EventHandler ScrollToTop;
        #endregion

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of an EntityBrowserPresenter
        /// </summary>
        public EntityBrowserPresenter()
        {
            this.InitializeTimers();
            this.AreFederatedEntitiesShown = true;
            this.SubscribeEntityTypesCollection();
            this.SubscribeCheckedItemsCollection();
        }
        #endregion
        #region IDisposable interface

        #region Implementation

        /// <summary>
        /// Dispose members
        /// </summary>
        public void Dispose()
        {
            if (m_eventSync != null)
            {
                m_eventSync.Close();
                m_eventSync = null;
            }

            if (m_timerTimeout != null)
            {
                m_timerTimeout.Stop();
                m_timerTimeout.Tick -= this.OnTimerTimeoutTick;
                m_timerTimeout = null;
            }

            UnsubscribeProvider(this.m_provider);

            if (this.m_providers != null)
            {
                foreach (var provider in this.m_providers.Values)
                {
                    provider.Dispose();
                }

                this.m_providers = null;
            }

            this.UnsubscribeProxy();

            m_proxy = null;
            this.UnsubscribeEntityTypesCollection();
            this.UnsubscribeCheckedItemsCollection();
            this.IsDisposed = true;
        }
        #endregion

        #endregion

        #region Internal Fields

        /// <summary>
        /// Items dependency property
        /// </summary>
        internal static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items", typeof(IEnumerable<BrowserItem>), typeof(EntityBrowserPresenter), new PropertyMetadata(null, OnPropertyItemsChanged));
        #endregion

        #region Private Fields (DependencyProperty)

        /// <summary>
        /// ItemsCount dependency property
        /// </summary>
        private static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.Register("ItemsCount", typeof(int), typeof(EntityBrowserPresenter), new PropertyMetadata(0));
        private static readonly DependencyPropertyKey RequiresRefreshPropertyKey =
            DependencyProperty.RegisterReadOnly("RequiresRefresh", typeof(bool), typeof(EntityBrowserPresenter), new PropertyMetadata(false));
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a Boolean value indicating whether adding an already shared entity is allowed.
        /// </summary>
        public bool AllowSharedEntities
        {
            get
            {
                return this.m_allowSharedEntities;
            }

            set
            {
                this.m_allowSharedEntities = value;
            }
        }

        // =============================================================================================
        // ALLOW SYNCHRONIZED ENTITIES
        // Default value: True
        // =============================================================================================

        /// <summary>
        /// Gets or sets a Boolean value indicating whether adding an already synchronized entity is allowed.
        /// </summary>
        public bool AllowSynchronizedEntities
        {
            get
            {
                return this.m_allowSynchronizedEntities;
            }

            set
            {
                this.m_allowSynchronizedEntities = value;
            }
        }

        // =============================================================================================
        // ARE FEDERATED ENTITIES SHOWN
        // Default value: True
        // =============================================================================================

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the federated entities are shown.
        /// </summary>
        public bool AreFederatedEntitiesShown { get; set; }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the offline entities are shown.
        /// </summary>
        public bool AreOfflineEntitiesShown { get; set; }

        // =============================================================================================
        // AUTOCHECKCHILDREN
        // Default value: False
        // =============================================================================================

        /// <summary>
        /// Gets or sets a value indicating whether automatically check children when parent is checked.
        /// </summary>
        public bool AutoCheckChildren { get; set; }

        // =============================================================================================
        // AUTOCHECKPARENT
        // Default value: False
        // =============================================================================================

        /// <summary>
        /// Gets or sets a value indicating whether automatically check the parent when all its children are checked.
        /// </summary>
        public bool AutoCheckParent { get; set; }

        /// <summary>
        /// Gets a value that indicates whether the provider can filter offline entities
        /// </summary>
        public bool CanFilterOfflineEntities => this.m_provider?.CanFilterOfflineEntities ?? false;

        // =============================================================================================
        // CHECKED ITEMS
        // =============================================================================================

        /// <summary>
        /// Gets the collection of checked items.
        /// </summary>
        public ObservableCollection<Guid> CheckedItems
        {
            get
            {
                return this.m_colCheckedItems;
            }
        }

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public IList<Guid> DataSource
        {
            get
            {
                return this.m_colSource;
            }

            set
            {
                this.m_colSource = value;

                if (value != null)
                {
                    this.TextFilter = null;

                    if (this.m_isRefreshing || this.IsQuerying)
                    {
                        this.m_provider.Cancel();
                        this.StopTimeoutTimer();
                        this.m_isRefreshing = false;
                        this.IsQuerying = false;
                        this.OnQueryCompleted();
                    }
                }

                this.UpdateIsFiltered();
            }
        }

        /// <summary>
        /// Gets or sets the types of system on which entities could be stored.
        /// </summary>
        public List<ExternalSystemType> EntityOwnerTypes
        {
            get
            {
                if (this.m_provider != null)
                {
                    return this.m_provider.EntityOwnerTypes;
                }

                return null;
            }

            set
            {
                if (this.m_provider != null)
                {
                    this.m_provider.EntityOwnerTypes = value;
                }
            }
        }

        /// <summary>
        /// Gets the entity types which will be queried
        /// Hence these entities types will be returned
        /// </summary>
        public IEntityTypeCollection EntityTypes
        {
            get
            {
                return this.m_entityTypes;
            }
        }

        // =============================================================================================
        // EXCLUDED CHECKED ITEMS
        // =============================================================================================

        /// <summary>
        /// Gets the collection of excluded checked items.
        /// </summary>
        public ObservableCollection<Guid> ExcludedCheckedItems
        {
            get
            {
                return this.m_colExcludedCheckedItems;
            }
        }

        /// <summary>
        /// Gets or sets the list of entities to ignore.
        /// </summary>
        public List<Guid> ExcludedEntities
        {
            get
            {
                if (this.m_provider != null)
                {
                    return this.m_provider.ExcludedEntities;
                }

                return null;
            }

            set
            {
                if (this.m_provider != null)
                {
                    this.m_provider.ExcludedEntities = value;
                }
            }
        }

        /// <summary>
        /// Gets the expansion site
        /// </summary>
        public UserControl ExpansionSite
        {
            get
            {
                if (this.m_provider != null)
                {
                    return this.m_provider.ExpansionSite;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the extended info template of the browser
        /// </summary>
        public DataTemplate ExtendedInfoTemplate
        {
            get
            {
                if (this.m_provider != null)
                {
                    return this.m_provider.ExtendedInfoTemplate;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the filter should be cleared or not
        /// The Filter should not be cleared if we selected an origin and brought back all the children
        /// </summary>
        public bool IsClearingFilter { get; set; }

        // =============================================================================================
        // IS CUSTOM FILTERED
        // =============================================================================================

        /// <summary>
        /// Gets a value indicating whether a custom entity query was applied.
        /// </summary>
        public bool IsCustomFiltered
        {
            get
            {
                return this.DataSource != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this presenter is disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }
        #endregion

        #region Public Properties (DependencyProperty)

        // =============================================================================================
        // ISFILTERED
        // =============================================================================================

        /// <summary>
        /// Gets a value indicating whether the entity browser is filtered.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                return this.m_isFiltered;
            }

            private set
            {
                if (value != this.m_isFiltered)
                {
                    this.m_isFiltered = value;
                    this.OnIsFilteredChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has a valid proxy
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return this.m_proxy != null;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether it is querying
        /// </summary>
        public bool IsQuerying
        {
            get
            {
                return (bool)this.GetValue(IsQueryingProperty);
            }

            set
            {
                this.SetValue(IsQueryingProperty, value);
            }
        }

        // =============================================================================================
        // ISTEXTFILTERED
        // =============================================================================================

        /// <summary>
        /// Gets a value indicating whether a text filter was applied.
        /// </summary>
        public bool IsTextFiltered
        {
            get
            {
                return !string.IsNullOrEmpty(this.TextFilter);
            }
        }

        /// <summary>
        /// Gets the items
        /// </summary>
        public IEnumerable<BrowserItem> Items
        {
            get
            {
                return (IEnumerable<BrowserItem>)this.GetValue(ItemsProperty);
            }

            private set
            {
                this.SetValue(ItemsProperty, value);
            }
        }

        /// <summary>
        /// Gets the number of items
        /// </summary>
        public int ItemsCount
        {
            get
            {
                return (int)this.GetValue(ItemsCountProperty);
            }

            private set
            {
                this.SetValue(ItemsCountProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a Boolean indicating if the browser is in read only mode
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the provider
        /// </summary>
        public EntityBrowserProvider Provider
        {
            get
            {
                return this.m_provider;
            }

            set
            {
                if (this.m_provider != value)
                {
                    this.UnsubscribeProvider(this.m_provider);
                    this.m_provider = value;
                    this.SubscribeProvider(this.m_provider);

                    this.StopTimeoutTimer();
                    this.m_isRefreshing = false;

                    // Synchronize the entities
                    this.UnsubscribeEntityTypesCollection();
                    this.m_entityTypes.Clear();
                    this.m_colSelectableEntityTypes = new ObservableCollection<EntityType>();
                    this.m_colSelectableEntitySubTypes = new ObservableCollection<byte>();
                    this.SubscribeEntityTypesCollection();

                    if (this.m_provider != null)
                    {
                        this.m_entityTypes.AddRange(this.m_provider.DefaultEntityTypes);

                        this.ConnectItemsSource();

                        if (this.ProviderChanged != null)
                        {
                            this.ProviderChanged(this, EventArgs.Empty);
                        }

                        if (!this.m_providers.Values.Contains(this.m_provider))
                        {
                            this.m_provider.Initialize(this.Workspace, this);
                        }

                        this.RequiresRefresh = this.m_provider.RequiresRefresh;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the provider require refresh.
        /// </summary>
        public bool RequiresRefresh
        {
            get
            {
                return (bool)this.GetValue(RequiresRefreshPropertyKey.DependencyProperty);
            }

            private set
            {
                this.SetValue(RequiresRefreshPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the types of role on which entities could be stored.
        /// </summary>
        public List<Guid> RoleTypes
        {
            get
            {
                if (this.m_provider != null)
                {
                    return this.m_provider.RoleTypes;
                }

                return null;
            }

            set
            {
                if (this.m_provider != null)
                {
                    this.m_provider.RoleTypes = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the custom entity types
        /// </summary>
        public List<Guid> CustomEntityTypes
        {
            get
            {
                if (this.m_provider != null)
                {
                    return this.m_provider.CustomEntityTypes;
                }

                return null;
            }

            set
            {
                if (this.m_provider != null)
                {
                    this.m_provider.CustomEntityTypes = value;
                }
            }
        }

        /// <summary>
        /// Gets the selectable entity sub types
        /// </summary>
        public ObservableCollection<byte> SelectableEntitySubTypes
        {
            get
            {
                return this.m_colSelectableEntitySubTypes;
            }
        }

        /// <summary>
        /// Gets the selectable types
        /// </summary>
        public ObservableCollection<EntityType> SelectableEntityTypes
        {
            get
            {
                return this.m_colSelectableEntityTypes;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show only checked items. By default, false. This property is used by the possible actions exposed by the EntityBrowserActions class.
        /// </summary>
        public bool ShowOnlyCheckedEntities { get; set; }

        /// <summary>
        /// Gets or sets the sorting
        /// </summary>
        public EntityBrowserSorting Sorting
        {
            get
            {
                return this.m_sorting;
            }

            set
            {
                if (value != this.m_sorting)
                {
                    this.m_sorting = value;
                    this.Refresh(false, null, null);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if the provider support sorting
        /// </summary>
        public bool SupportSorting
        {
            get
            {
                bool supportSorting = false;

                if (this.m_provider != null)
                {
                    supportSorting = this.m_provider.SupportSorting;
                }

                return supportSorting;
            }
        }

        /// <summary>
        /// Gets a value indicating whether query won't fetch all the data at once anymore
        /// </summary>
        public bool Synchronize
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Internal Properties

        // =============================================================================================
        // TEXTFILTER
        // =============================================================================================

        /// <summary>
        /// Gets or sets the text filter
        /// </summary>
        public string TextFilter
        {
            get
            {
                return this.m_textFilter;
            }

            set
            {
                if (value != this.m_textFilter)
                {
                    this.m_textFilter = value;

                    if (value != null)
                    {
                        this.DataSource = null;
                    }

                    this.UpdateIsFiltered();
                }
            }
        }

        // =============================================================================================
        // UNCHECKED ITEMS
        // =============================================================================================

        /// <summary>
        /// Gets the collection of unchecked items.
        /// </summary>
        public ObservableCollection<Guid> UncheckedItems
        {
            get
            {
                return this.m_colExcludedCheckedItems;
            }
        }

        // =============================================================================================
        // VIEW
        // =============================================================================================

        /// <summary>
        /// Gets the view
        /// </summary>
        public IEnumerable View
        {
            get
            {
                if (this.m_provider != null && this.m_provider.View != null)
                {
                    return this.m_provider.View;
                }

                return this.Items;
            }
        }

        // =============================================================================================
        // VIEWTYPE
        // =============================================================================================

        /// <summary>
        /// Gets or sets the view type.
        /// </summary>
        public Type ViewType
        {
            get
            {
                return this.m_viewType;
            }

            set
            {
                if (value != this.m_viewType || this.m_viewType == null)
                {
                    this.Provider = this.GetProvider(value);
                    this.m_viewType = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether checking is internal or not.
        /// </summary>
        internal bool IsCheckingInternal
        {
            get
            {
                return this.m_isCheckingInternal;
            }

            set
            {
                this.m_isCheckingInternal = value;
            }
        }
        #endregion

        #region Internal Properties (DependencyProperty)

        /// <summary>
        /// Gets or sets IsInEditMode
        /// </summary>
        internal bool IsInEditMode
        {
            get
            {
                return this.m_isInEditMode;
            }

            set
            {
                this.m_isInEditMode = value;

                if (this.m_isRefreshViewDelayed && !this.m_isInEditMode)
                {
                    this.m_isRefreshViewDelayed = false;
                    this.RefreshProviderView();
                }
            }
        }

        /// <summary>
        /// Gets a boolean indicating whether a refresh operation is in progress.
        /// </summary>
        internal bool IsRefreshing
        {
            get
            {
                return this.m_isRefreshing;
            }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets the history of provider types and corresponding instances that were used.
        /// </summary>
        internal Dictionary<Type, EntityBrowserProvider> Providers
        {
            get
            {
                return this.m_providers;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating that all events should be suspended. 
        /// This is used for C# control binding properties.
        /// </summary>
        internal bool SuspendEvents { get; set; }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the datastore proxy object.
        /// </summary>
        private IDatastoreProxy Proxy
        {
            get
            {
                return this.m_proxy;
            }
        }

        /// <summary>
        /// Gets The workspace
        /// </summary>
        private IWorkspace Workspace { get; set; }
        #endregion

        #region Private Event Handlers

        #region Static

        /// <summary>
        /// Called when the Items property changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Dependency property changed event args</param>
        private static void OnPropertyItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tv = d as EntityBrowserPresenter;
            tv?.OnItemsChanged();
        }

        /// <summary>
        /// Called when the IsQuerying property value changed.
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Dependency property changed event args</param>
        private static void OnIsQueryingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tv = d as EntityBrowserPresenter;
            tv?.OnIsQueryingPropertyChanged(e);
        }
        #endregion

        #region Instance

        /// <summary>
        /// Called when the IsQuerying property changed
        /// </summary>
        /// <param name="e">Dependency property changed event args</param>
        private void OnIsQueryingPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (this.IsQueryingChanged != null)
            {
                this.IsQueryingChanged(this, new EventArgs<bool>(this.IsQuerying));
            }
        }

        /// <summary>
        /// Called when the checked items collection changed
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnCollectionCheckedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.m_isCheckingInternal)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (Guid item in e.NewItems)
                        {
                            this.CheckBrowserItems(item, true);
                        }

                        break;
                    }

                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (Guid item in e.OldItems)
                        {
                            this.CheckBrowserItems(item, false);
                        }

                        break;
                    }

                case NotifyCollectionChangedAction.Reset:
                    {
                        if (this.m_provider != null)
                        {
                            foreach (var item in this.m_provider.Items)
                            {
                                if (item != null)
                                {
                                    item.InheritCheck(false, true);
                                }
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Called when the selectable entity types collection changed
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnCollectionSelectableEntityTypesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (EntityType item in e.NewItems)
                {
                    if (!this.m_entityTypes.Contains(item))
                    {
                        this.m_entityTypes.Add(item, Array.Empty<byte>());
                    }
                }
            }
        }

        /// <summary>
        /// Called when an error occured
        /// </summary>
        /// <param name="error">Browser's error</param>
        private void OnError(EntityBrowserError error)
        {
            if (this.Error != null)
            {
                this.Error(this, new EntityBrowserErrorEventArgs(error));
            }

            this.OnProviderRefreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the IsFiltered dependency property changed
        /// </summary>
        private void OnIsFilteredChanged()
        {
            if (this.IsFilteredChanged != null)
            {
                this.IsFilteredChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the items changed
        /// </summary>
        private void OnItemsChanged()
        {
            var items = this.Items;

            if (items != null)
            {
                var binding = new Binding();
                binding.Source = items;
                binding.Path = new PropertyPath("Count");
                binding.Mode = BindingMode.OneWay;
                BindingOperations.SetBinding(this, ItemsCountProperty, binding);
            }
            else
            {
                this.ItemsCount = 0;
            }
        }

        /// <summary>
        /// Occurs before the provider launches a query.
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnProviderBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            if (this.BeforeQueryLaunched != null)
            {
                this.BeforeQueryLaunched(sender, e);
            }
        }

        /// <summary>
        /// Called when an error occurred
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnProviderError(object sender, EntityBrowserErrorEventArgs e)
        {
            this.OnError(e.Error);
        }

        /// <summary>
        /// Called when an item is added
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnProviderItemsAdded(object sender, ItemsAddedEventArgs e)
        {
            try
            {
                this.m_ignoreUpdateParentCheck = true;
                foreach (BrowserItem item in e.Items)
                {
                    if (this.m_colCheckedItems.Contains(item.Guid))
                    {
                        item.IsChecked = true;
                    }

                    if (this.m_highlightedItems.Contains(item.Guid))
                    {
                        item.IsBold = true;
                    }
                }
            }
            finally
            {
                this.m_ignoreUpdateParentCheck = false;
            }
        }

        /// <summary>
        /// Called when the refresh is completed
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnProviderRefreshed(object sender, EventArgs e)
        {
            Action doRefreshCompletion = () =>
            {
                this.StopTimeoutTimer();
                this.m_isRefreshing = false;
                var copy = new List<AsyncResult>(this.m_refreshAsyncResults);
                foreach (var asyncResult in copy)
                {
                    asyncResult.Complete(null);
                }
                this.m_refreshAsyncResults.Clear();
                this.IsQuerying = false;
                this.OnQueryCompleted();
            };

            if (this.m_colCheckedItems.Count > 0)
            {
                Guid[] checkedItems = this.m_colCheckedItems.ToArray();
                Guid[] excludedCheckedItems = this.m_colExcludedCheckedItems.ToArray();
                Callflow.BeginExecuteNow(this.SetCheckedItemsAsync(checkedItems, excludedCheckedItems), (asyncResult) => doRefreshCompletion());
            }
            else
            {
                doRefreshCompletion();
            }
        }

        /// <summary>
        /// Called when the Refresh starts
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnProviderRefreshing(object sender, EventArgs e)
        {
            this.StartTimeoutTimer();
            this.IsQuerying = true;
            this.OnQueryLaunched();
        }

        /// <summary>
        /// Called when the requires refresh state changed.
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event args</param>
        private void OnProviderRequiresRefreshChanged(object sender, EventArgs e)
        {
            Action action = new Action(() =>
            {
                if (this.IsDisposed == false)
                {
                    this.RequiresRefresh = this.m_provider.RequiresRefresh;
                }
            });
            this.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Called when the proxy disconnects.
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="args">The event args</param>
        private void OnProxyLogOff(object sender, LoggedOffEventArgs args)
        {
            Action action = () =>
            {
                this.DataSource = null;
                this.TextFilter = null;
            };

            if (this.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }

        /// <summary>
        /// Raised when the query has completed.
        /// </summary>
        private void OnQueryCompleted()
        {
            if (this.m_eventSync != null)
            {
                this.m_eventSync.Set();
            }

            if (this.QueryCompleted != null)
            {
                this.QueryCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the query has launched.
        /// </summary>
        private void OnQueryLaunched()
        {
            if (this.QueryLaunched != null)
            {
                this.QueryLaunched(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the timeout is reached.
        /// </summary>
        private void OnTimeout()
        {
            this.m_provider.Cancel();
            this.OnError(EntityBrowserError.Timeout);
        }

        /// <summary>
        /// Called when the timeout timer ticks
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        private void OnTimerTimeoutTick(object sender, EventArgs e)
        {
            this.OnTimeout();
        }
        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks all items which are checkable.
        /// </summary>
        public void CheckAll()
        {
            this.m_provider.CheckAll();
        }

        /// <summary>
        /// Clears all members
        /// </summary>
        public void Clear()
        {
            if (this.m_provider == null)
            {
                return;
            }

            if (this.m_provider.UseDataVirtualization)
            {
                this.ScrollToTop?.Invoke(this, EventArgs.Empty);
            }

            this.m_provider.ClearItems();
        }

        /// <summary>
        /// Clears the checked items
        /// </summary>
        public void ClearChecks()
        {
            this.m_colCheckedItems.Clear();
            this.m_colExcludedCheckedItems.Clear();
        }

        /// <summary>
        /// Determines whether the items collection contains an item
        /// </summary>
        /// <param name="item">The item to locate.</param>
        /// <returns>true if item is found; otherwise, false</returns>
        public bool ContainsMember(BrowserItem item)
        {
            IList<BrowserItem> items;

            if (this.m_provider.TryGetValue(item.Guid, out items))
            {
                foreach (BrowserItem browserItem in items)
                {
                    if (browserItem.PathHierarchy == item.PathHierarchy)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds an async result to a list.
        /// </summary>
        /// <param name="ar">An instance of the async result.</param>
        public void EnqueueRefreshCallback(AsyncResult ar)
        {
            this.m_refreshAsyncResults.Add(ar);
        }

        /// <summary>
        /// Returns a collection of queryable entity types.
        /// </summary>
        public IList<EntityType> GetQueryableEntityTypes()
        {
            if (this.SelectableEntityTypes.Count > 0)
            {
                return this.Provider.GetQueryableEntityTypes(this.SelectableEntityTypes);
            }

            return this.Provider.GetQueryableEntityTypes(this.EntityTypes);
        }

        /// <summary>
        /// Adds highlight to items
        /// </summary>
        /// <param name="items">List of item guids</param>
        /// <param name="clear">True to clear previous highlighted items</param>
        public void HighlightItems(IList<Guid> items, bool clear)
        {
            if (clear)
            {
                this.m_highlightedItems.Clear();

                foreach (BrowserItem item in this.m_provider.Items)
                {
                    item.IsBold = false;
                }
            }

            if (items != null)
            {
                this.m_highlightedItems.AddRange(items);
                IList<BrowserItem> browserItems;

                foreach (Guid itemGuid in items)
                {
                    if (this.m_provider.TryGetValue(itemGuid, out browserItems))
                    {
                        foreach (var item in browserItems)
                        {
                            item.IsBold = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the workspace
        /// </summary>
        /// <param name="workspace">The workpsace</param>
        public void Initialize(IWorkspace workspace)
        {
            this.Workspace = workspace;
            this.m_proxy = workspace.Proxy;
            this.SubscribeProxy();

            if (this.m_provider != null)
            {
                this.m_provider.Initialize(this.Workspace, this);
            }
        }

        /// <summary>
        /// Determines if an item is selectable
        /// </summary>
        /// <param name="item">Item to verify</param>
        /// <returns>True if the item is selectable</returns>
        public bool IsSelectable(BrowserItem item)
        {
            if (this.IsReadOnly)
            {
                return false;
            }

            if (item.IsShowMore)
            {
                return false;
            }

            bool isEntityTypeSelectable;

            if (this.SelectableEntityTypes.Count == 0)
            {
                isEntityTypeSelectable = true;
            }
            else
            {
                isEntityTypeSelectable = this.SelectableEntityTypes.Contains(item.Type);

                if (isEntityTypeSelectable && this.SelectableEntitySubTypes.Count > 0)
                {
                    isEntityTypeSelectable = this.SelectableEntitySubTypes.Contains(item.Entity.SubType);
                }
            }

            if (!isEntityTypeSelectable)
            {
                return false;
            }

            return this.Provider.IsSelectable(item);
        }

        /// <summary>
        /// Refreshes the content of the browser
        /// </summary>
        /// <param name="isUserAction">True if triggered by the user</param>
        /// <param name="callback">The callback delegate</param>
        /// <param name="state">The state</param>
        /// <returns>An async result</returns>
        public IAsyncResult Refresh(bool isUserAction, AsyncCallback callback, object state)
        {
            if (this.m_proxy == null || this.m_suspendQueries || this.EntityTypes.Count == 0)
            {
                var ar = new AsyncResult(callback, state);
                ar.Complete(null);
                return ar;
            }

            if (this.m_isRefreshing)
            {
                var ar = new AsyncResult(callback, state);
                this.EnqueueRefreshCallback(ar);
                return ar;
            }

            this.m_isRefreshing = true;
            this.Clear();
            this.ExpandEntityTypes();

            var filter = new EntityBrowserFilter();
            filter.DataSource = this.DataSource;
            filter.EntityTypes = this.EntityTypes;
            filter.TextFilter = this.TextFilter;

            return this.Provider.Refresh(filter, callback, state);
        }

        /// <summary>
        /// Refreshes the view
        /// </summary>
        public void RefreshView()
        {
            if (!this.m_isInEditMode)
            {
                this.RefreshProviderView();
            }
            else
            {
                this.m_isRefreshViewDelayed = true;
            }
        }

        /// <summary>
        /// Sets a collection of checked and/or unchecked items.
        /// </summary>
        /// <param name="checkedItems">An enumerable collection of checked items.</param>
        /// <param name="uncheckedItems">An enumerable collection of unchecked items.</param>
        public IEnumerator<IContinuation> SetCheckedItemsAsync(IEnumerable<Guid> checkedItems, IEnumerable<Guid> uncheckedItems)
        {
            // Check this, exist in the hierarchy
            EntityGuidQuery query = new EntityGuidQuery();

            // Checked items
            if (checkedItems != null)
            {
                foreach (Guid item in checkedItems)
                {
                    query.AddQuery(item, EntityType.Root, ValidFlags.Valid);
                }
            }

            if (uncheckedItems != null)
            {
                foreach (Guid item in uncheckedItems)
                {
                    query.AddQuery(item, EntityType.Root, ValidFlags.Valid);
                }
            }

            WFEntityQueryResult queryResult = null;

            if (query.QueryData.Count > 0)
            {
                queryResult = this.Proxy.EntityManager.ExecuteEntityQuery(query);
            }

            // Checked items
            if (checkedItems != null)
            {
                checkedItems = from i in checkedItems
                               // Only check items that exist in the browser
                               where queryResult?.Results.Contains(i) ?? false
                               select i;
                checkedItems = checkedItems.ToList();
            }

            if (uncheckedItems != null)
            {
                uncheckedItems = from i in uncheckedItems
                                 // Only check items that exist in the browser
                                 where queryResult?.Results.Contains(i) ?? false
                                 select i;
                uncheckedItems = uncheckedItems.ToList();
            }

            var continuation = Callflow.CreateContinuation(this.Provider.SetCheckedItemsAsync(checkedItems, uncheckedItems));
            yield return continuation;
            continuation.EndContinuation();

            var hasBeenChecked = (bool)continuation.Result;

            // Switch to dispatcher
            yield return DispatcherContinuation.Switch(this.Dispatcher);
            try
            {
                // Check if something to check
                if (hasBeenChecked)
                {
                    this.m_isCheckingInternal = true;
                    this.m_ignoreUpdateParentCheck = true;

                    // Check items
                    if (checkedItems != null)
                    {
                        // Check
                        foreach (Guid uncheckedItem in this.m_colCheckedItems)
                        {
                            // Clear previous checked items
                            this.CheckBrowserItems(uncheckedItem, false);
                        }

                        this.m_colCheckedItems.Clear();

                        foreach (Guid checkedItem in checkedItems)
                        {
                            this.m_colCheckedItems.Add(checkedItem);
                            this.CheckBrowserItems(checkedItem, true);
                        }
                    }

                    // Uncheck items
                    if (uncheckedItems != null && this.Provider.IsExcludedCheckedItemsSupported)
                    {
                        this.m_colExcludedCheckedItems.Clear();

                        foreach (Guid uncheckedItem in uncheckedItems)
                        {
                            this.m_colExcludedCheckedItems.Add(uncheckedItem);
                            this.CheckBrowserItems(uncheckedItem, false);
                        }
                    }
                }
            }
            finally
            {
                this.m_isCheckingInternal = false;
                this.m_ignoreUpdateParentCheck = false;
            }

            this.DoUpdateParentCheck();
        }

        /// <summary>
        /// Unchecks all items
        /// </summary>
        public void UncheckAll()
        {
            if (this.m_provider != null)
            {
                this.m_provider.UncheckAll();
            }

            this.ClearChecks();
        }

        /// <summary>
        /// Determines whether an item is a child of a search result item
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns>True if under a search result</returns>
        internal static bool IsUnderSearchResult(BrowserItem item)
        {
            for (BrowserItem current = item; current != null; current = current.Parent)
            {
                if (current.IsSearchResult)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds all members to the view
        /// </summary>
        /// <param name="item">The item to add</param>
        internal void AddMember(BrowserItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            if (item.IsEmpty)
            {
                return;
            }

            if (this.ContainsMember(item))
            {
                return;
            }

            // Skip exclusions
            if (this.ExcludedEntities != null)
            {
                if (this.ExcludedEntities.Contains(item.Guid))
                {
                    return;
                }
            }

            // Ignoring items in "manual" mode until they come back from the server
            if (item.Entity != null)
            {
                this.m_provider.AddItem(item);
            }
        }

        internal void ConnectItemsSource()
        {
            this.SetItemsSources(this.m_provider.Items);
        }

        internal void DisconnectItemsSource()
        {
            this.SetItemsSources(null);
        }

        /// <summary>
        /// Exepands all items
        /// </summary>
        internal void ExpandAll()
        {
            var items = this.m_provider.Items.ToArray();

            foreach (BrowserItem item in items)
            {
                ExpandAll(item);
            }
        }

        internal bool FilterEntity(object obj)
        {
            var item = obj as BrowserItem;

            if (item != null)
            {
                if (item is ShowMoreBrowserItem)
                {
                    return true;
                }

                if (item == BrowserItem.Empty)
                {
                    return true;
                }

                if (item.Entity == null || item.Entity.Deleted)
                {
                    return false;
                }

                var b = true;

                // Filter offline entities
                if (!this.AreOfflineEntitiesShown && this.m_provider.CanFilterOfflineEntities)
                {
                    b &= !item.IsOffline && item.IsActive;
                }

                if (item.IsHiddenFromUI)
                {
                    b = false;
                }

                // Filter Federated entities
                if (!this.AreFederatedEntitiesShown && item.IsFederated)
                {
                    b = false;
                }

                // If we all are types of entity, there is no need
                // to do internal filtering over the items
                if (this.m_entityTypes.Count == 1 && ((IList<EntityType>)this.m_entityTypes)[0] == EntityType.Root)
                {
                    return b;
                }

                // Filter entity types
                var type = item.Type;
                b &= this.m_entityTypes.Contains(type);

                // Filter detail subtype and role types
                var entity = item.Entity;

                if (entity != null && this.m_entityTypes.Count > 0)
                {
                    if (this.m_entityTypes.Contains(type))
                    {
                        if (entity.Type == EntityType.Role)
                        {
                            if (!(entity is IBORole role) || (this.RoleTypes.Count > 0 && !this.RoleTypes.Contains(role.RoleType)))
                            {
                                b = false;
                            }
                        }
                        else if (entity.Type != EntityType.Partition)
                        {
                            var subTypeFlags = this.m_entityTypes[type];

                            if (subTypeFlags != null && subTypeFlags.Count > 0)
                            {
                                b &= subTypeFlags.Contains(entity.SubType);
                            }
                        }
                    }
                }

                return b;
            }

            return true;
        }

        internal void RemoveChildren(BrowserItem parentItem, bool isHidden)
        {
            var children = new List<BrowserItem>();

            foreach (BrowserItem child in parentItem.Children)
            {
                if (child != null)
                {
                    children.Add(child);
                }
            }

            // Remove the children
            foreach (BrowserItem child in children)
            {
                this.RemoveItem(child, isHidden);
            }
        }

        /// <summary>
        /// Removes a member from the view.
        /// </summary>
        internal void RemoveMember(BrowserItem item, bool isHidden)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            // Ignoring items in "manual" mode until they come back from the server
            if (item.Entity != null)
            {
                this.RemoveItem(item, isHidden);
            }

            this.DoUpdateParentCheck();
        }

        /// <summary>
        /// Sets the check status of an item
        /// </summary>
        /// <param name="item">The item</param>
        internal void SetCheck(BrowserItem item)
        {
            if (!item.IsCheckable)
            {
                return;
            }

            var update = false;
            var guid = item.Guid;

            if (item.IsChecked)
            {
                // Checked
                if (!this.m_colCheckedItems.Contains(guid) && !this.IsCheckedByParent(item))
                {
                    this.m_colCheckedItems.Add(guid);
                    update = true;
                }

                if (this.m_colExcludedCheckedItems.Contains(guid))
                {
                    this.m_colExcludedCheckedItems.Remove(guid);
                    update = true;
                }
            }
            else
            {
                // Unchecked
                if (this.m_colCheckedItems.Contains(guid))
                {
                    this.m_colCheckedItems.Remove(guid);
                    update = true;
                }

                if (!this.m_colExcludedCheckedItems.Contains(guid) && !this.IsUncheckedByParent(item) &&
                    this.Provider.IsExcludedCheckedItemsSupported && guid != Guids.SystemConfiguration)
                {
                    this.m_colExcludedCheckedItems.Add(guid);
                    update = true;
                }
            }

            if (update && this.AutoCheckChildren)
            {
                try
                {
                    this.m_isCheckingInternal = true;
                    this.ExcludeChildrenCheck(item);
                }
                finally
                {
                    this.m_isCheckingInternal = false;
                }
            }

            if (!this.m_ignoreUpdateParentCheck)
            {
                this.DoUpdateParentCheck();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Exepands all items recursively
        /// </summary>
        /// <param name="item">The item to expand</param>
        private static void ExpandAll(BrowserItem item)
        {
            var dispatcher = Dispatcher.CurrentDispatcher;
            Callflow.BeginExecuteNow(item.ExpandAsync(), (asyncResult) =>
            {
                Action action = () =>
                {
                    // Returns the inded items has the tree structure might change while iterating
                    BrowserItem[] children = item.Children.ToArray();

                    foreach (var child in children)
                    {
                        ExpandAll(child);
                    }
                };

                if (dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    dispatcher.BeginInvoke(action);
                }
            });
        }

        /// <summary>
        /// Gets the number of children checked of an item
        /// </summary>
        /// <param name="item">Item</param>
        /// <returns>The number of children checked</returns>
        private static int GetCheckedChildrenCount(BrowserItem item)
        {
            return GetCheckedChildrenCount(item, false);
        }

        /// <summary>
        /// Gets the number of children checked of an item
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="isRecursive">True to count recursively</param>
        /// <returns>The number of children checked</returns>
        private static int GetCheckedChildrenCount(BrowserItem item, bool isRecursive)
        {
            var count = 0;

            var view = item.VisibleChildren;

            // We still have to check the items marked as checked if they are hidden and might be shown again by set filter
            if (view != null)
            {
                foreach (BrowserItem child in view)
                {
                    if (child.IsChecked && !child.IsEmpty)
                    {
                        count++;
                    }

                    if (isRecursive)
                    {
                        count += GetCheckedChildrenCount(child, true);
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Checks the browser items of a specific item
        /// </summary>
        /// <param name="guid">The guid of the item</param>
        /// <param name="value">The value to set</param>
        private void CheckBrowserItems(Guid guid, bool value)
        {
            IList<BrowserItem> items;

            if (this.m_provider.TryGetValue(guid, out items))
            {
                foreach (var item in items)
                {
                    item.InheritCheck(value, true);
                }
            }
        }

        /// <summary>
        /// Updates the check state of the parent items.
        /// </summary>
        private void DoUpdateParentCheck()
        {
            if (!this.AutoCheckParent || this.IsFiltered || !this.m_provider.IsHierarchical)
            {
                return;
            }

            foreach (BrowserItem item in this.m_provider.Items)
            {
                if (item != null)
                {
                    int childrenCount = 0;
                    var view = item.VisibleChildren;
                    if (view is ListCollectionView)
                    {
                        childrenCount = (view as ListCollectionView).Count;
                    }

                    if (childrenCount > 0 && item.IsExpanded)
                    {
                        int checkedCount = GetCheckedChildrenCount(item, true);
                        if (item.IsChecked || item.IsPartialChecked)
                        {
                            if (checkedCount == 0)
                            {
                                // Uncheck parent
                                item.IsChecked = false;
                                item.IsPartialChecked = false;
                                return;
                            }
                        }

                        int directCheckedCount = GetCheckedChildrenCount(item);
                        if (!item.IsChecked && checkedCount > 0 && item.IsSelectable)
                        {
                            if (directCheckedCount == childrenCount)
                            {
                                // Check parent
                                item.IsChecked = true;
                                return;
                            }
                            else
                            {
                                item.IsPartialChecked = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Excludes all items children from the checked items in the collection
        /// </summary>
        /// <param name="item">Item to exclude</param>
        private void ExcludeChildrenCheck(BrowserItem item)
        {
            foreach (BrowserItem child in item.Children)
            {
                var guid = child.Guid;

                if (this.m_colCheckedItems.Contains(guid))
                {
                    this.m_colCheckedItems.Remove(guid);
                }

                if (this.m_colExcludedCheckedItems.Contains(guid))
                {
                    this.m_colExcludedCheckedItems.Remove(guid);
                }

                this.ExcludeChildrenCheck(child);
            }
        }

        /// <summary>
        /// Expands the entity types to include any sub types.
        /// </summary>
        private void ExpandEntityTypes()
        {
            if (this.m_provider != null)
            {
                this.m_entityTypes = new EntityTypeCollection(this.m_provider.ExpandEntityTypes(this.m_entityTypes));
            }
        }

        /// <summary>
        /// Gets the provider instance for the given type.
        /// </summary>
        /// <param name="type">An instance of the provider type to retrieve.</param>
        /// <returns>An instance of a provider.</returns>
        private EntityBrowserProvider GetProvider(Type type)
        {
            if (type == null)
            {
                type = typeof(EntityBrowserLogicalView);
            }

            EntityBrowserProvider provider = null;

            if (!this.m_providers.TryGetValue(type, out provider))
            {
                provider = (EntityBrowserProvider)Activator.CreateInstance(type);
                if (this.Workspace != null)
                {
                    provider.Initialize(this.Workspace, this);
                }

                this.m_providers.Add(type, provider);
            }

            return provider;
        }

        /// <summary>
        /// Initializes the timer
        /// </summary>
        private void InitializeTimers()
        {
            this.m_timerTimeout.Tick += this.OnTimerTimeoutTick;
        }

        /// <summary>
        /// Gets a boolean indicating whether an item is checked by the parent.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>true if the item is checked by the parent; otherwise, false.</returns>
        private bool IsCheckedByParent(BrowserItem item)
        {
            return item.Parent != null && this.AutoCheckChildren && item.Parent.IsChecked;
        }

        /// <summary>
        /// Gets a boolean indicating whether an item is unchecked by parent.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>true if the item is unchecked by the parent; otherwise, false.</returns>
        private bool IsUncheckedByParent(BrowserItem item)
        {
            if (this.Provider != null)
            {
                return this.Provider.IsUncheckedByParent(item);
            }

            return item.GetParents() != null && (item.Parent == null || !item.Parent.IsChecked);
        }

        /// <summary>
        /// Refreshes the provider view.
        /// </summary>
        private void RefreshProviderView()
        {
            if (this.m_provider != null)
            {
                this.m_provider.RefreshView();
            }
        }

        /// <summary>
        /// Removes an item
        /// </summary>
        /// <param name="item">Item to remove</param>
        /// <param name="isHidden">True if the item is hidden</param>
        private void RemoveItem(BrowserItem item, bool isHidden)
        {
            this.RemoveChildren(item, isHidden);

            if (!isHidden)
            {
                var guid = item.Guid;

                if (this.m_colCheckedItems.Contains(guid))
                {
                    this.m_colCheckedItems.Remove(guid);
                }

                if (this.m_colExcludedCheckedItems.Contains(guid))
                {
                    this.m_colExcludedCheckedItems.Remove(guid);
                }
            }

            this.m_provider.RemoveItem(item);
        }

        /// <summary>
        /// Sets the items source
        /// </summary>
        /// <param name="items">Items</param>
        private void SetItemsSources(IEnumerable<BrowserItem> items)
        {
            Action action = () => { this.Items = items; };

            if (this.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                this.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Starts the timeout timer
        /// </summary>
        private void StartTimeoutTimer()
        {
            this.StopTimeoutTimer();
            this.m_timerTimeout.Interval = new TimeSpan(0, 0, 0, 0, QueryTimeout);
            this.m_timerTimeout.Start();
        }

        /// <summary>
        /// Stops the timeout timer
        /// </summary>
        private void StopTimeoutTimer()
        {
            if (this.m_timerTimeout != null)
            {
                this.m_timerTimeout.Stop();
            }
        }

        /// <summary>
        /// Subscribes to the events of the checked items collection.
        /// </summary>
        private void SubscribeCheckedItemsCollection()
        {
            this.m_colCheckedItems.CollectionChanged += this.OnCollectionCheckedItemsCollectionChanged;
        }

        /// <summary>
        /// Subscribes to the events of the entity types collection.
        /// </summary>
        private void SubscribeEntityTypesCollection()
        {
            this.m_colSelectableEntityTypes.CollectionChanged += this.OnCollectionSelectableEntityTypesCollectionChanged;
        }

        /// <summary>
        /// Subscribes to the events of the specified provider
        /// </summary>
        /// <param name="provider">The provider to subscribe.</param>
        private void SubscribeProvider(EntityBrowserProvider provider)
        {
            if (provider != null)
            {
                provider.Error += this.OnProviderError;
                provider.Refreshing += this.OnProviderRefreshing;
                provider.Refreshed += this.OnProviderRefreshed;
                provider.RequiresRefreshChanged += this.OnProviderRequiresRefreshChanged;
                provider.BeforeQueryLaunched += this.OnProviderBeforeQueryLaunched;
                provider.ItemsAdded += this.OnProviderItemsAdded;
                provider.Subscribe();
            }
        }

        /// <summary>
        /// Subscribes to the events of the proxy.
        /// </summary>
        private void SubscribeProxy()
        {
            if (this.m_proxy != null)
            {
                this.m_proxy.LoggedOff += this.OnProxyLogOff;
            }
        }

        /// <summary>
        /// Unsubscribes to the events of the checked items collection.
        /// </summary>
        private void UnsubscribeCheckedItemsCollection()
        {
            this.m_colCheckedItems.CollectionChanged -= this.OnCollectionCheckedItemsCollectionChanged;
        }

        /// <summary>
        /// Unsubscribes to the events of the entity types collection.
        /// </summary>
        private void UnsubscribeEntityTypesCollection()
        {
            this.m_colSelectableEntityTypes.CollectionChanged -= this.OnCollectionSelectableEntityTypesCollectionChanged;
        }

        /// <summary>
        /// Unsubscribes to the events of the specified provider
        /// </summary>
        /// <param name="provider">The provider to unsubscribe.</param>
        private void UnsubscribeProvider(EntityBrowserProvider provider)
        {
            if (provider != null)
            {
                provider.Error -= this.OnProviderError;
                provider.Refreshing -= this.OnProviderRefreshing;
                provider.Refreshed -= this.OnProviderRefreshed;
                provider.RequiresRefreshChanged -= this.OnProviderRequiresRefreshChanged;
                provider.BeforeQueryLaunched -= this.OnProviderBeforeQueryLaunched;
                provider.ItemsAdded -= this.OnProviderItemsAdded;
                provider.Unsubscribe();
            }
        }

        /// <summary>
        /// Unsubscribes to the events of the proxy.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (this.m_proxy != null)
            {
                this.m_proxy.LoggedOff -= this.OnProxyLogOff;
            }
        }

        /// <summary>
        /// Updates the is filtered value
        /// </summary>
        private void UpdateIsFiltered()
        {
            this.IsFiltered = this.IsCustomFiltered || this.IsTextFiltered;
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Query timeout in milliseconds
        /// </summary>
        private const int QueryTimeout = 30000;

        /// <summary>
        /// Custom data source
        /// </summary>
        private IList<Guid> m_colSource;

        /// <summary>
        /// Event signaled when a query is completed
        /// </summary>
        private AutoResetEvent m_eventSync;

        /// <summary>
        /// Determines whether the parent check update is ignored
        /// </summary>
        private bool m_ignoreUpdateParentCheck;

        /// <summary>
        /// Determines whether the checking is internal
        /// </summary>
        private bool m_isCheckingInternal;

        /// <summary>
        /// Determines whether the browser is filtered
        /// </summary>
        private bool m_isFiltered;

        /// <summary>
        /// Determines whether the browser is in edit mode
        /// </summary>
        private bool m_isInEditMode;

        /// <summary>
        /// Determines whether a refresh is in progress
        /// </summary>
        private bool m_isRefreshing;

        /// <summary>
        /// Determines whether a view refresh is delayed until the edit mode ends
        /// </summary>
        private bool m_isRefreshViewDelayed;

        /// <summary>
        /// Current provider
        /// </summary>
        private EntityBrowserProvider m_provider;

        /// <summary>
        /// Datastore proxy
        /// </summary>
        private IDatastoreProxy m_proxy;

        /// <summary>
        /// Sorting
        /// </summary>
        private EntityBrowserSorting m_sorting;

        /// <summary>
        /// Determines whether queries are suspended
        /// </summary>
        private bool m_suspendQueries;

        /// <summary>
        /// Text filter
        /// </summary>
        private string m_textFilter;

        /// <summary>
        /// View type
        /// </summary>
        private Type m_viewType;

        /// <summary>
        /// List of all the checked items
        /// </summary>
        private readonly GuidObservableCollection m_colCheckedItems = new GuidObservableCollection();

        /// <summary>
        /// List of all the checked items that should be uncheck
        /// </summary>
        private readonly GuidObservableCollection m_colExcludedCheckedItems = new GuidObservableCollection();

        private readonly List<AsyncResult> m_refreshAsyncResults = new List<AsyncResult>();

        /// <summary>
        /// Determines whether the adding an already shared entity is allowed.
        /// </summary>
        private bool m_allowSharedEntities = true;

        /// <summary>
        /// Determines whether the adding an already synchronized entity is allowed.
        /// </summary>
        private bool m_allowSynchronizedEntities = true;

        /// <summary>
        /// Sub types
        /// </summary>
        private ObservableCollection<byte> m_colSelectableEntitySubTypes = new ObservableCollection<byte>();

        /// <summary>
        /// List of all the available entity types
        /// </summary>
        private ObservableCollection<EntityType> m_colSelectableEntityTypes = new ObservableCollection<EntityType>();

        /// <summary>
        /// Entity types
        /// </summary>
        private EntityTypeCollection m_entityTypes = new EntityTypeCollection();

        /// <summary>
        /// History of providers
        /// </summary>
        private Dictionary<Type, EntityBrowserProvider> m_providers = new Dictionary<Type, EntityBrowserProvider>();

        /// <summary>
        /// Timer to timeout the query
        /// </summary>
        private DispatcherTimer m_timerTimeout = new DispatcherTimer();

        private readonly List<Guid> m_highlightedItems = new List<Guid>();
        #endregion
    }
}
