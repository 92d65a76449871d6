/*
 * Wraps an EntityBrowser (m_entityBrowser) and a MultiViewEntityBrowserPresenter behind one user
 * control, with a combo box (m_typesCombo) that picks which entity-type view the browser shows.
 * Most properties pass straight through to either the browser or the presenter, and the browser's
 * and presenter's events are re-raised from this control with the original sender kept. Initialize
 * hands the workspace to both the presenter and the browser and stores it for SelectedEntities,
 * which loads each selected entity through it. The first time the control becomes visible, the
 * combo is filled from the presenter and an initial view is chosen. Dispose detaches handlers and
 * disposes the inner browser once.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Common;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Windows.Data;
using EventArgs = System.EventArgs;
using System.Linq;
using ApplicationType = Lantedor.Synergis.Common.Enumerations.ApplicationType;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Interaction logic for MultiViewEntityBrowser.xaml
    /// </summary>
    public partial class MultiViewEntityBrowser : UserControl, IDisposable
    {
        /// <summary>
        /// The default text is a localized string looked up once, when this static field is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty ActionTextProperty =
            DependencyProperty.Register("ActionText", typeof(string), typeof(MultiViewEntityBrowser),
                                        new PropertyMetadata(TLanguage.GetString(25)));

        /// <summary>
        /// OnIsVisibleChanged overwrites this on first show, based on how many type items the
        /// presenter returns.
        /// </summary>
        public static readonly DependencyProperty CanSelectEntityTypeProperty =
            DependencyProperty.Register("CanSelectEntityType", typeof(bool), typeof(MultiViewEntityBrowser),
                                        new PropertyMetadata(false));

        /// <summary>
        /// The value is copied to the presenter only inside Initialize, so a change made after
        /// Initialize does not reach the presenter's type filtering.
        /// </summary>
        public static readonly DependencyProperty IncludeSystemConfigProperty =
            DependencyProperty.Register("IncludeSystemConfig", typeof(bool), typeof(MultiViewEntityBrowser),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty ShowInTileOnDoubleClickProperty =
            DependencyProperty.Register("ShowInTileOnDoubleClick", typeof(bool), typeof(MultiViewEntityBrowser),
                                        new PropertyMetadata(true));

        /// <summary>
        /// Created with the control and kept for its whole lifetime; it holds the type lists,
        /// provider overrides and initial-view logic used below.
        /// </summary>
        private readonly MultiViewEntityBrowserPresenter m_presenter = new MultiViewEntityBrowserPresenter();

        /// <summary>
        /// Makes the cleanup in Dispose(bool) run at most once.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Null until Initialize is called; SelectedEntities reads entities through it.
        /// </summary>
        private Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        public MultiViewEntityBrowser()
        {
            // Must run before the subscriptions below, because it creates m_entityBrowser and
            // m_typesCombo from the markup.
            InitializeComponent();

            // These subscriptions only forward events outward; the matching public events are
            // raised with the inner sender.
            m_presenter.Refreshed += OnPresenterRefreshed;
            m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
            m_entityBrowser.ItemDoubleClick += OnEntityBrowserItemDoubleClick;
            m_entityBrowser.CheckedItemsChanged += OnEntityBrowserCheckedItemsChanged;

            // Follows the current culture so right-to-left languages mirror the layout.
            FlowDirection = TLanguage.CultureFlowDirection;
        }

        #region Properties

        public EntityBrowser Browser
        {
            get
            {
                return m_entityBrowser;
            }
        }

        public string ActionText
        {
            get
            {
                return (string)GetValue(ActionTextProperty);
            }
            set
            {
                SetValue(ActionTextProperty, value);
            }
        }

        public List<ApplicationType> ApplicationTypes
        {
            get
            {
                return m_presenter.ApplicationTypes;
            }
            set
            {
                m_presenter.ApplicationTypes = value;
            }
        }

        public bool CanSelectEntityType
        {
            get
            {
                return (bool)GetValue(CanSelectEntityTypeProperty);
            }
            set
            {
                SetValue(CanSelectEntityTypeProperty, value);
            }
        }

        /// <summary>
        /// A read-only view owned by the inner browser, so it reflects check changes as they
        /// happen.
        /// </summary>
        public ReadOnlyObservableCollection<Guid> CheckedItems => m_entityBrowser.CheckedItems;

        public IEntityTypeCollection EntityTypes => m_presenter.EntityTypes;

        /// <summary>
        /// Read only once, on first show, when the presenter chooses the initial combo view.
        /// </summary>
        public EntityType DefaultEntityType { get; set; }

        /// <summary>
        /// Gets or sets whether or not the browser will include system entities in its
        /// view of the configuration.
        /// </summary>
        public bool IncludeSystemConfig
        {
            get
            {
                return (bool)GetValue(IncludeSystemConfigProperty);
            }
            set
            {
                SetValue(IncludeSystemConfigProperty, value);
            }
        }

        public ObservableCollection<EntityType> SelectableEntityTypes => m_presenter.SelectableEntityTypes;

        /// <summary>
        /// Returns the presenter's own list, so callers can add to it; SelectedEntities skips every
        /// id it contains.
        /// </summary>
        public List<Guid> ExcludedEntities => m_presenter.ExcludedEntities;

        public bool IsAdvancedSearchAvailable
        {
            get
            {
                return m_entityBrowser.IsAdvancedSearchAvailable;
            }
            set
            {
                m_entityBrowser.IsAdvancedSearchAvailable = value;
            }
        }

        public List<Guid> IncludedCheckedEntities
        {
            get
            {
                return m_presenter.IncludedCheckedEntities;
            }
            set
            {
                m_presenter.IncludedCheckedEntities = value;
            }
        }

        public bool IsCheckable
        {
            get
            {
                return m_entityBrowser.IsCheckable;
            }
            set
            {
                m_entityBrowser.IsCheckable = value;
            }
        }

        public List<Guid> ExcludedCheckedEntities
        {
            get
            {
                return m_presenter.ExcludedCheckedEntities;
            }
            set
            {
                m_presenter.ExcludedCheckedEntities = value;
            }
        }

        public List<Guid> RoleTypes
        {
            get
            {
                return m_presenter.RoleTypes;
            }
            set
            {
                m_presenter.RoleTypes = value;
            }
        }

        public bool ShowInTileOnDoubleClick
        {
            get
            {
                return (bool)GetValue(ShowInTileOnDoubleClickProperty);
            }
            set
            {
                SetValue(ShowInTileOnDoubleClickProperty, value);
            }
        }

        public bool SupportsHierarchicalViews
        {
            get
            {
                return m_entityBrowser.SupportsHierarchicalViews;
            }
            set
            {
                m_entityBrowser.SupportsHierarchicalViews = value;
            }
        }

        /// <summary>
        /// Builds a new list on each read: empty when no combo item is selected, otherwise each
        /// selected id that is not excluded, resolves to an entity, and fits the current view.
        /// </summary>
        public List<Guid> SelectedEntities
        {
            get
            {
                var lstSelection = new List<Guid>();
                var item = m_typesCombo.SelectedItem as EntityTypeItem;
                if (item != null)
                {
                    foreach (Guid guid in m_entityBrowser.SelectedEntities)
                    {
                        if (ExcludedEntities == null || !ExcludedEntities.Contains(guid))
                        {
                            // Ids whose entity cannot be loaded are dropped rather than returned.
                            var entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                            if (entity != null)
                            {
                                // Grouped views accept several types: Cardholder accepts any type
                                // in EntityTypes, AccessRule the presenter's hierarchical types,
                                // the credential and card format or template views the cardholder
                                // types, Role and User the user types; any other view keeps an
                                // entity only when its type equals the view's type exactly.
                                if (item.Type == EntityType.Cardholder)
                                {
                                    if (EntityTypes.Contains(entity.Type) == false)
                                        continue;
                                }
                                else if (item.Type == EntityType.AccessRule)
                                {
                                    if (m_presenter.HierarchicalEntityTypes.Contains(entity.Type) == false)
                                        continue;
                                }
                                else if (item.Type == EntityType.CredentialFormat || item.Type == EntityType.CredentialTemplate ||
                                         item.Type == EntityType.CardTemplate || item.Type == EntityType.CardFormat)
                                {
                                    if (m_presenter.CardholdersEntityTypes.Contains(entity.Type) == false)
                                        continue;
                                }
                                else if ((item.Type == EntityType.Role) || (item.Type == EntityType.User))
                                {
                                    if (m_presenter.UsersEntityTypes.Contains(entity.Type) == false)
                                        continue;
                                }
                                else if (entity.Type != item.Type)
                                    continue;

                                // Keeps each id once even if the browser reports it more than
                                // once.
                                if (!lstSelection.Contains(guid))
                                {
                                    lstSelection.Add(guid);
                                }
                            }
                        }
                    }
                }

                return lstSelection;
            }
        }

        public bool ClearCheckedItemsOnEntityTypeSelection
        {
            get { return m_presenter.ClearCheckedItemsOnEntityTypeSelection; }
            set { m_presenter.ClearCheckedItemsOnEntityTypeSelection = value; }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Re-raised with the inner browser's sender, not this control.
        /// </summary>
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeSearchQueryLaunched;
        public event EventHandler CheckedItemsChanged;
        public event EventHandler<EntityQueryCompletedEventArgs> FilterSearchResults;
        public event EventHandler<EntityBrowser.ItemDoubleClickEventArgs> ItemDoubleClick;
        public event EventHandler SelectionChanged;
        public event EventHandler Refreshed;

        #endregion Events

        #region Methods

        /// <summary>
        /// Only Dispose(true) is ever called here, so the whole cleanup runs on this path.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called
            if (disposing && !m_disposed)
            {
                m_presenter.Refreshed -= OnPresenterRefreshed;

                // The browser reference is cleared below, so a repeated or partial cleanup must
                // not touch it.
                if (m_entityBrowser != null)
                {
                    m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
                    m_entityBrowser.ItemDoubleClick -= OnEntityBrowserItemDoubleClick;
                    m_entityBrowser.BeforeQueryLaunched -= OnEntityBrowserBeforeQueryLaunched;
                    m_entityBrowser.Dispose();
                    // After this, members that read m_entityBrowser throw NullReferenceException.
                    m_entityBrowser = null;
                }

                m_disposed = true;
            }
        }

        #endregion Methods

        #region Event handlers

        private void OnComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast yields null when nothing is selected or the item is not an
            // EntityTypeItem; the presenter then receives null.
            m_presenter.ApplyTypeFilter(m_typesCombo.SelectedItem as EntityTypeItem);
        }

        private void OnEntityBrowserBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            // The null check skips raising when nobody has subscribed.
            if (BeforeQueryLaunched != null)
            {
                BeforeQueryLaunched(sender, e);
            }
        }

        private void OnEntityBrowserBeforeSearchQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            if (BeforeSearchQueryLaunched != null)
            {
                BeforeSearchQueryLaunched(sender, e);
            }
        }

        private void OnEntityBrowserFilterSearchResults(object sender, EntityQueryCompletedEventArgs e)
        {
            if (FilterSearchResults != null)
            {
                FilterSearchResults(sender, e);
            }
        }

        private void OnEntityBrowserCheckedItemsChanged(object sender, EventArgs e)
        {
            if (CheckedItemsChanged != null)
            {
                CheckedItemsChanged(sender, e);
            }
        }

        private void OnEntityBrowserItemDoubleClick(object sender, EntityBrowser.ItemDoubleClickEventArgs e)
        {
            if (ItemDoubleClick != null)
            {
                ItemDoubleClick(sender, e);
            }
        }

        private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(sender, e);
            }
        }

        /// <summary>
        /// Fills the combo lazily on the first visible change; IsLoaded makes this one-time, so
        /// hiding and showing again keeps the existing items and selection.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!m_presenter.IsLoaded && IsVisible)
            {
                if (EntityTypes.Count >= 0)
                {
                    // The item list depends on SupportsHierarchicalViews as it stands at this
                    // moment.
                    var entityTypes = m_presenter.GetTypeItems(SupportsHierarchicalViews);
                    m_typesCombo.ItemsSource = entityTypes;

                    // The presenter picks the starting view from DefaultEntityType and
                    // IncludedCheckedEntities among the items just built.
                    m_typesCombo.SelectedItem = m_presenter.GetInitialView(entityTypes, DefaultEntityType, IncludedCheckedEntities);

                    // One item gives false and two or more give true, replacing any value set
                    // before the first show.
                    CanSelectEntityType = (entityTypes.Count > 1);
                }

                m_presenter.IsLoaded = true;
            }
        }

        /// <summary>
        /// Dispatches the event to its subscribers.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event data.</param>
        private void OnPresenterRefreshed(object sender, EventArgs e)
        {
            if (Refreshed != null)
            {
                Refreshed(sender, e);
            }
        }

        #endregion Event handlers

        #region Public methods

        /// <summary>
        /// Initializes the control
        /// </summary>
        public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // Kept for SelectedEntities, which resolves ids through this workspace's entity
            // manager.
            m_workspace = workspace;
            // The presenter receives the browser so it can drive it; the browser itself is
            // initialized only after the presenter is set up.
            m_presenter.Initialize(workspace, m_entityBrowser);

            // Once we initialize, we pass this property to the presenter since this is the one doing type filtering
            m_presenter.IncludeSystemConfig = IncludeSystemConfig;

            m_entityBrowser.Initialize(workspace);
        }

        /// <summary>
        /// Determines the mode of the browser based on the entity types contains
        /// </summary>
        public void AutoDetermineMode()
        {
            // Replaces the browser's type list with the presenter's, so earlier browser types are
            // discarded.
            m_entityBrowser.EntityTypes.Clear();
            m_entityBrowser.EntityTypes.AddRange(m_presenter.EntityTypes);

            // Stays true only when every type is in the global hierarchical set; an empty list
            // leaves it true. For example, with two types where the second is not hierarchical,
            // the loop sets false and stops at the second.
            var isHierarchicalViewSupported = true;
            foreach (var etype in m_entityBrowser.EntityTypes)
            {
                if (!Lantedor.Sentinel.Common.Config.Define.GlobalTypes.HierarchichalEntityTypes.Contains(etype))
                {
                    isHierarchicalViewSupported = false;
                    break;
                }
            }

            m_entityBrowser.SupportsHierarchicalViews = isHierarchicalViewSupported;

            // Called last so the browser decides its mode with the type list and hierarchical flag
            // already set.
            m_entityBrowser.AutoDetermineMode();
        }

        /// <summary>
        /// Forcefully inserts some entities in the browser
        /// </summary>
        /// <param name="lst">The list of entities to be inserted</param>
        public void InsertEntities(IList<Guid> lst)
        {
            m_entityBrowser.InsertEntities(lst);
        }

        /// <summary>
        /// Determines the browser provider that will be used to populate the browser with entities.
        /// </summary>
        /// <param name="providerType">Type of the data provider.</param>
        public void OverrideProvider(Type providerType)
        {
            m_presenter.OverrideProvider(providerType);
        }

        public void OverrideProvider(EntityType entityType, Type providerType)
        {
            m_presenter.OverrideProvider(entityType, providerType);
        }

        /// <summary>
        /// Merges into the presenter's map: for an existing key, only types not yet listed are
        /// appended, so an entry [A] merged with [A, B] becomes [A, B]; a new key gets a copy of
        /// the caller's list, so later edits to that list do not affect it. A null list throws,
        /// since it is iterated or copied.
        /// </summary>
        public void OverrideSelectableEntityTypes(EntityType entityType, List<EntityType> selectableEntityTypes)
        {
            var dictionary = m_presenter.OverridenSelectableEntityTypes;

            if (dictionary.ContainsKey(entityType))
            {
                foreach (var selectableEntityType in selectableEntityTypes)
                {
                    if (!dictionary[entityType].Contains(selectableEntityType))
                    {
                        dictionary[entityType].Add(selectableEntityType);
                    }
                }
            }
            else
            {
                dictionary.Add(entityType, new List<EntityType>(selectableEntityTypes));
            }
        }

        #endregion Public methods
    }
}
