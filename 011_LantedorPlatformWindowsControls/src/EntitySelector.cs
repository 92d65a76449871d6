namespace Lantedor.Platform.Windows.Controls
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Windows.Controls.Search.Providers;
    using Lantedor.Platform.Windows.Data;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Windows.Data;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    //-----------------------------------------------------------------------
    // EntitySelector
    //-----------------------------------------------------------------------
    /// <summary>A combobox with entity filtering capabilities.</summary>
    public partial class EntitySelector : System.Windows.Controls.UserControl, IDisposable
    {
        internal static readonly DependencyProperty CanConfigureProperty = DependencyProperty.Register("CanConfigure",
                                                                                                       typeof(bool),
                                                                                                       typeof(EntitySelector));

        internal static readonly DependencyProperty CanChangeSingleSelectionProperty = DependencyProperty.Register("CanChangeSingleSelection",
                                                                                                                   typeof(bool),
                                                                                                                   typeof(EntitySelector),
                                                                                                                   new PropertyMetadata(true));

        internal static readonly DependencyProperty IsDialogOpenProperty = DependencyProperty.Register("IsDialogOpen",
                                                                                                       typeof(bool),
                                                                                                       typeof(EntitySelector),
                                                                                                       new PropertyMetadata(OnIsDialogOpenPropertyChanged));

        /// <summary>Identifies the <see cref="ShouldExcludeSelectedEntities"/> dependency property.</summary>
        public static readonly DependencyProperty ShouldExcludeSelectedEntitiesProperty = DependencyProperty.Register("ShouldExcludeSelectedEntities",
                                                                                                                      typeof(bool),
                                                                                                                      typeof(EntitySelector),
                                                                                                                      new PropertyMetadata(true));

        /// <summary>Identifies the <see cref="MaximumSelectionCount"/> dependency property.</summary>
        public static readonly DependencyProperty MaximumSelectionCountProperty = DependencyProperty.Register("MaximumSelectionCount",
                                                                                                              typeof(int),
                                                                                                              typeof(EntitySelector),
                                                                                                              new PropertyMetadata(int.MaxValue));

        private readonly ObservableCollection<Guid> m_excludedEntities = new ObservableCollection<Guid>();
        private readonly ObservableCollection<Guid> m_selectedEntities = new ObservableCollection<Guid>();
        private readonly ObservableCollection<EntityItem> m_selectedEntityItems = new ObservableCollection<EntityItem>();
        private bool m_isRefreshing;
        private bool m_isUpdating;

        private IWorkspace m_workspace;

        /// <summary>Initializes a new instance of the EntitySelector class.</summary>
        public EntitySelector()
        {
            AllowSynchronizedEntities = true;
            IsEmptyGuidAllowed = true;
            InitializeComponent();
            EntityTypes = new EntityTypeCollection();
            SelectableEntityTypes = new EntityTypeCollection();
            SelectedEntities.CollectionChanged += OnSelectedEntitiesCollectionChanged;
        }

        /// <summary>Occurs each time when browser is launching a query.</summary>
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        /// <summary>Raised when <see cref="ComboEntityBrowser"/>s DropDown has closed.</summary>
        public event EventHandler ComboEntityBrowserDropDownClosed;

        /// <summary>Raised when <see cref="ComboEntityBrowser"/>s DropDown has opened.</summary>
        public event EventHandler ComboEntityBrowserDropDownOpened;

        /// <summary>Called when value of <see cref="IsDialogOpen"/> property changes.</summary>
        public event EventHandler<bool> IsDialogOpenChanged;

        /// <summary>Called when the content of <see cref="SelectedEntities"/> changes.</summary>
        public event EventHandler<EventArgs> SelectedEntititesChanged;

        /// <summary>Gets or sets whether to include synchronized entities in the tree.</summary>
        public bool AllowSynchronizedEntities { get; set; }

        /// <summary>Gets or sets whether an entity can be changed while configuring roles.</summary>
        public bool CanConfigure
        {
            get
            {
                return (bool)GetValue(CanConfigureProperty);
            }
            set
            {
                SetValue(CanConfigureProperty, value);
            }
        }

        internal bool CanChangeSingleSelection
        {
            get
            {
                return (bool)GetValue(CanChangeSingleSelectionProperty);
            }
            private set
            {
                SetValue(CanChangeSingleSelectionProperty, value);
            }
        }

        /// <summary>Gets or sets the message to display when no item is selected.</summary>
        public string EmptySelectionMessage
        {
            get
            {
                return m_entityComboBox.EmptySelectionMessage;
            }
            set
            {
                m_entityComboBox.EmptySelectionMessage = value;
            }
        }

        /// <summary>Gets the collection of the selected <see cref="EntityItem"/>s.</summary>
        public ObservableCollection<EntityItem> EntityItems
        {
            get
            {
                return m_selectedEntityItems;
            }
        }

        /// <summary>Gets or sets the list of entities to filter the browser with using their types.</summary>
        public IEntityTypeCollection EntityTypes { get; set; }

        /// <summary>Gets the list of entity to filter the browser with.</summary>
        public ObservableCollection<Guid> ExcludedEntitites
        {
            get
            {
                return m_excludedEntities;
            }
        }

        /// <summary>Gets whether the dialog is opened or not.</summary>
        public bool IsDialogOpen
        {
            get
            {
                return (bool)GetValue(IsDialogOpenProperty);
            }
            private set
            {
                SetValue(IsDialogOpenProperty, value);
            }
        }

        /// <summary>Gets or sets the minimum height of the list of <see cref="EntityItem"/>s.</summary>
        public double ListHeight
        {
            get
            {
                return m_entityListBox.MinHeight;
            }
            set
            {
                m_entityListBox.MinHeight = value;
            }
        }

        /// <summary>Gets or sets the maximum number of items to select.</summary>
        public int MaximumSelectionCount
        {
            get
            {
                return (int)GetValue(MaximumSelectionCountProperty);
            }
            set
            {
                SetValue(MaximumSelectionCountProperty, value);
            }
        }

        /// <summary>Gets or sets the list of entities that can be selected.</summary>
        public IEntityTypeCollection SelectableEntityTypes { get; set; }

        /// <summary>Gets the selected entities.</summary>
        public ObservableCollection<Guid> SelectedEntities
        {
            get
            {
                return m_selectedEntities;
            }
        }

        /// <summary>Gets or sets the overriden view type for the dialog.</summary>
        public Type ViewType { get; set; }

        /// <summary>The underlying <see cref="EntityBrowserProvider"/> used by this selector.</summary>
        public EntityBrowserProvider Provider
        {
            get
            {
                InitializeBrowser();
                return m_entityComboBox.Provider;
            }
        }

        /// <summary>Gets or sets the search provider used by the combobox.</summary>
        public SearchProviderBase SearchProvider
        {
            get
            {
                return m_entityComboBox.SearchProvider;
            }
            set
            {
                m_entityComboBox.SearchProvider = value;
            }
        }

        /// <summary>Gets or sets whether to filter the browser with the already selected entities.</summary>
        public bool ShouldExcludeSelectedEntities
        {
            get
            {
                return (bool)GetValue(ShouldExcludeSelectedEntitiesProperty);
            }
            set
            {
                SetValue(ShouldExcludeSelectedEntitiesProperty, value);
            }
        }

        /// <summary>Gets or sets a boolean value indicating whether to allow unassigned entity or not.</summary>
        public bool IsEmptyGuidAllowed { get; set; }

        /// <inheritdoc/>
        public void Dispose()
        {
            m_entityComboBox.SelectionChanged -= OnEntityComboBoxSelectionChanged;
            m_entityComboBox.BeforeQueryLaunched -= OnBeforeQueryLaunched;
            SelectedEntities.CollectionChanged -= OnSelectedEntitiesCollectionChanged;
            UnsubscribeProxy();
        }

        /// <summary>Monitors changes to the <see cref= "IsDialogOpen" /> property.</summary>
        /// <param name="d">The instance of <see cref="EntitySelector" />.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void OnIsDialogOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntitySelector selector = d as EntitySelector;
            if (selector != null)
            {
                selector.OnIsDialogOpenChanged();
            }
        }

        /// <summary>Called before the browser sends a filter request.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BeforeQueryLaunchedEventArgs" /> instance containing the event data.</param>
        private void OnBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            if (BeforeQueryLaunched != null)
            {
                BeforeQueryLaunched(this, e);
            }
        }

        /// <summary>Called when the Browser modal dialog (add mode) is closed.</summary>
        /// <param name="sender">The <see cref="EntityBrowserModalPopup" /> instance.</param>
        /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnBrowserPopupClosed(object sender, EventArgs eventArgs)
        {
            var dlg = sender as EntityBrowserModalPopup;
            if (dlg == null)
            {
                return;
            }

            m_isUpdating = true;
            var raiseSelectionChanged = false;

            //Remove any selected items that may just have been deleted
            foreach (EntityItem item in m_selectedEntityItems)
            {
                if (item.Entity != null && item.Entity.Deleted)
                {
                    m_selectedEntities.Remove(item.Guid);
                    raiseSelectionChanged = true;
                }
            }

            if (dlg.IsSelectionConfirmed)
            {
                foreach (var guid in dlg.SelectedEntities)
                {
                    if (!m_selectedEntities.Contains(guid))
                    {
                        m_selectedEntities.Add(guid);
                    }
                }
                raiseSelectionChanged = true;
            }

            dlg.BeforeQueryLaunched -= OnBeforeQueryLaunched;
            dlg.Closed -= OnBrowserPopupClosed;
            dlg.Dispose();

            if (raiseSelectionChanged && SelectedEntititesChanged != null)
            {
                SelectedEntititesChanged(this, EventArgs.Empty);
            }

            UpdateSelection();
            m_isUpdating = false;
        }

        /// <summary>Called to determine whether user can exceed maximum item count or not.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CanExecuteRoutedEventArgs" /> instance containing the event data.</param>
        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectedEntities.Count < MaximumSelectionCount;
        }

        /// <summary>Called when user clicks the Add button.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs" /> instance containing the event data.</param>
        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_workspace == null)
            {
                return;
            }

            if (CanConfigure)
            {
                var addModalDialog = new EntityBrowserModalPopup();
                addModalDialog.OverrideProvider(EntityType.None, ViewType);
                addModalDialog.Initialize(m_workspace);
                addModalDialog.AllowSynchronizedEntities = AllowSynchronizedEntities;
                addModalDialog.CanConfigure = CanConfigure;
                addModalDialog.MaximumSelectionCount = MaximumSelectionCount - SelectedEntities.Count;
                addModalDialog.SelectionMode = SelectedEntities.Count < (MaximumSelectionCount - 1) ? SelectionMode.Extended : SelectionMode.Single;
                if (ShouldExcludeSelectedEntities)
                {
                    addModalDialog.ExcludedEntities.AddRange(SelectedEntities);
                }

                if (ExcludedEntitites.Count > 0)
                {
                    addModalDialog.ExcludedEntities.AddRange(ExcludedEntitites);
                }
                addModalDialog.EntityTypes.AddRange(EntityTypes);

                foreach (EntityType entityType in SelectableEntityTypes)
                {
                    addModalDialog.SelectableEntityTypes.Add(entityType);
                }

                addModalDialog.BeforeQueryLaunched += OnBeforeQueryLaunched;
                addModalDialog.Closed += OnBrowserPopupClosed;
                addModalDialog.Show();

                return;
            }

            using (var addDialog = new EntityBrowserDlg())
            {
                addDialog.OverrideProvider(EntityType.None, ViewType);
                addDialog.Initialize(m_workspace);
                addDialog.AllowSynchronizedEntities = AllowSynchronizedEntities;
                addDialog.MaximumSelectionCount = MaximumSelectionCount - SelectedEntities.Count;
                addDialog.SelectionMode = SelectedEntities.Count < (MaximumSelectionCount - 1) ? SelectionMode.Extended : SelectionMode.Single;
                if (ShouldExcludeSelectedEntities)
                {
                    addDialog.ExcludedEntities.AddRange(SelectedEntities);
                }

                if (ExcludedEntitites.Count > 0)
                {
                    addDialog.ExcludedEntities.AddRange(ExcludedEntitites);
                }
                addDialog.EntityTypes.AddRange(EntityTypes);

                foreach (EntityType entityType in SelectableEntityTypes)
                {
                    addDialog.SelectableEntityTypes.Add(entityType);
                }

                if (Provider is EntityBrowserLoggedOnUsersView)
                {
                    addDialog.ApplicationTypes.AddRange(((EntityBrowserLoggedOnUsersView)Provider).ApplicationTypes);
                }

                addDialog.BeforeQueryLaunched += OnBeforeQueryLaunched;

                IsDialogOpen = true;
                if (addDialog.ShowDialog() == true)
                {
                    foreach (Guid guid in addDialog.SelectedEntities)
                    {
                        if (!m_selectedEntities.Contains(guid))
                        {
                            m_selectedEntities.Add(guid);
                        }
                    }

                    if (SelectedEntititesChanged != null)
                    {
                        SelectedEntititesChanged(this, EventArgs.Empty);
                    }
                }

                IsDialogOpen = false;
                addDialog.BeforeQueryLaunched -= OnBeforeQueryLaunched;
            }
        }

        /// <summary>Called to determine whether user can remove any more items or not.</summary>
        private void OnCommandRemoveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            // a datastore disconnection leads to the removal of all items, but this
            // situation is eventually recovered from when the datastore gets reconnected
            if (m_workspace == null || m_workspace.Proxy == null)
                return;

            var selectedItems = m_entityListBox.SelectedItems.Cast<EntityItem>().ToList();

            if (selectedItems.Count > 0)
            {
                if (IsEmptyGuidAllowed || SelectedEntities.Count > selectedItems.Count)
                {
                    if (selectedItems.Any(CanRemoveItem))
                    {
                        e.CanExecute = true;
                    }
                }
            }
        }

        /// <summary>Called when the Remove Button is clicked.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs" /> instance containing the event data.</param>
        private void OnCommandRemoveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedItems = m_entityListBox.SelectedItems.Cast<EntityItem>().ToList();
            RemoveItems(selectedItems);
        }

        /// <summary>Called when the DropDown is closed.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnComboEntityBrowserDropDownClosed(object sender, EventArgs e)
        {
            if (ComboEntityBrowserDropDownClosed != null)
            {
                ComboEntityBrowserDropDownClosed(sender, e);
            }
        }

        /// <summary>Called when the DropDown is opened.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnComboEntityBrowserDropDownOpened(object sender, EventArgs e)
        {
            if (ComboEntityBrowserDropDownOpened != null)
            {
                ComboEntityBrowserDropDownOpened(sender, e);
            }
        }

        /// <summary>Called when EntityComboBox's selection changes.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnEntityComboBoxSelectionChanged(object sender, EventArgs e)
        {
            // When logged off from SAS, the CM's proxy is reset, which causes this method to throw.
            if (m_workspace == null || m_workspace.Proxy == null)
                return;

            if (!m_isUpdating)
            {
                m_isUpdating = true;
                m_selectedEntities.Clear();
                m_selectedEntityItems.Clear();

                if (m_entityComboBox.SelectedEntity != Guid.Empty)
                {
                    m_selectedEntities.Add(m_entityComboBox.SelectedEntity);
                    m_selectedEntityItems.Add(new EntityItem(m_workspace.Proxy, m_entityComboBox.SelectedEntity));
                }

                if (!m_isRefreshing && SelectedEntititesChanged != null && m_entityComboBox.IsUserSelectionChanged)
                {
                    SelectedEntititesChanged(this, EventArgs.Empty);
                }
                m_isUpdating = false;
            }
        }

        /// <summary>Handles the SelectionChanged event of the EntitySelectorListBox control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void OnEntityListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Called after value of <see cref="IsDialogOpen"/> has changed.</summary>
        private void OnIsDialogOpenChanged()
        {
            if (IsDialogOpenChanged != null)
            {
                IsDialogOpenChanged(this, IsDialogOpen);
            }
        }

        /// <summary>Called when an entity is invalidated.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityInvalidatedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            IList<Guid> updatedEntities = e.Updates.Where(update => EntityTypes.Count == 0 || EntityTypes.Contains(update.EntityType)).Select(d => d.EntityGuid).ToList();
            Action updateItems = () =>
            {
                foreach (Guid entity in updatedEntities)
                {
                    EntityItem existingItem = EntityItems.FirstOrDefault(item => item.Guid == entity);

                    if (existingItem != null)
                    {
                        EntityItems.Remove(existingItem);
                        EntityItems.Add(new EntityItem(m_workspace.Proxy, entity));
                    }
                }
            };
            Dispatcher.BeginInvoke(updateItems);
        }

        /// <summary>Called when an entity is removed from the browser.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EntityRemovedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            IList<Guid> removedEntities = e.Updates.Select(d => d.EntityGuid).ToList();
            Action updateItems = () =>
            {
                foreach (Guid entity in removedEntities)
                {
                    EntityItem existingItem = EntityItems.FirstOrDefault(item => item.Guid == entity);

                    if (existingItem != null)
                    {
                        EntityItems.Remove(existingItem);
                    }

                    if (SelectedEntities.Contains(entity))
                    {
                        SelectedEntities.Remove(entity);
                    }
                }
            };
            Dispatcher.BeginInvoke(updateItems);
        }

        /// <summary>
        /// Handles the CollectionChanged event of the SelectedEntities control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnSelectedEntitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!m_isUpdating)
            {
                UpdateSelection();
            }
        }

        /// <summary>Initializes Entity Browser control.</summary>
        /// <param name="workspace">The Workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            SubscribeProxy();
        }

        /// <summary>Forces a new request to refill the items.</summary>
        public void Refresh()
        {
            if (m_workspace == null || m_workspace.Proxy == null)
                return;

            m_isRefreshing = true;
            InitializeBrowser();
            if (SelectedEntities.Count <= 1)
            {
                m_entityComboBox.Refresh();
            }
            m_isRefreshing = false;
        }

        /// <summary>If <see cref="SelectedEntities"/> contains more than one item, the selection will show the entity of this index and ignore the other items.</summary>
        public void UpdateSelection()
        {
            // a datastore disconnection leads to the removal of all items, but this
            // situation is eventually recovered from when the datastore gets reconnected
            if (m_workspace == null || m_workspace.Proxy == null)
                return;

            try
            {
                m_isUpdating = true;
                CanChangeSingleSelection = true;
                EntityItems.Clear();

                foreach (Guid guid in SelectedEntities)
                {
                    var item = new EntityItem(m_workspace.Proxy, guid);

                    if (item.Entity != null)
                    {
                        m_selectedEntityItems.Add(item);
                    }
                }

                if (SelectedEntities.Count == 1)
                {
                    m_entityComboBox.SelectedEntity = SelectedEntities[0];
                    if (!AllowSynchronizedEntities)
                    {
                        var entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(m_entityComboBox.SelectedEntity);
                        if (entity != null && entity.Synchronised)
                        {
                            CanChangeSingleSelection = false;
                        }
                    }
                }
                else if (SelectedEntities.Count == 0)
                {
                    m_entityComboBox.SelectedEntity = Guid.Empty;
                }
                m_btnSimpleAvanced.IsChecked = (EntityItems.Count > 1);
            }
            finally
            {
                m_isUpdating = false;
            }
        }

        /// <summary>Determines whether the specified item can be removed.</summary>
        /// <param name="item">The Item to evaluate.</param>
        /// <returns><see langword="true" /> if the item can be removed, <see langword="false" /> otherwise.</returns>
        private bool CanRemoveItem(EntityItem item)
        {
            if (item == null)
            {
                return false;
            }

            if (!AllowSynchronizedEntities)
            {
                var entity = item.Entity;
                if (entity != null && entity.Synchronised)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Initializes the browser childrens.</summary>
        private void InitializeBrowser()
        {
            if (m_entityComboBox.Workspace == null)
            {
                m_entityComboBox.Initialize(m_workspace);
                m_entityListBox.Initialize(m_workspace);
                m_entityComboBox.SelectionChanged += OnEntityComboBoxSelectionChanged;
            }

            if (ViewType != null && m_entityComboBox.ViewType != ViewType)
            {
                m_entityComboBox.ViewType = ViewType;
            }

            if (EntityTypes.Count > 0)
            {
                m_entityComboBox.EntityTypes.Clear();
                m_entityComboBox.EntityTypes.AddRange(EntityTypes);
            }

            if (SelectableEntityTypes.Count > 0)
            {
                m_entityComboBox.SelectableEntityTypes.Clear();
                foreach (EntityType entityType in SelectableEntityTypes)
                {
                    m_entityComboBox.SelectableEntityTypes.Add(entityType);
                }
            }

            if (ViewType == null)
            {
                m_entityComboBox.AutoDetermineMode();
            }

            m_entityComboBox.AllowSynchronizedEntities = AllowSynchronizedEntities;
            m_entityComboBox.IsEmptyGuidAllowed = IsEmptyGuidAllowed;
            m_entityComboBox.ExcludedEntities = new List<Guid>(ExcludedEntitites);
            m_entityComboBox.BeforeQueryLaunched -= OnBeforeQueryLaunched;
            m_entityComboBox.BeforeQueryLaunched += OnBeforeQueryLaunched;
            m_btnSimpleAvanced.IsChecked = (EntityItems.Count > 1);
        }

        /// <summary>Subscribes the proxy.</summary>
        private void SubscribeProxy()
        {
            if (m_workspace != null)
            {
                m_workspace.Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                m_workspace.Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }

        /// <summary>Unsubscribes the proxy events.</summary>
        private void UnsubscribeProxy()
        {
            if (m_workspace != null)
            {
                m_workspace.Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                m_workspace.Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        /// <summary>Removes the items.</summary>
        /// <param name="selectedItems">The selected items.</param>
        private void RemoveItems(List<EntityItem> selectedItems)
        {
            foreach (EntityItem item in selectedItems)
            {
                if (CanRemoveItem(item))
                {
                    m_selectedEntities.Remove(item.Guid);
                }
            }

            if (SelectedEntititesChanged != null)
                SelectedEntititesChanged(this, EventArgs.Empty);
            m_btnSimpleAvanced.IsChecked = (EntityItems.Count > 1);
        }
    }
}
