/*
 * Hosts a list box of browser items supplied by a presenter and its current provider, and turns
 * clicks, keys, drags and commands into selection, checking, expansion, renaming and
 * configuration. AutoDetermineMode reads the requested entity types, picks a view type and widens
 * the type and role lists that view needs; setting ViewType pushes it into the presenter. Refresh
 * hands a selection snapshot to the presenter, and OnPresenterRefreshCompleted restores it on the
 * UI thread and can end a nested dispatcher frame for synchronous callers. Several flags keep
 * m_selectedEntities, SelectedEntity and the list box in step during programmatic selection.
 * Initialize must run with a workspace before queries, commands or renaming work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Lantedor.Concurrency;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Configuration;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Configuration.Settings.Sections;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Threading.Tasks;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.DragDropManager;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Options;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Platform.Windows.Controls.Search;
using Lantedor.Platform.Windows.Controls.Search.Providers;

using DeviceType = Lantedor.Synergis.Common.Enumerations.DeviceType;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    ///     Class <c>EntityBrowser</c> provides view for browsing entities
    ///     stored in hierarchical format.
    /// </summary>
    public partial class EntityBrowser : EntityBrowserBase
    {
        #region ItemDoubleClickEventArgs Class

        /// <summary>
        ///     Defines the event arguments type for handling the double click event of a <see cref="BrowserItem"/>.
        /// </summary>
        public sealed class ItemDoubleClickEventArgs : EventArgs
        {
            #region Fields

            /// <summary>
            /// Subscribers to ItemDoubleClick set Handled to true to stop OnBrowserItemMouseUp from
            /// opening the item in a tile or calling the item's own double-click handling; the item
            /// reported is fixed when the arguments are built.
            /// </summary>
            private readonly BrowserItem m_item;

            #endregion

            #region Properties

            /// <summary>
            ///     Gets or sets a value indicating if the event has been handled.
            /// </summary>
            public bool Handled { get; set; }

            /// <summary>
            ///     Gets the browser item that was double clicked.
            /// </summary>
            public BrowserItem Item => m_item;

            #endregion

            #region Construction

            /// <summary>
            ///     Constructor, creates the <see cref="ItemDoubleClickEventArgs"/> for the specified item.
            /// </summary>
            /// <param name="item">The item on which the double click happened.</param>
            public ItemDoubleClickEventArgs(BrowserItem item)
            {
                m_item = item;
            }

            #endregion
        }

        #endregion

        #region RefreshCallbackArgs Class
        
        /// <summary>
        /// Carries state through the presenter's refresh to OnPresenterRefreshCompleted: the
        /// selection to restore afterwards, the dispatcher frame a synchronous Refresh waits in,
        /// and the result object to complete for the caller.
        /// </summary>
        private sealed class RefreshCallbackArgs
        {
            #region Properties

            public AsyncResult AsyncResult { get; private set; }
            public System.Windows.Threading.DispatcherFrame Frame { get; private set; }
            public System.Collections.Generic.IList<BrowserItemContext> Selection { get; private set; }

            #endregion

            #region Constructor

            public RefreshCallbackArgs(System.Collections.Generic.IEnumerable<BrowserItemContext> selection, System.Windows.Threading.DispatcherFrame frame, AsyncResult ar)
            {
                // The selection is copied into a new list, so later changes to the caller's
                // sequence do not alter what is restored; a null selection would throw here, which
                // is why Refresh substitutes a one-entry list when none is given.
                Selection = new System.Collections.Generic.List<BrowserItemContext>(selection);
                Frame = frame;
                AsyncResult = ar;
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Returns the drag payload for the dragged source and sets cancel to stop the drag; when a
        /// BeforeDrag subscriber is attached, OnBeforeDrag returns its result instead of building
        /// the default payload.
        /// </summary>
        public delegate object BeforeDragHandler(object source, out bool cancel);

        /// <summary>
        /// Caps how many dragged items get a draggable object built in OnBeforeDrag; with 70 items
        /// selected, RemoveRange(64, 6) drops the last six before any object is built.
        /// </summary>
        public const int MaximumNumberOfBuildableContents = 64;

        public static readonly DependencyProperty AreAnimationsActiveProperty = DependencyProperty.Register("AreAnimationsActive", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to true; its callback raises AreFederatedEntitiesShownChanged, then copies the
        /// value into the presenter and re-runs the view filter without a new query.
        /// </summary>
        public static readonly DependencyProperty AreFederatedEntitiesShownProperty = DependencyProperty.Register("AreFederatedEntitiesShown", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true, OnPropertyAreFederatedEntitiesShownChanged));
        public static readonly DependencyProperty AreOfflineEntitiesShownProperty = DependencyProperty.Register("AreOfflineEntitiesShown", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true, OnPropertyAreOfflineEntitiesShownChanged));
        public static readonly DependencyProperty CanConfigureProperty = DependencyProperty.Register("CanConfigure", typeof(bool), typeof(EntityBrowser));
        public static readonly DependencyProperty CanFilterOfflineEntitiesProperty = DependencyProperty.Register("CanFilterOfflineEntities", typeof(bool), typeof(EntityBrowser));
        public static readonly DependencyProperty ContextMenuProviderProperty = DependencyProperty.Register("ContextMenuProvider", typeof(IEntityBrowserMenuProvider), typeof(EntityBrowser), new PropertyMetadata(null));
        public static readonly DependencyProperty DisplayDebugInfoProperty = DependencyProperty.Register("DisplayDebugInfo", typeof(bool), typeof(EntityBrowser));
        /// <summary>
        /// Set by OnKeyDown while Ctrl+Shift+G is down and cleared by OnKeyUp on any key release,
        /// so it is only true during the key press.
        /// </summary>
        public static readonly DependencyPropertyKey DisplayGuidPropertyKey = DependencyProperty.RegisterReadOnly("DisplayGuid", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false));
        /// <summary>
        /// Its callback copies the value into the drag-drop manager, so dragging several rows at
        /// once follows this setting.
        /// </summary>
        public static readonly DependencyProperty IsAllowMultipleSelectionProperty = DependencyProperty.Register("AllowMultipleSelection", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false, OnPropertyIsAllowMultipleSelectionChanged));
        public static readonly DependencyProperty HighlightedItemsProperty = DependencyProperty.Register("HighlightedItems", typeof(IList<Guid>), typeof(EntityBrowser), new PropertyMetadata(null, OnPropertyHighlightedItemsChanged));
        public static readonly DependencyProperty IsAdvancedSearchAvailableProperty = DependencyProperty.Register("IsAdvancedSearchAvailable", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true));
        public static readonly DependencyProperty IsCustomFilterEnabledProperty = DependencyProperty.Register("IsCustomFilterEnabled", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true));
        public static readonly DependencyProperty IsDeleteAllowedProperty = DependencyProperty.Register("IsDeleteAllowed", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false));
        /// <summary>
        /// Metadata defaults to true but the constructor sets false before the drag-drop manager
        /// exists, so the change callback runs against a null manager; OnIsDragAllowedChanged
        /// checks for null for that reason.
        /// </summary>
        public static readonly DependencyProperty IsDragAllowedProperty = DependencyProperty.Register("IsDragAllowed", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true, OnPropertyIsDragAllowedChanged));
        public static readonly DependencyProperty IsDropAllowedProperty = DependencyProperty.Register("IsDropAllowed", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true, OnPropertyIsDropAllowedChanged));
        /// <summary>
        /// The coerce callback forces false whenever CanRenameEntities is false; Initialize and
        /// both log-on and log-off handlers call CoerceValue so the effective value follows login
        /// state.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false, OnPropertyIsEditableChanged, OnPropertyIsEditableCoerceValue));
        public static readonly DependencyProperty IsEmptyGuidAllowedProperty = DependencyProperty.Register("IsEmptyGuidAllowed", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false, OnPropertyIsEmptyGuidAllowedChanged));
        public static readonly DependencyProperty IsFilteredProperty = DependencyProperty.Register("IsFiltered", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false, OnPropertyIsReadOnlyChanged));
        public static readonly DependencyProperty IsSearchAllowedProperty = DependencyProperty.Register("IsSearchAllowed", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true));
        public static readonly DependencyProperty IsTimedOutProperty = DependencyProperty.Register("IsTimedOut", typeof(bool), typeof(EntityBrowser));
        /// <summary>
        /// Holds the text of the last applied text filter; ApplyTextFilter sets it and ClearFilter
        /// resets it to null.
        /// </summary>
        private static readonly DependencyPropertyKey SearchTextPropertyKey = DependencyProperty.RegisterReadOnly("SearchText", typeof(string), typeof(EntityBrowser), new PropertyMetadata(null));
        /// <summary>
        /// Its coerce callback can turn a requested guid into Guid.Empty or keep the current value
        /// when PreviewSelectionChanged cancels, so a caller must read the property back to know
        /// what was accepted.
        /// </summary>
        public static readonly DependencyProperty SelectedEntityProperty = DependencyProperty.Register("SelectedEntity", typeof(Guid), typeof(EntityBrowser), new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged, OnPropertySelectedEntityCoerceValue));
        public static readonly DependencyProperty SortingProperty = DependencyProperty.Register("Sorting", typeof(EntityBrowserSorting), typeof(EntityBrowser), new PropertyMetadata(OnPropertySortingChanged));
        /// <summary>
        /// Filled by the static constructor; AutoDetermineMode adds these types when CameraSequence
        /// is requested for a logical view.
        /// </summary>
        public static readonly IEntityTypeCollection SupportCamerasEntityTypes = new EntityTypeCollection();
        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register("ViewType", typeof(Type), typeof(EntityBrowser), new PropertyMetadata(null, OnPropertyViewTypeChanged));
        /// <summary>
        /// Mirrors the provider's IsHierarchical, updated by OnPresenterProviderChanged whenever
        /// the presenter switches provider.
        /// </summary>
        private static readonly DependencyPropertyKey IsHierarchicalPropertyKey = DependencyProperty.RegisterReadOnly("IsHierarchical", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true));

        /// <summary>
        /// Toggled by the search-bar toggle button and by F4; changes are announced through
        /// ShowPartitionsChanged with m_isChangingPartitionDisplay set for the duration.
        /// </summary>
        public static readonly DependencyProperty ShowPartitionsProperty = DependencyProperty.Register("ShowPartitions", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false, OnPropertyShowParititionsChanged));

        /// <summary>
        /// Controls whether the partitions toggle is shown and whether F4 may flip ShowPartitions;
        /// its callback refreshes the filter-button visibility.
        /// </summary>
        public static readonly DependencyProperty CanShowPartitionsProperty = DependencyProperty.Register("CanShowPartitions", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(false, OnPropertyCanShowPartitionsChanged));

        /// <summary>
        /// When true and a workspace exists, a double-click or Space on an entity first tries to
        /// display it in a tile through the workspace command manager.
        /// </summary>
        public static readonly DependencyProperty ShowInTileOnDoubleClickProperty = DependencyProperty.Register("ShowInTileOnDoubleClick", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true));

        // Can display a content in tile and its associated widget details
        public static readonly DependencyProperty CanShowMapProperty = DependencyProperty.Register("CanShowMap", typeof(bool), typeof(EntityBrowser), new PropertyMetadata(true));

        /// <summary>
        /// Read-only wrapper over the presenter's own collection, so changes the presenter makes
        /// appear through ExcludedCheckedItems without copying.
        /// </summary>
        private readonly ReadOnlyObservableCollection<Guid> m_colExcludedCheckedItems;

        public event EventHandler AreFederatedEntitiesShownChanged;

        public event EventHandler AreOfflineEntitiesShownChanged;

        public event BeforeDragHandler BeforeDrag;

        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        public event EventHandler DragCompleted;

        public event EventHandler<EntityDragEnterEventArgs> EntityDragEnter;

        public event EventHandler EntityDragLeave;

        public event EventHandler<EntityDragOverEventArgs> EntityDragOver;

        public event EventHandler<EntityDroppedEventArgs> EntityDropped;

        /// <summary>
        /// Raised on every mouse-up over a selectable row, before and regardless of double-click
        /// detection.
        /// </summary>
        public event EventHandler<EventArgs<Guid>> EntityItemClicked;

        /// <summary>
        /// Raised by OnIsEmptyGuidAllowedChanged whenever IsEmptyGuidAllowed changes value.
        /// </summary>
        public event EventHandler IsEmptyGuidAllowedChnaged;

        public event EventHandler<ItemDoubleClickEventArgs> ItemDoubleClick;

        /// <summary>
        /// Occurs before a configuration popup is opened.
        /// </summary>
        public event EventHandler PopupOpened;

        /// <summary>
        /// Raised from the SelectedEntity coerce callback; setting Cancel makes the browser
        /// reselect the last accepted item and keep the current SelectedEntity.
        /// </summary>
        public event EventHandler<CancelEventArgs> PreviewSelectionChanged;

        /// <summary>
        /// Handlers are attached straight to the presenter's event, so they follow the presenter's
        /// lifetime rather than this control's.
        /// </summary>
        public event EventHandler QueryCompleted
        {
            add { m_presenter.QueryCompleted += value; }
            remove { m_presenter.QueryCompleted -= value; }
        }

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised by ClearValue every time it runs, including when IsEmptyGuidAllowed is false and
        /// nothing was cleared.
        /// </summary>
        public event EventHandler SelectionCleared;

        public event EventHandler ShowPartitionsChanged;

        /// <summary>
        /// Raised just before a camera row's map selection starts, so a host such as a popup can
        /// close itself first.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// Forwarded from the advanced search dialog after the browser has applied its own state
        /// restrictions to the query.
        /// </summary>
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeSearchQueryLaunched;

        /// <summary>
        /// Forwarded from the advanced search dialog before the provider filters the results
        /// itself.
        /// </summary>
        public event EventHandler<EntityQueryCompletedEventArgs> FilterSearchResults;

        /// <summary>
        /// Read once when the type is first used, so a later change to the touch setting does not
        /// affect existing or new browsers.
        /// </summary>
        private static readonly bool s_isTouchEnabled = ((UiApplicationConfigurationBase)SecuritySuite.Settings).Presentation.UseTouchOptimization;

        /// <summary>
        /// Set from isUserAction on every Refresh and reset after any presenter error, so the
        /// too-many-results message box appears only for refreshes the user asked for.
        /// </summary>
        private bool m_isManualRefresh;

        /// <summary>
        /// Builds SupportCamerasEntityTypes once for all instances.
        /// </summary>
        static EntityBrowser()
        {
            SupportCamerasEntityTypes.AddRange(GlobalTypes.SupportCamerasEntityTypes);
            // Device is added restricted to a single subtype, so the set matches devices of the
            // Mailbox subtype only.
            SupportCamerasEntityTypes.Add(EntityType.Device, new byte[] { (byte)DeviceType.Mailbox });
        }

        /// <summary>
        /// Passed to the advanced search dialog as its multiple-selection setting.
        /// </summary>
        public bool AdvanceSearchAllowMultipleSelection { get; set; }

        public bool AllowSharedEntities
        {
            get { return m_presenter.AllowSharedEntities; }
            set { m_presenter.AllowSharedEntities = value; }
        }

        public bool AllowSynchronizedEntities
        {
            get { return m_presenter.AllowSynchronizedEntities; }
            set { m_presenter.AllowSynchronizedEntities = value; }
        }

        public bool AreAnimationsActive
        {
            get { return (bool)GetValue(AreAnimationsActiveProperty); }
            set { SetValue(AreAnimationsActiveProperty, value); }
        }

        public bool AreFederatedEntitiesShown
        {
            get { return (bool)GetValue(AreFederatedEntitiesShownProperty); }
            set { SetValue(AreFederatedEntitiesShownProperty, value); }
        }

        public bool AreOfflineEntitiesShown
        {
            get { return (bool)GetValue(AreOfflineEntitiesShownProperty); }
            set { SetValue(AreOfflineEntitiesShownProperty, value); }
        }

        /// <summary>
        /// Gates automatic refreshes: Initialize refreshes only when true, OnViewTypeChanged clears
        /// the presenter only when true, and log-on refreshes when true or after a first refresh.
        /// </summary>
        public bool AutoUpdate { get; set; }

        public bool CanConfigure
        {
            get { return (bool)GetValue(CanConfigureProperty); }
            set { SetValue(CanConfigureProperty, value); }
        }

        public bool CanFilterOfflineEntities
        {
            get { return (bool)GetValue(CanFilterOfflineEntitiesProperty); }
            private set { SetValue(CanFilterOfflineEntitiesProperty, value); }
        }

        /// <summary>
        /// When true the clear-filter button stays hidden even while a filter is active.
        /// </summary>
        public bool CannotCancelFilter { get; set; }

        /// <summary>
        /// Renaming needs a proxy that is logged on and one more proxy flag read here to be false;
        /// IsEditable is coerced to false and F2 does nothing otherwise.
        /// </summary>
        private bool CanRenameEntities
        {
            get
            {
                return Proxy != null && Proxy.Login.IsLoggedOn && !Proxy.ObfuscateEntityNames;
            }
        }

        public IEntityBrowserMenuProvider ContextMenuProvider
        {
            get
            {
                return (IEntityBrowserMenuProvider)GetValue(ContextMenuProviderProperty);
            }
            set
            {
                SetValue(ContextMenuProviderProperty, value);
            }
        }

        /// <summary>
        /// Guids of the selected rows that are selectable, rebuilt by the selection-changed
        /// handler; it can hold a single Guid.Empty when every picked row was non-selectable.
        /// </summary>
        private readonly List<Guid> m_selectedEntities = new List<Guid>();

        /// <summary>
        /// Created on first use and initialized with the current workspace, so delete commands need
        /// Initialize to have run; an update failure triggers a refresh.
        /// </summary>
        private EntityDeleter Deleter
        {
            get
            {
                if (m_entityDeleter == null)
                {
                    m_entityDeleter = new EntityDeleter();
                    m_entityDeleter.Initialize(Workspace);
                    m_entityDeleter.ProxyEntityUpdateFailed += OnDeleterUpdateFailed;
                }
                return m_entityDeleter;
            }
        }

        public bool DisplayDebugInfo
        {
            get { return (bool)GetValue(DisplayDebugInfoProperty); }
            private set { SetValue(DisplayDebugInfoProperty, value); }
        }

        public bool DisplayGuid
        {
            get { return (bool)GetValue(DisplayGuidPropertyKey.DependencyProperty); }
            private set { SetValue(DisplayGuidPropertyKey, value); }
        }

        /// <summary>
        /// Counts every row the list box shows, so the number can differ from the count of distinct
        /// entities when one entity appears under several parents.
        /// </summary>
        public int EntityCount
        {
            get { return m_lvItems.Items.Count; }
        }

        public List<ExternalSystemType> EntityOwnerTypes
        {
            get
            {
                return Presenter.EntityOwnerTypes;
            }
            set
            {
                Presenter.EntityOwnerTypes = value;
            }
        }

        public IEntityTypeCollection EntityTypes
        {
            get { return m_presenter.EntityTypes; }
        }

        public ReadOnlyObservableCollection<Guid> ExcludedCheckedItems
        {
            get { return m_colExcludedCheckedItems; }
        }

        public List<Guid> ExcludedEntities
        {
            get
            {
                return Presenter.ExcludedEntities;
            }
            set
            {
                Presenter.ExcludedEntities = value;
            }
        }

        public DataTemplate ExtendedInfoDataTemplate
        {
            get { return Presenter.ExtendedInfoTemplate; }
        }

        public IList<Guid> HighlightedItems
        {
            get { return (IList<Guid>)GetValue(HighlightedItemsProperty); }
            set { SetValue(HighlightedItemsProperty, value); }
        }

        public bool IsAdvancedSearchAvailable
        {
            get { return (bool)GetValue(IsAdvancedSearchAvailableProperty); }
            set { SetValue(IsAdvancedSearchAvailableProperty, value); }
        }

        public bool IsAllowMultipleSelection
        {
            get { return (bool)GetValue(IsAllowMultipleSelectionProperty); }
            set { SetValue(IsAllowMultipleSelectionProperty, value); }
        }

        /// <summary>
        /// Stored in the presenter; the clear-filter button sets it to true around ClearFilter and
        /// Refresh and then restores the previous value.
        /// </summary>
        public bool IsClearingFilter
        {
            get { return m_presenter.IsClearingFilter; }
            private set { m_presenter.IsClearingFilter = value; }
        }

        public bool IsCustomFilterEnabled
        {
            get { return (bool)GetValue(IsCustomFilterEnabledProperty); }
            set { SetValue(IsCustomFilterEnabledProperty, value); }
        }

        public bool IsDeleteAllowed
        {
            get { return (bool)GetValue(IsDeleteAllowedProperty); }
            set { SetValue(IsDeleteAllowedProperty, value); }
        }

        /// <summary>
        /// Set at the end of Dispose; the refresh-completion and login handlers check it to skip
        /// work on a disposed browser.
        /// </summary>
        public bool IsDisposed { get; private set; }

        public bool IsDragAllowed
        {
            get { return (bool)GetValue(IsDragAllowedProperty); }
            set { SetValue(IsDragAllowedProperty, value); }
        }

        public bool IsDropAllowed
        {
            get { return (bool)GetValue(IsDropAllowedProperty); }
            set { SetValue(IsDropAllowedProperty, value); }
        }

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public bool IsEmptyGuidAllowed
        {
            get { return (bool)GetValue(IsEmptyGuidAllowedProperty); }
            set { SetValue(IsEmptyGuidAllowedProperty, value); }
        }

        public bool IsFiltered
        {
            get { return (bool)GetValue(IsFilteredProperty); }
            private set { SetValue(IsFilteredProperty, value); }
        }

        /// <summary>
        ///     Get if the current view is an hierarchical view.
        /// </summary>
        public bool IsHierarchical
        {
            get { return (bool)GetValue(IsHierarchicalPropertyKey.DependencyProperty); }
            private set { SetValue(IsHierarchicalPropertyKey, value); }
        }

        internal bool IsInsideCombo { get; set; }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool IsSearchAllowed
        {
            get { return (bool)GetValue(IsSearchAllowedProperty); }
            set { SetValue(IsSearchAllowedProperty, value); }
        }

        /// <summary>
        /// When true, Initialize ends by posting focus to the text filter box.
        /// </summary>
        public bool IsSearchFocused { get; set; }

        public bool IsTimedOut
        {
            get { return (bool)GetValue(IsTimedOutProperty); }
            private set { SetValue(IsTimedOutProperty, value); }
        }

        public bool IsTouchEnabled
        {
            get { return s_isTouchEnabled; }
        }

        /// <summary>
        /// Becomes true after the first refresh completes, which lets a later log-on trigger a
        /// refresh even when AutoUpdate is false.
        /// </summary>
        public bool Refreshed { get; private set; }

        public bool RequiresExpansion
        {
            // True only for a logical view, or a subclass of it, that also shows check boxes.
            get { return (ViewType == typeof(EntityBrowserLogicalView) || ViewType.IsSubclassOf(typeof(EntityBrowserLogicalView))) && IsCheckable; }
        }

        public List<Guid> RoleTypes
        {
            get
            {
                return Presenter.RoleTypes;
            }
            set
            {
                Presenter.RoleTypes = value;
            }
        }

        public List<Guid> CustomEntityTypes
        {
            get
            {
                return Presenter.CustomEntityTypes;
            }
            set
            {
                Presenter.CustomEntityTypes = value;
            }
        }

        public IEntityTypeCollection SearchableEntityTypes { get; set; }

        public SearchProviderBase SearchProvider { get; set; }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextPropertyKey.DependencyProperty); }
            private set { SetValue(SearchTextPropertyKey, value); }
        }

        public bool ShowInTileOnDoubleClick
        {
            get { return (bool)GetValue(ShowInTileOnDoubleClickProperty); }
            set { SetValue(ShowInTileOnDoubleClickProperty, value); }
        }

        public ObservableCollection<byte> SelectableEntitySubTypes
        {
            get { return m_presenter.SelectableEntitySubTypes; }
        }

        public ObservableCollection<EntityType> SelectableEntityTypes
        {
            get { return m_presenter.SelectableEntityTypes; }
        }

        public IList<Guid> SelectedEntities
        {
            get
            {
                return m_selectedEntities;
            }
            // Switches to the flat view and lists exactly the given guids; a null value clears the
            // explicit list, which Reset relies on.
            set
            {
                try
                {
                    // Presenter events are suspended while the view, data source and refresh are
                    // set up, and released in the finally block even if a step throws.
                    m_presenter.SuspendEvents = true;
                    m_presenter.ViewType = typeof(EntityBrowserFlatView);
                    CanFilterOfflineEntities = m_presenter.CanFilterOfflineEntities;
                    m_presenter.DataSource = value;
                    Refresh();
                }
                finally
                {
                    m_presenter.SuspendEvents = false;
                }

                // With exactly one item and a multiple-selection mode, that single item is
                // selected straight away.
                if (m_presenter.Items.Count() == 1 && SelectionMode != System.Windows.Controls.SelectionMode.Single)
                {
                    m_lvItems.SelectAll();
                }
            }
        }

        public Guid SelectedEntity
        {
            get { return (Guid)GetValue(SelectedEntityProperty); }
            protected set
            {
                SetValue(SelectedEntityProperty, value);
            }
        }

        /// <summary>
        /// Reports only the first selected row as a guid and partition pair, or null with nothing
        /// selected.
        /// </summary>
        public BrowserItemContext SelectedEntityContext
        {
            get
            {
                BrowserItem item = null;
                if (m_lvItems.SelectedItems.Count > 0)
                {
                    item = m_lvItems.SelectedItems[0] as BrowserItem;
                }

                return item != null ? new BrowserItemContext(item.Guid, item.SpecificPartition) : null;
            }
        }

        /// <summary>
        /// Returns a new list each call, so callers can modify it without affecting the list box
        /// selection.
        /// </summary>
        public override IList<BrowserItem> SelectedEntityItems
        {
            get
            {
                List<BrowserItem> result = new List<BrowserItem>();
                foreach (BrowserItem item in m_lvItems.SelectedItems)
                {
                    result.Add(item);
                }

                return result;
            }
        }

        /// <summary>
        /// Forwards to the list box; SelectEntityInternal and the SelectedEntities setter behave
        /// differently in single mode.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get { return m_lvItems.SelectionMode; }
            set { m_lvItems.SelectionMode = value; }
        }

        /// <summary>
        /// Sorting of the entities in the view.
        /// </summary>
        public EntityBrowserSorting Sorting
        {
            get { return (EntityBrowserSorting)GetValue(SortingProperty); }
            set { SetValue(SortingProperty, value); }
        }

        /// <summary>
        /// When false, AutoDetermineMode falls back to the virtual view instead of the cardholder,
        /// user or logical views.
        /// </summary>
        public bool SupportsHierarchicalViews { get; set; }

        public override Type ViewType
        {
            get { return (Type)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        /// <summary>
        /// When true, a detected double-click also calls the item's OnDoubleClick before
        /// ItemDoubleClick is raised.
        /// </summary>
        public bool IsItemsDoubleClickAllowed { get; set; }

        /// <summary>
        /// False only while the browser sets the list box selection itself, so listeners can tell
        /// programmatic changes from user ones.
        /// </summary>
        public bool IsUserSelectionChanged { get; private set; }

        public bool ShowPartitions
        {
            get { return (bool)GetValue(ShowPartitionsProperty); }
            set { SetValue(ShowPartitionsProperty, value); }
        }

        public bool CanShowPartitions
        {
            get { return (bool)GetValue(CanShowPartitionsProperty); }
            set { SetValue(CanShowPartitionsProperty, value); }
        }

        public bool CanShowMap
        {
            get { return (bool)GetValue(CanShowMapProperty); }
            set { SetValue(CanShowMapProperty, value); }
        }

        /// <summary>
        /// When true, every selection change scrolls the newly selected row into view.
        /// </summary>
        public bool ShouldScrollIntoView { get; set; }

        /// <summary>
        ///     Adding a UI command for performing add, delete operations.
        /// </summary>
        public static RoutedCommand AddCommand = new RoutedCommand("Add", typeof(EntityBrowser));

        /// <summary>
        /// Bound in XAML to OnDeleteCanExecute and OnDeleteExecuted; the command parameter must be
        /// the BrowserItem to delete.
        /// </summary>
        public static RoutedCommand DeleteCommand = new RoutedCommand("Delete", typeof(EntityBrowser));

        /// <summary>
        /// Bound in XAML to OnEditCanExecute and OnEditExecuted; the command parameter must be the
        /// BrowserItem to configure.
        /// </summary>
        public static RoutedCommand EditCommand = new RoutedCommand("Edit", typeof(EntityBrowser));

        /// <summary>
        /// Forwards coercion to the instance so selection can be vetoed or cleared; non-Guid values
        /// pass through unchanged.
        /// </summary>
        private static object OnPropertySelectedEntityCoerceValue(DependencyObject d, object baseValue)
        {
            var that = d as EntityBrowser;
            if (that != null && baseValue is Guid)
                return that.OnSelectedEntityCoerceValue((Guid)baseValue);
            return baseValue;
        }

        /// <summary>
        /// Drives dragging from and dropping onto the list box; created disabled and enabled only
        /// by OnIsDragAllowedChanged.
        /// </summary>
        private ListBoxDragDropManager<BrowserItem> m_dragDropManager;

        /// <summary>
        /// Single-shot 500 ms timer created on first use; its tick starts a rename if the same row
        /// is still the only selection.
        /// </summary>
        private DispatcherTimer m_editClickTimer;

        private EntityDeleter m_entityDeleter;

        /// <summary>
        /// Set while the browser changes the list box selection itself, so the selection-changed
        /// handler ignores those changes.
        /// </summary>
        private bool m_ignoreListBoxSelectionChangedEvent;

        /// <summary>
        /// True only while ShowPartitionsChanged is being raised, so rows removed by the partition
        /// switch keep the selection instead of clearing it.
        /// </summary>
        private bool m_isChangingPartitionDisplay;

        /// <summary>
        /// Stores the information about which item and how many times it has been clicked on, for double click detection.
        /// Need to store this information regardless of the current text in the editable text box
        /// </summary>
        private KeyValuePair<BrowserItem, int> m_itemClickCount;

        /// <summary>
        /// Last row accepted as the selection; restored when PreviewSelectionChanged cancels and
        /// required by the slow-click rename gesture.
        /// </summary>
        private BrowserItem m_lastSelectItem;

        /// <summary>
        /// Name captured when edit mode starts; the edit box is filled with it and an unchanged
        /// text ends editing without saving.
        /// </summary>
        private string m_renamedEntityPreviousName;

        /// <summary>
        /// Row armed for a slow-click rename; cleared when keyboard focus leaves the browser or a
        /// double-click is detected.
        /// </summary>
        private BrowserItem m_renameItem;

        /// <summary>
        /// Set when a rename was asked for before its row could be selected; SelectEntity or the
        /// ensure-visible callback enters edit mode once the row is selected.
        /// </summary>
        private bool m_renameSelectedEntityRequested;

        /// <summary>
        /// Set by SelectFirstEntity when no selectable row exists yet, so the next completed query
        /// selects the first one.
        /// </summary>
        private bool m_selectFirstEntity;

        /// <summary>
        /// Constructor, creates and initializes the entity browser.
        /// </summary>
        public EntityBrowser()
        {
            this.InitializeComponent();
            // Registers the name ctl so the XAML bindings that use ElementName=ctl resolve against
            // this control.
            this.RegisterName("ctl", this);

            AutoUpdate = false;
            // These setters run before the drag-drop manager is created, so their change callbacks
            // meet a null manager and only update AllowDrop.
            IsCheckable = false;
            IsDragAllowed = false;
            IsDropAllowed = false;
            IsSearchAllowed = true;
            IsSearchFocused = true;
            IsUserSelectionChanged = true;
            AdvanceSearchAllowMultipleSelection = true;
            AreFederatedEntitiesShown = true;
            SupportsHierarchicalViews = true;

            ContextMenuProvider = new EntityBrowserDefaultMenuProvider();

            // The list box shows the presenter's Items one-way; the browser changes rows only
            // through the presenter.
            var binding = new Binding();
            binding.Source = m_presenter;
            binding.Path = new PropertyPath(EntityBrowserPresenter.ItemsProperty.Name);
            binding.Mode = BindingMode.OneWay;
            m_lvItems.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, binding);

            // The visual-options context menu binds against this control, and the map visibility
            // converter is given this instance.
            var contextMenu = Resources["ContextMenuVisualOptions"] as System.Windows.Controls.ContextMenu; if (contextMenu != null) { contextMenu.DataContext = this; }
            var isMapToVisibilityConverter = Resources["IsMapToVisibilityConverter"] as IsMapToVisibilityConverter; if (isMapToVisibilityConverter != null) { isMapToVisibilityConverter.Initialize(this); }

            // The wrapper is built once here over the presenter's collection, so it must come
            // after the presenter exists.
            m_colExcludedCheckedItems = new ReadOnlyObservableCollection<Guid>(m_presenter.ExcludedCheckedItems);
            SubscribePresenter();

            // The manager is disabled here regardless of IsDragAllowed's value; setting
            // IsDragAllowed later enables it through OnIsDragAllowedChanged.
            m_dragDropManager = new ListBoxDragDropManager<BrowserItem>(m_lvItems);
            m_dragDropManager.Enabled = false;
            m_dragDropManager.ShowDragAdorner = true;
            SubscribeDragDropManager();

            InitializeConverters();

            Lantedor.Diagnostics.MemoryProfiler.AddInstance(this);
        }

        /// <summary>
        /// Releases subscriptions and owned objects in order: proxy, deleter, list box, presenter,
        /// command bindings, drag-drop manager, then content and resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Proxy handlers are removed before Proxy is nulled, since UnsubscribeProxy does
                // nothing once Proxy is null.
                UnsubscribeProxy();
                Proxy = null;

                if (m_entityDeleter != null)
                {
                    m_entityDeleter.ProxyEntityUpdateFailed -= OnDeleterUpdateFailed;
                    m_entityDeleter.Dispose();
                    m_entityDeleter = null;
                }

                if (m_lvItems != null)
                {
                    m_lvItems.Dispose();
                    m_lvItems = null;
                }

                // Presenter handlers are removed before disposal so no presenter event reaches a
                // half-disposed browser.
                if (m_presenter != null)
                {
                    UnsubscribePresenter();
                    m_presenter.Dispose();
                    m_presenter = null;
                }

                CommandBindings.Clear();

                if (m_dragDropManager != null)
                {
                    UnsubscribeDragDropManager();
                    m_dragDropManager.Dispose();
                    m_dragDropManager = null;
                }

                // Content and resources are released so templates and converters holding this
                // control are dropped with it.
                Content = null;
                Resources.Clear();
                Resources = null;
            }

            // Set on both the disposing and finalizer paths, so handlers that check it stop
            // working either way.
            IsDisposed = true;
        }

        /// <summary>
        ///     Finalizer, makes sure the control is disposed.
        /// </summary>
        ~EntityBrowser()
        {
            // The finalizer releases only the base class's unmanaged part and removes the instance
            // from the memory profiler.
            Dispose(false);
            Lantedor.Diagnostics.MemoryProfiler.RemoveInstance(this);
        }

        #region Static methods

        /// <summary>
        /// Each static callback casts the sender and forwards to an instance method; a sender of
        /// another type is ignored.
        /// </summary>
        private static void OnPropertyAreFederatedEntitiesShownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnAreFederatedEntitiesShownChanged();
            }
        }

        private static void OnPropertyAreOfflineEntitiesShownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnAreOfflineEntitiesShownChanged();
            }
        }

        private static void OnPropertyCanShowPartitionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as EntityBrowser;
            if (that != null)
            {
                that.OnCanShowPartitionsChanged();
            }
        }

        private static void OnPropertyHighlightedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as EntityBrowser;
            if (that != null)
            {
                that.OnHighlightedItemsChanged();
            }
        }

        /// <summary>
        /// Keeps the drag-drop manager's multiple-selection setting equal to the property after
        /// each change.
        /// </summary>
        private static void OnPropertyIsAllowMultipleSelectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var that = sender as EntityBrowser;
            if (that != null)
                that.m_dragDropManager.AllowsMultipleSelection = that.IsAllowMultipleSelection;
        }

        private static void OnPropertyIsDragAllowedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnIsDragAllowedChanged();
            }
        }

        private static void OnPropertyIsDropAllowedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnIsDropAllowedChanged();
            }
        }

        private static void OnPropertyIsEditableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnIsEditableChanged();
            }
        }

        /// <summary>
        /// Forwards coercion only for bool values; IsEditable can never be coerced to true, only
        /// kept or lowered.
        /// </summary>
        private static object OnPropertyIsEditableCoerceValue(DependencyObject d, object baseValue)
        {
            var that = d as EntityBrowser;
            if (that != null && baseValue is bool)
            {
                return that.OnIsEditableCoerceValue((bool)baseValue);
            }
            return baseValue;
        }

        private static void OnPropertyIsEmptyGuidAllowedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EntityBrowser that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnIsEmptyGuidAllowedChanged();
            }
        }

        private static void OnPropertyIsReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EntityBrowser that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnIsReadOnlyChanged();
            }
        }

        private static void OnPropertySelectedEntityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EntityBrowser that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnSelectedEntityChanged();
            }
        }

        private static void OnPropertyShowParititionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as EntityBrowser;
            if (that != null)
            {
                that.OnShowPartitionsChanged();
            }
        }

        private static void OnPropertySortingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var that = sender as EntityBrowser;
            if (that != null)
            {
                that.OnSortingChanged();
            }
        }

        private static void OnPropertyViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = d as EntityBrowser;
            if (that != null)
            {
                that.OnViewTypeChanged();
            }
        }

        #endregion

        #region Private / Protected Methods

        /// <summary>
        /// The event fires first, then the presenter gets the new value and re-filters the current
        /// view without running a query.
        /// </summary>
        protected void OnAreFederatedEntitiesShownChanged()
        {
            if (AreFederatedEntitiesShownChanged != null)
            {
                AreFederatedEntitiesShownChanged(this, EventArgs.Empty);
            }

            m_presenter.AreFederatedEntitiesShown = AreFederatedEntitiesShown;
            m_presenter.RefreshView();
        }

        /// <summary>
        /// Same order as the federated case: notify, copy the flag into the presenter, then
        /// re-filter the view.
        /// </summary>
        protected void OnAreOfflineEntitiesShownChanged()
        {
            if (AreOfflineEntitiesShownChanged != null)
            {
                AreOfflineEntitiesShownChanged(this, EventArgs.Empty);
            }

            m_presenter.AreOfflineEntitiesShown = AreOfflineEntitiesShown;
            m_presenter.RefreshView();
        }

        protected void OnCanShowPartitionsChanged()
        {
            UpdateFilterButtons();
        }

        /// <summary>
        /// The drag adorner follows IsDropAllowed, so a browser that drags but refuses drops shows
        /// no adorner.
        /// </summary>
        protected void OnIsDragAllowedChanged()
        {
            if (m_dragDropManager != null)
            {
                m_dragDropManager.Enabled = IsDragAllowed;
                m_dragDropManager.ShowDragAdorner = IsDropAllowed;
            }
        }

        /// <summary>
        /// AllowDrop lets WPF route drag events to this control; the manager is null during
        /// construction.
        /// </summary>
        protected void OnIsDropAllowedChanged()
        {
            AllowDrop = IsDropAllowed;

            if (m_dragDropManager != null)
            {
                m_dragDropManager.ShowDragAdorner = IsDropAllowed;
            }
        }

        /// <summary>
        /// Losing keyboard focus disarms a pending slow-click rename, so a later timer tick will
        /// not start editing.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if ((bool)e.NewValue == false)
            {
                m_renameItem = null;
            }
        }

        /// <summary>
        /// The key flags are recomputed on every key press, so pressing any other key while
        /// Ctrl+Shift+G is held turns the GUID display off again.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // True only when exactly Ctrl and Shift are held; adding Alt makes it false.
            bool modifiersPress = e.KeyboardDevice.Modifiers == (ModifierKeys.Shift | ModifierKeys.Control);
            DisplayGuid = modifiersPress && e.Key == Key.G;
            DisplayDebugInfo = modifiersPress && e.Key == Key.D;

            // F4 is consumed even when partitions cannot be shown, so it never reaches other
            // handlers.
            if (e.Key == Key.F4)
            {
                if (CanShowPartitions)
                {
                    ShowPartitions = !ShowPartitions;
                }

                e.Handled = true;
            }

            // Ctrl+Shift+E expands every row through the presenter.
            if (modifiersPress && e.Key == Key.E)
            {
                m_presenter.ExpandAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Any key release clears both display flags, so the GUID and debug views last only while
        /// the key is down.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            DisplayGuid = false;
            DisplayDebugInfo = false;
        }

        /// <summary>
        /// Clicking an empty area takes keyboard focus so the key shortcuts above work; the event
        /// is marked handled.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (Focusable)
            {
                Keyboard.Focus(this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaves any active rename before notifying listeners, so subscribers never see a row
        /// still in edit mode.
        /// </summary>
        protected void OnSelectionChanged()
        {
            if (Presenter != null && Presenter.IsInEditMode)
            {
                SetSelectedItemEditMode(false);
            }

            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Turning the flag on lists exactly the checked guids; turning it off clears the filter
        /// and runs a full refresh.
        /// </summary>
        protected override void OnShowOnlyCheckedEntitiesChanged()
        {
            base.OnShowOnlyCheckedEntitiesChanged();
            if (ShowOnlyCheckedEntities)
            {
                InsertEntities(CheckedItems);
            }
            else
            {
                ClearFilter();
                Refresh();
            }
        }

        /// <summary>
        /// A hierarchical provider forces the flag to false, since the checked-only list replaces
        /// the tree with a flat list.
        /// </summary>
        protected override bool OnShowOnlyCheckedEntitiesCoerceValue(bool newValue)
        {
            if (m_presenter != null && m_presenter.Provider != null && m_presenter.Provider.IsHierarchical)
            {
                return false;
            }
            else
            {
                return newValue;
            }
        }

        /// <summary>
        /// The flag lets the selection handler treat rows removed during the partition switch as a
        /// type change rather than a user deselection.
        /// </summary>
        protected void OnShowPartitionsChanged()
        {
            m_isChangingPartitionDisplay = true;
            if (ShowPartitionsChanged != null)
            {
                ShowPartitionsChanged(this, EventArgs.Empty);
            }

            m_isChangingPartitionDisplay = false;
        }

        protected void OnSortingChanged()
        {
            m_presenter.Sorting = Sorting;
        }

        /// <summary>
        /// Pushes the view into the presenter, updates offline-filter availability and re-hosts the
        /// expansion area before clearing the filter.
        /// </summary>
        private void OnViewTypeChanged()
        {
            m_presenter.ViewType = ViewType;
            CanFilterOfflineEntities = m_presenter.CanFilterOfflineEntities;
            // Setting null first makes the presenter re-host the expansion site even when the new
            // view returns the same object.
            m_gridExpansion.Content = null;
            m_gridExpansion.Content = m_presenter.ExpansionSite;
            ClearFilter();

            // The presenter is cleared only when events are not suspended, AutoUpdate is on, the
            // presenter is initialized and a view type is set.
            if (m_presenter.SuspendEvents || !AutoUpdate)
            {
                return;
            }

            if (!m_presenter.IsInitialized)
            {
                return;
            }

            if (ViewType != null)
            {
                m_presenter.Clear();
            }
        }

        /// <summary>
        /// Adding needs configuration rights, a workspace and exactly one selectable entity type,
        /// because the popup is opened for that single type.
        /// </summary>
        private void OnAddCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (!CanConfigure || Workspace == null || SelectableEntityTypes.Count != 1)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = Workspace.Privileges.IsEntityCreationEnabled(SelectableEntityTypes.FirstOrDefault());
            }
        }

        /// <summary>
        /// The popup's Closed handler selects the newly created entity; PopupOpened lets a host
        /// react before the popup appears.
        /// </summary>
        private void OnAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (PopupOpened != null) { PopupOpened(this, new EventArgs()); }

            ConfigurationPopup popup = new ConfigurationPopup();
            popup.Initialize(Workspace, SelectableEntityTypes.FirstOrDefault());
            popup.Closed += OnEntityCreationCompleted;
            popup.Show();
            e.Handled = true;
        }

        /// <summary>
        /// Clicking the refresh border counts as a user action, so a too-many-results message can
        /// appear.
        /// </summary>
        private void OnBorderRefreshMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Refresh(true, true);
        }

        /// <summary>
        /// The row's progress control is assigned only when the placeholder becomes visible, so
        /// rows that never expand do not host one.
        /// </summary>
        private void OnBrowserItemExpandProgressVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ContentControl owner = sender as ContentControl;
            if (owner != null)
            {
                if (owner.Visibility == Visibility.Visible)
                {
                    BrowserItem item = owner.Tag as BrowserItem;
                    if (item != null)
                    {
                        owner.Content = item.ExpandingProgressCtl;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for mouse down on an item in the list view control.
        /// This is where we detect whether we are to put the item into edit state.
        /// </summary>
        /// <param name="sender">The event sender, which can be the name or description textblock</param>
        /// <param name="e">The event arguments, for getting the modifier keys.</param>
        private void OnBrowserItemMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Records the row and WPF's ClickCount on every left press; OnBrowserItemMouseUp
            // treats a count of 2 on the same row as a double-click.
            FrameworkElement element = (FrameworkElement)sender;
            var target = element.DataContext;
            BrowserItem item = target as BrowserItem;

            if (item == null)
            {
                m_itemClickCount = new KeyValuePair<BrowserItem, int>(null, 0);
                return;
            }

            m_itemClickCount = new KeyValuePair<BrowserItem, int>(item, e.ClickCount);
        }

        /// <summary>
        /// Right-clicks on non-selectable rows are swallowed and reset the click record, so they
        /// neither select the row nor count toward a double-click.
        /// </summary>
        private void OnBrowserItemMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            var target = element.DataContext;
            BrowserItem item = target as BrowserItem;

            if (item == null)
            {
                m_itemClickCount = new KeyValuePair<BrowserItem, int>(null, 0);
                return;
            }

            if (item.IsSelectable == true)
            {
                m_itemClickCount = new KeyValuePair<BrowserItem, int>(item, e.ClickCount);
            }
            else
            {
                e.Handled = true;
                m_itemClickCount = new KeyValuePair<BrowserItem, int>(null, 0);
            }
        }

        /// <summary>
        /// Event handler for mouse up on an item in the list view control.
        /// This is where double click detection happens.
        /// </summary>
        /// <param name="sender">The event sender, which can be the name or description textblock</param>
        /// <param name="e">The event arguments.</param>
        private void OnBrowserItemMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mouse-up completes double-click handling; because MouseUp fires for any button, the
            // check compares only the recorded row and count.
            FrameworkElement element = (FrameworkElement)sender;
            var target = element.DataContext;
            BrowserItem item = target as BrowserItem;

            if (item != null)
            {
                if (item.IsSelectable == true)
                {
                    if (EntityItemClicked != null) { EntityItemClicked(this, new EventArgs<Guid>(item.Guid)); }

                    // A third rapid click reports ClickCount 3, so only an exact double-click on
                    // the same row continues past here.
                    if (m_itemClickCount.Key != item || m_itemClickCount.Value != 2)
                    {
                        return;
                    }
                    // A double-click disarms the slow-click rename so the pending timer does not
                    // open the edit box.
                    m_renameItem = null;

                    if (IsItemsDoubleClickAllowed)
                    {
                        item.OnDoubleClick();
                    }

                    // The browser already handle the double for these items, raise a global event if anyone wants to know
                    ItemDoubleClickEventArgs doubleClickArgs = new ItemDoubleClickEventArgs(item);
                    // Subscribers get the first chance; only when none sets Handled does the
                    // browser try the tile and then the item.
                    ItemDoubleClick?.Invoke(this, doubleClickArgs);
                    var handled = doubleClickArgs.Handled;
                    if (!handled)
                    {
                        // The tile route builds content for the entity and executes DisplayContent
                        // only when the command manager reports it can run.
                        if (Workspace != null && ShowInTileOnDoubleClick)
                        {
                            ITileContentBuilderService tileContentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                            if (tileContentBuilderService != null)
                            {
                                IContent content = tileContentBuilderService.Build(item.Guid);
                                if (content != null)
                                {
                                    EvaluateCommandEventArgs args = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.DisplayContent, content);
                                    if (args.CanExecute)
                                    {
                                        Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DisplayContent, content);
                                        handled = true;
                                    }
                                }
                            }
                        }

                        // When no tile could be shown, the item's own HandleDoubleClick decides,
                        // and its result marks the mouse event handled.
                        if (!handled)
                        {
                            handled = item.HandleDoubleClick();
                        }
                    }

                    e.Handled = handled;
                }
                else
                {
                    // Non-selectable rows always swallow the mouse-up but still run their own
                    // double-click behaviour on an exact double-click.
                    e.Handled = true;
                    
                    if (m_itemClickCount.Key != item || m_itemClickCount.Value != 2)
                    {
                        return;
                    }

                    // Disable entity for selection but allowed custom behaviour
                    item.HandleDoubleClick();
                }
            }
        }

        /// <summary>
        /// Builds the advanced search dialog from the browser's type, role, owner and exclusion
        /// settings, and on OK lists the chosen guids as the data source.
        /// </summary>
        private void OnButtonAdvancedSearchClick(object sender, RoutedEventArgs e)
        {
            using (SearchDlg dlg = new SearchDlg(Workspace))
            {
                // A hidden owner window passes ownership to its own owner; with no window at all,
                // the workspace's active monitor window owns the dialog.
                Window ownerWindow = Window.GetWindow(this);
                if (ownerWindow != null)
                {
                    if (ownerWindow.IsVisible == false)
                    {
                        dlg.Owner = ownerWindow.Owner;
                    }
                    else
                    {
                        dlg.Owner = ownerWindow;
                    }
                }
                else
                {
                    dlg.Owner = Workspace.ActiveMonitor.Window;
                }

                dlg.AllowsMultipleSelection = AdvanceSearchAllowMultipleSelection;
                if (SearchProvider != null)
                {
                    dlg.Presenter.Provider = SearchProvider;
                }

                // Explicit SearchableEntityTypes win; otherwise each queryable type is kept with
                // the subtypes requested in EntityTypes, or with no subtypes when none were
                // requested.
                EntityTypeCollection searchableEntityTypes = new EntityTypeCollection();

                if (SearchableEntityTypes != null)
                {
                    searchableEntityTypes = new EntityTypeCollection(SearchableEntityTypes);
                }
                else
                {
                    IList<EntityType> queryableEntityTypes = m_presenter.GetQueryableEntityTypes();
                    foreach (EntityType queryableEntityType in queryableEntityTypes)
                    {
                        if (EntityTypes != null && EntityTypes.Contains(queryableEntityType) && EntityTypes[queryableEntityType] != null)
                        {
                            searchableEntityTypes.Add(queryableEntityType, EntityTypes[queryableEntityType].ToArray());
                        }
                        else
                        {
                            searchableEntityTypes.Add(queryableEntityType, new List<byte>().ToArray());
                        }
                    }
                }

                // Areas are never offered in advanced search, and partitions only while
                // ShowPartitions is on.
                searchableEntityTypes.Remove(EntityType.Area);

                // Remove Partition if we dont handle it
                if (ShowPartitions == false)
                {
                    if (searchableEntityTypes.Contains(EntityType.Partition))
                    {
                        searchableEntityTypes.Remove(EntityType.Partition);
                    }
                }

                // When every custom entity type is allowed, the filter is narrowed to the custom
                // type descriptors the system currently defines.
                var entityTypeFilter = new EntityTypeDataFilterSet(searchableEntityTypes);
                if (entityTypeFilter.ContainsAll(EntityType.CustomEntity))
                {
                    var customEntityTypes = Proxy.EntityManager.SystemConfiguration
                                           .ListCustomEntityTypeDescriptors()
                                           .Select(d => d.Id)
                                           .ToArray();
                    entityTypeFilter.IntersectCustomTypeWith(customEntityTypes);
                }

                dlg.SetEntityTypeFilters(entityTypeFilter, true);
                if (ExcludedEntities != null && ExcludedEntities.Count > 0)
                {
                    dlg.SetExcludedItems(ExcludedEntities);
                }

                if (Presenter.RoleTypes != null)
                {
                    foreach (Guid roleType in Presenter.RoleTypes)
                    {
                        dlg.AddRoleType(roleType);
                    }
                }

                if (Presenter.EntityOwnerTypes != null)
                {
                    foreach (ExternalSystemType entityOwnerType in Presenter.EntityOwnerTypes)
                    {
                        dlg.AddEntityOwnerType(entityOwnerType);
                    }
                }

                // Both handlers are removed after the dialog closes, so this browser keeps
                // receiving query and result events only while the dialog is open.
                dlg.BeforeQueryLaunched += OnSearchQueryLaunching;
                dlg.FilterResults += OnFilterSearchResults;

                bool? dlgResult = dlg.ShowDialog();

                // A single result is selected and passed to the refresh as the selection to
                // restore; several results refresh with the current SelectedEntity as the
                // selection.
                if (dlgResult != null && dlgResult.Value == true && Presenter != null)
                {
                    Presenter.DataSource = dlg.SelectedGuidItems;

                    if (dlg.SelectedGuidItems.Count == 1)
                    {
                        SelectEntity(dlg.SelectedGuidItems[0]);
                        Refresh(true, dlg.SelectedGuidItems[0]);
                    }
                    else
                    {
                        Refresh();
                    }
                }

                dlg.BeforeQueryLaunched -= OnSearchQueryLaunching;
                dlg.FilterResults -= OnFilterSearchResults;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Both check buttons do nothing on a non-checkable browser but still mark the click
        /// handled.
        /// </summary>
        private void OnButtonCheckAllClick(object sender, RoutedEventArgs e)
        {
            if (IsCheckable)
            {
                m_presenter.CheckAll();
            }

            e.Handled = true;
        }

        /// <summary>
        /// The check box of a selected row checks or unchecks every selected row with it, as Space does.
        /// </summary>
        private void OnCheckboxClicked(object sender, RoutedEventArgs e)
        {
            var clickedItem = ((FrameworkElement)sender).DataContext as BrowserItem;
            if (IsCheckable && clickedItem != null && m_lvItems.SelectedItems.Contains(clickedItem))
            {
                foreach (BrowserItem item in SelectedEntityItems)
                {
                    item.IsChecked = clickedItem.IsChecked;
                }
            }
        }

        /// <summary>
        /// IsClearingFilter is true during the clear and refresh and then restored, so a nested
        /// clear keeps an outer true value.
        /// </summary>
        private void OnButtonClearFilterClick(object sender, RoutedEventArgs e)
        {
            bool isClearingFilter = IsClearingFilter;
            IsClearingFilter = true;
            ClearFilter();
            Refresh();
            IsClearingFilter = isClearingFilter;
        }

        private void OnButtonClearValue(object sender, RoutedEventArgs e)
        {
            ClearValue();
            e.Handled = true;
        }

        /// <summary>
        /// The toggle's IsChecked is bound one-way to IsExpanded, so toggling starts or collapses
        /// the expansion and the binding then follows the item's state.
        /// </summary>
        private void OnButtonExpanderChecked(object sender, RoutedEventArgs e)
        {
            FrameworkElement ctrl = sender as FrameworkElement;
            if (ctrl != null)
            {
                BrowserItem item = ctrl.Tag as BrowserItem;
                if (item != null)
                {
                    item.BeginExpand();
                }
            }
        }

        private void OnButtonExpanderMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void OnButtonExpanderUnchecked(object sender, RoutedEventArgs e)
        {
            FrameworkElement ctrl = sender as FrameworkElement;
            if (ctrl != null)
            {
                BrowserItem item = ctrl.Tag as BrowserItem;
                if (item != null)
                {
                    item.Collapse();
                }
            }
        }

        private void OnButtonSelectClick(object sender, EventArgs e)
        {
            DisplayContextMenu((System.Windows.Controls.Button)sender);
        }

        private void OnButtonTextSearchClick(object sender, RoutedEventArgs e)
        {
            ApplyTextFilter(m_tbFilter.Text);
        }

        private void OnButtonUncheckAllClick(object sender, RoutedEventArgs e)
        {
            if (IsCheckable)
            {
                m_presenter.UncheckAll();
            }

            e.Handled = true;
        }

        /// <summary>
        /// When the last check disappears and the presenter is not checking rows itself, the
        /// checked-only view is turned off.
        /// </summary>
        protected override void OnCheckedItemsChanged()
        {
            base.OnCheckedItemsChanged();
            if (!HasCheckedItems && !m_presenter.IsCheckingInternal)
            {
                ShowOnlyCheckedEntities = false;
            }
        }

        /// <summary>
        /// A fresh menu is built at the mouse point each time and opened only if the provider added
        /// at least one item.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            System.Windows.Controls.ContextMenu cm = new System.Windows.Controls.ContextMenu();

            cm.FlowDirection = TLanguage.CultureFlowDirection;
            cm.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            if (ContextMenuProvider != null)
            {
                ContextMenuProvider.AddMenuItems(cm.Items, SelectedEntities, this, m_presenter.SupportSorting, true);
            }
            if (cm.Items.Count > 0)
            {
                cm.IsOpen = true;
            }
        }

        /// <summary>
        /// CanExecute starts as false, so a parameter that is not a row with an entity keeps the
        /// command disabled.
        /// </summary>
        private void OnDeleteCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (!CanConfigure)
            {
                e.CanExecute = false;
                return;
            }

            var item = e.Parameter as BrowserItem;
            if (item == null || item.Entity == null)
                return;

            var entities = new List<EntityItem> { item };
            e.CanExecute = Deleter.CanDeleteEntities(entities, ShowPartitions);
        }

        /// <summary>
        /// A row whose entity is marked deleted afterwards also clears the browser's value, subject
        /// to IsEmptyGuidAllowed.
        /// </summary>
        private void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as BrowserItem;
            if (item == null || item.Entity == null)
                return;

            var entities = new List<EntityItem> { item };
            Deleter.DeleteEntities(entities, ShowPartitions);

            if (item.Entity.Deleted)
                ClearValue();
        }

        private void OnDeleterUpdateFailed(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// The adorner is a 128 by 128 image of the first dragged row's entity, built from the list
        /// of rows the manager passes as sender.
        /// </summary>
        private void OnDragDropBeforeCreateDragAdorner(object sender, EventArgs e)
        {
            if (sender != null)
            {
                List<BrowserItem> items = sender as List<BrowserItem>;
                if (items != null)
                {
                    ImageSource image = EntityImage.GetLargeImage(Proxy, items[0].Guid, true);

                    StackPanel adornerRoot = new StackPanel();

                    Image imageControl = new Image();
                    imageControl.Source = image;

                    adornerRoot.Children.Add(imageControl);
                    adornerRoot.Width = 128;
                    adornerRoot.Height = 128;
                    adornerRoot.RenderSize = new Size(128, 128);

                    m_dragDropManager.DragAdornerContent = adornerRoot;
                }
            }

        }

        /// <summary>
        /// The manager's arguments are wrapped for subscribers and the effects they choose are
        /// copied back, so subscribers decide whether the drop is allowed.
        /// </summary>
        private void OnDragDropManagerProcessDragEnter(object sender, ProcessDragEnterEventArgs<BrowserItem> e)
        {
            EntityDragEnterEventArgs eventArgs = new EntityDragEnterEventArgs(e);
            OnEntityDragEnter(eventArgs);

            e.Effects = eventArgs.Effects;
        }

        private void OnDragDropManagerProcessDragLeave(object sender, EventArgs e)
        {
            OnEntityDragLeave();
        }

        private void OnDragDropManagerProcessDragOver(object sender, ProcessDragOverEventArgs<BrowserItem> e)
        {
            EntityDragOverEventArgs eventArgs = new EntityDragOverEventArgs(e);
            OnEntityDragOver(eventArgs);

            e.Effects = eventArgs.Effects;
        }

        /// <summary>
        /// The drop starts with the manager's allowed effects; subscribers of EntityDropped decide
        /// what the drop does.
        /// </summary>
        private void OnDragDropManagerProcessDrop(object sender, ProcessDropEventArgs<BrowserItem> e)
        {
            EntityDroppedEventArgs eventArgs = new EntityDroppedEventArgs(e.DataItems, e.Destination, e.KeyStates);
            eventArgs.Effects = e.AllowedEffects;
            OnEntityDropped(eventArgs);
        }

        /// <summary>
        /// Editing needs configuration rights and, for a real row, configuration access on that
        /// entity for the logged-on user.
        /// </summary>
        private void OnEditCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (!CanConfigure)
            {
                e.CanExecute = false;
                return;
            }

            var item = e.Parameter as BrowserItem;
            if (item == null || item.Entity == null)
                return;

            e.CanExecute = Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Configuration, item.Guid);
        }

        /// <summary>
        /// Opens the configuration popup for the row's entity, after PopupOpened has been raised.
        /// </summary>
        private void OnEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as BrowserItem;
            if (item == null || item.Entity == null)
                return;

            if (PopupOpened != null) { PopupOpened(this, new EventArgs()); }

            ConfigurationPopup popup = new ConfigurationPopup();
            popup.Initialize(Workspace, item.Entity.Type, item.Entity);
            popup.Show();
            e.Handled = true;
        }

        /// <summary>
        /// Commits a rename from the edit box: the text becomes the selected entity's name, the
        /// directory is updated, and failures roll back and show an error.
        /// </summary>
        private void OnEndRenameEntity(object sender, System.Windows.RoutedEventArgs e)
        {
            // Ignore if we are not the renamed TextBox
            TextBox tb = sender as TextBox;
            if (tb == null || m_presenter == null)
            {
                return;
            }

            // The SetSelectedItemEditMode call in this condition also ends edit mode; an empty
            // text or the name captured at start just closes the edit box.
            if (!m_presenter.IsInEditMode || !SetSelectedItemEditMode(false) || tb.Text == string.Empty || tb.Text == m_renamedEntityPreviousName)
            {
                // not an actual name change or nothing to change, just exit the edit mode
                BrowserItem item = tb.DataContext as BrowserItem;
                if (item != null)
                {
                    item.IsInEditMode = false;
                }

                return;
            }

            // The selected row is renamed, not the box's own row, so the selection must not change
            // during editing.
            BrowserItem browserItem = m_lvItems.SelectedItem as BrowserItem;
            if (browserItem != null)
            {
                if (Proxy.Login.IsLoggedOn)
                {
                    IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(browserItem.Guid);
                    if (boEntity != null)
                    {
                        bool doRollback = false;
                        // SetEntityName returns false when the name is rejected or empty, which
                        // leads to a rollback of any pending changes.
                        if (SetEntityName(boEntity, tb.Text))
                        {
                            SystemError error;
                            // When the update fails with an error, the message names the entity
                            // the error points to if the proxy can resolve it.
                            bool updateResult = Proxy.EntityManager.UpdateDS(out error);
                            if (!updateResult && error != null)
                            {
                                IBOEntity entityError = null;
                                if (error.GuidParam != Guid.Empty)
                                {
                                    entityError = Proxy.EntityManager.GetEntity<IBOEntity>(error.GuidParam); //Try to add the name of the entity causing problems...
                                }

                                if (entityError == null)
                                {
                                    EmoMessageBox.Show(error.GetResourceMessage(), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
                                }
                                else
                                {
                                    string msg = string.Format(("{0} ({1})"), error.GetResourceMessage(), entityError.Name);
                                    EmoMessageBox.Show(msg, string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Error);
                                }

                                doRollback = true;
                            }
                        }
                        else
                        {
                            doRollback = true;
                        }

                        // Rolling back discards the pending rename in the entity manager.
                        if (doRollback)
                        {
                            Proxy.EntityManager.Rollback();
                        }

                        // The row then shows whatever name the entity holds after the commit or
                        // the rollback.
                        browserItem.Name = boEntity.Name;
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// The handler unsubscribes itself and selects the created entity; cancelling the popup
        /// leaves Entity null and the selection unchanged.
        /// </summary>
        private void OnEntityCreationCompleted(object sender, EventArgs e)
        {
            ConfigurationPopup configPopUp = sender as ConfigurationPopup;
            if (configPopUp == null)
            {
                return;
            }
            configPopUp.Closed -= OnEntityCreationCompleted;

            IBOEntity entity = configPopUp.Entity;
            if (entity == null)
            {
                return;
            }
            SelectEntity(entity.EntityGuid);
        }

        private void OnEntityDragEnter(EntityDragEnterEventArgs e)
        {
            if (EntityDragEnter != null)
            {
                EntityDragEnter(this, e);
            }
        }

        private void OnEntityDragLeave()
        {
            if (EntityDragLeave != null)
            {
                EntityDragLeave(this, EventArgs.Empty);
            }
        }

        private void OnEntityDragOver(EntityDragOverEventArgs e)
        {
            if (EntityDragOver != null)
            {
                EntityDragOver(this, e);
            }
        }

        private void OnEntityDropped(EntityDroppedEventArgs e)
        {
            if (EntityDropped != null)
            {
                EntityDropped(this, e);
            }
        }

        /// <summary>
        /// Retry from the timed-out panel runs a normal, non-user refresh.
        /// </summary>
        private void OnHyperlinkRetryClick(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Loads the next page of a paged parent, or restarts it from the first page, when the
        /// show-more link is clicked.
        /// </summary>
        private void OnHyperlinkShowMoreClick(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                ShowMoreBrowserItem showMoreItem = link.DataContext as ShowMoreBrowserItem;
                // An item already running its query ignores further clicks, so a double click
                // cannot start two loads.
                if (showMoreItem != null && showMoreItem.IsExpanding == false)
                {
                    try
                    {
                        PageBrowserItem pageItem = showMoreItem.Parent as PageBrowserItem;
                        if (pageItem != null)
                        {
                            Mouse.SetCursor(System.Windows.Input.Cursors.AppStarting);
                            showMoreItem.StartQuery();
                            // The callback handed to Callflow.BeginExecuteNow stops the item's
                            // query state and removes the show-more placeholder row.
                            if (showMoreItem.IsRefresh)
                            {
                                pageItem.GoToFirstPage();
                                Callflow.BeginExecuteNow(pageItem.CompleteExpandAsync(), asyncResult =>
                                {
                                    showMoreItem.StopQuery();
                                    // Remove the dummy "Show more" item
                                    m_presenter.RemoveMember(showMoreItem, false);
                                });
                            }
                            else
                            {
                                Callflow.BeginExecuteNow(pageItem.GoToNextPageAsync(), asyncResult =>
                                {
                                    showMoreItem.StopQuery();
                                    // Remove the dummy "Show more" item
                                    m_presenter.RemoveMember(showMoreItem, false);
                                });
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A synchronous failure still stops the item's query state before the
                        // exception is rethrown.
                        showMoreItem.StopQuery();
                        throw;
                    }
                    finally
                    {
                        // The cursor is reset at Loaded priority, after pending layout work has
                        // run.
                        Dispatcher.BeginInvoke(new Action(() =>
                       {
                           Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                       }), DispatcherPriority.Loaded);
                    }
                }
            }
        }

        private void OnIsEditableChanged()
        {
        }

        private void OnIsEmptyGuidAllowedChanged()
        {
            if (IsEmptyGuidAllowedChnaged != null)
            {
                IsEmptyGuidAllowedChnaged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Read-only state is kept in the presenter; the check guards calls during disposal.
        /// </summary>
        private void OnIsReadOnlyChanged()
        {
            if (m_presenter != null)
            {
                m_presenter.IsReadOnly = IsReadOnly;
            }
        }

        private void OnListItemsDrop(object sender, DragEventArgs e)
        {
            if (e.Effects == DragDropEffects.None)
            {
                return;
            }
        }

        /// <summary>
        /// Replaces the list box's arrow handling so that navigation skips non-selectable rows and
        /// Left and Right work like a tree.
        /// </summary>
        private void OnListItemsPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Shift held the list box's own range selection runs instead.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                return;
            }

            switch (e.Key)
            {
                // Up and Down move focus to the nearest selectable row and are marked handled.
                case Key.Up:
                    MoveToPreviousSelectableItem();
                    e.Handled = true;
                    break;

                case Key.Down:
                    MoveToNextSelectableItem();
                    e.Handled = true;
                    break;

                // Left collapses an expanded row that has children; otherwise it selects a
                // selectable parent or collapses a non-selectable one and moves up.
                case Key.Left:
                    if (m_presenter.IsInEditMode) { break; }
                    BrowserItem selectedItem = m_lvItems.SelectedItem as BrowserItem;
                    if (selectedItem != null)
                    {
                        if (selectedItem.CanExpand && selectedItem.IsExpanded && selectedItem.Children.Count > 0)
                        {
                            // Collapse when the item is expanded
                            // The currently selected item does not change because they don't explicitly ask for it
                            selectedItem.Collapse();
                        }
                        else
                        {
                            BrowserItem parent = selectedItem.Parent;
                            // Select parent if the parent is a folder, otherwise colapse the current level.
                            if (parent != null)
                            {
                                if (parent.IsSelectable)
                                {
                                    m_lvItems.SelectedItem = parent;
                                    if (m_lvItems.SelectedIndex > -1)
                                    {
                                        // When the parent's container cannot be focused as
                                        // selectable, focus moves to the previous selectable row.
                                        ListBoxItem listBoxItem = m_lvItems.ItemContainerGenerator.ContainerFromIndex(m_lvItems.SelectedIndex) as ListBoxItem;
                                        if (listBoxItem != null)
                                        {
                                            BrowserItem browserItem = listBoxItem.DataContext as BrowserItem;
                                            if (browserItem != null && browserItem.IsSelectable)
                                            {
                                                listBoxItem.Focus();
                                            }
                                            else
                                            {
                                                MoveToPreviousSelectableItem();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    parent.Collapse();
                                    MoveToPreviousSelectableItem();
                                }
                            }
                        }
                    }

                    e.Handled = true;
                    break;

                // Right expands a collapsed row; on an expanded row it moves focus to the next
                // selectable row only if that row is a descendant.
                case Key.Right:
                    if (m_presenter.IsInEditMode) { break; }
                    if (m_lvItems.SelectedItems.Count > 0)
                    {
                        BrowserItem currentItem = m_lvItems.SelectedItem as BrowserItem;
                        if (currentItem != null && currentItem.CanExpand)
                        {
                            if (!currentItem.IsExpanded)
                            {
                                // Expand when the item is not expanded
                                // The currently selected item does not change because they don't explicitly ask for it
                                currentItem.BeginExpand();
                            }
                            else
                            {
                                // Move to the next selectable item which is under the current item.
                                MoveToNextSelectableItemUnderCurrentItem();
                            }
                        }
                    }
                    e.Handled = true;
                    break;

                // Space toggles check marks on a checkable browser; otherwise it opens the first
                // selected row in a tile or runs its double-click handling.
                case Key.Space:
                    {
                        if (m_presenter.IsInEditMode) { break; }
                        bool handled = false;
                        if (IsCheckable)
                        {
                            if (SelectedEntityItems.Count > 0)
                            {
                                // All selected rows take the inverse of the first row's state:
                                // with the first row unchecked, all three of three selected rows
                                // become checked.
                                bool check = false;
                                BrowserItem target = SelectedEntityItems.First();
                                if (target != null)
                                {
                                    check = !target.IsChecked;
                                }

                                foreach (BrowserItem item in SelectedEntityItems)
                                {
                                    item.IsChecked = check;
                                }
                            }
                            e.Handled = true;
                        }
                        else
                        {
                            // The tile route is tried only with a workspace and with
                            // ShowInTileOnDoubleClick on.
                            if (SelectedEntityItems.Count > 0)
                            {
                                BrowserItem target = SelectedEntityItems.First();

                                if (target != null)
                                {
                                    ITileContentBuilderService tileContentBuilderService = Workspace != null && ShowInTileOnDoubleClick ? Workspace.Services.Get<ITileContentBuilderService>() : null;
                                    if (tileContentBuilderService != null)
                                    {
                                        IContent content = tileContentBuilderService.Build(target.Guid);
                                        if (content != null)
                                        {
                                            EvaluateCommandEventArgs args = Workspace.CommandManager.EvaluateCommand(WorkspaceCommands.DisplayContent, content);
                                            if (args.CanExecute)
                                            {
                                                Workspace.CommandManager.ExecuteCommand(WorkspaceCommands.DisplayContent, content);
                                                m_lvItems.Focus();
                                                handled = true;
                                            }
                                        }
                                    }

                                    if (!handled)
                                    {
                                        handled = target.HandleDoubleClick();
                                    }
                                }
                            }

                            e.Handled = handled;
                        }
                    }
                    break;

                // F2 renames only with exactly one selected row, rename allowed and the entity's
                // name editable.
                case Key.F2:
                    if (CanRenameEntities && m_lvItems.SelectedItems.Count == 1)
                    {
                        e.Handled = true;
                        BrowserItem item = m_lvItems.SelectedItems[0] as BrowserItem;
                        if (item != null && IsEntityNameEditable(item.Guid))
                        {
                            StartRenameEntity(item.Guid);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Swallows the F2 release that matches a rename, so it does not reach other handlers.
        /// </summary>
        private void OnListItemsPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && m_lvItems.SelectedItems.Count == 1)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds m_selectedEntities from the list box, strips non-selectable rows, chooses the
        /// new SelectedEntity and raises SelectionChanged only for real user-visible changes.
        /// </summary>
        private void OnListItemsSelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolling runs even for ignored changes, so programmatic selections also come into
            // view.
            ScrollIntoView(sender);

            // Changes made by the browser itself or during a presenter refresh are ignored here.
            if (m_presenter != null &&
                m_ignoreListBoxSelectionChangedEvent == false &&
                m_presenter.IsRefreshing == false)
            {
                bool onSelectionChanged = true;
                Guid guid = Guid.Empty;
                var oldSelectedEntities = new List<Guid>(m_selectedEntities);
                BrowserItem currentValidItem = null;
                var invalidSelectedItems = new List<BrowserItem>();

                // Only selectable rows contribute guids; the rest are collected to be removed from
                // the list box selection.
                m_selectedEntities.Clear();
                foreach (BrowserItem item in m_lvItems.SelectedItems)
                {
                    if (item.IsSelectable == true)
                    {
                        currentValidItem = item;
                        m_selectedEntities.Add(item.Guid);
                    }
                    else
                    {
                        invalidSelectedItems.Add(item);
                    }
                }
                IList addedItems = e.AddedItems;
                IList removedItems = e.RemovedItems;

                // The list box selection is corrected under the ignore flag, so the correction
                // does not re-enter this handler.
                if (invalidSelectedItems.Count > 0)
                {
                    try
                    {
                        m_ignoreListBoxSelectionChangedEvent = true;
                        List<BrowserItem> validSelectedItems = m_lvItems.SelectedItems.Cast<BrowserItem>().Except(invalidSelectedItems).ToList();
                        addedItems = addedItems.Cast<BrowserItem>().Except(invalidSelectedItems).ToList();

                        // When only non-selectable rows were picked, the previous rows are
                        // reselected and no SelectionChanged is raised.
                        if (validSelectedItems.Count == 0)
                        {
                            // Fixing the selected items
                            m_selectedEntities.Clear();
                            m_selectedEntities.Add(Guid.Empty);
                            m_lvItems.SetSelectedItems(removedItems);
                            removedItems = new List<BrowserItem>();
                            onSelectionChanged = false;
                        }
                        else
                        {
                            m_lvItems.SetSelectedItems(validSelectedItems);
                        }
                    }
                    finally
                    {
                        m_ignoreListBoxSelectionChangedEvent = false;
                    }
                }

                // The first added row sets the guid; removals during a provider update, an item
                // update or a partition switch keep the current entity; otherwise the last
                // selectable guid is used.
                var provider = Presenter.Provider;
                if (addedItems.Count > 0)
                {
                    BrowserItem addedItem = (BrowserItem)addedItems[0];
                    if (addedItem.IsSelectable == true)
                    {
                        guid = addedItem.Guid;
                    }
                }
                else if (removedItems.Count > 0
                        && (provider != null && provider.IsUpdatingItems || removedItems.Cast<BrowserItem>().Any(i => i.IsUpdating) || m_isChangingPartitionDisplay))
                {
                    // Type set in the browser changed.
                    if (m_selectedEntities.Count == 0)
                    {
                        // With nothing left selected, the removed row's entity is selected again,
                        // so the row returns after the rows are rebuilt.
                        SelectEntity(((BrowserItem)removedItems[0]).Guid);
                        guid = SelectedEntity;
                    }
                    else
                    {
                        guid = ((BrowserItem)removedItems[0]).Guid;
                    }

                    onSelectionChanged = false;
                }
                else if (m_selectedEntities.Count > 0)
                {
                    // In multiple selection with no additions, the last remaining selectable guid
                    // becomes SelectedEntity.
                    guid = m_selectedEntities[m_selectedEntities.Count - 1];
                }

                // The assignment runs the coerce callback, which may keep the old value or give
                // Guid.Empty.
                if (guid != SelectedEntity)
                {
                    SelectedEntity = guid;
                    // A refused value restores the previous guid list and suppresses
                    // SelectionChanged.
                    if (SelectedEntity == guid)
                    {
                        m_lastSelectItem = currentValidItem;
                    }
                    else
                    {
                        m_selectedEntities.Clear();
                        m_selectedEntities.AddRange(oldSelectedEntities);
                        onSelectionChanged = false;
                    }
                }
                else
                {
                    m_lastSelectItem = currentValidItem;
                }

                if (onSelectionChanged)
                {
                    OnSelectionChanged();
                }

                // Marking the routed event handled keeps it from bubbling to parent selectors.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Scrolls only when ShouldScrollIntoView is on and the sender is this browser's list box
        /// with a selected row.
        /// </summary>
        private void ScrollIntoView(object sender)
        {
            if (ShouldScrollIntoView)
            {
                var selector = sender as Selector;
                if (selector != null && selector is EntityBrowserListBox)
                {
                    if (selector.SelectedItem != null)
                    {
                        (selector as EntityBrowserListBox)?.ScrollIntoView(selector.SelectedItem);
                    }
                }
            }
        }

        /// <summary>
        /// Arms a slow-click rename when the left button presses a row that is already the last
        /// accepted selection and whose name is editable.
        /// </summary>
        private void OnNameLabelMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsEditable == false || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            m_renameItem = null;
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                BrowserItem item = fe.DataContext as BrowserItem;
                if (item != null && m_lastSelectItem == item && IsEntityNameEditable(item.Guid))
                {
                    m_renameItem = item;
                }
            }
        }

        /// <summary>
        /// Every release first stops a pending timer, so only the last release in a quick series
        /// starts the 500 ms wait.
        /// </summary>
        private void OnNameLabelMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (m_editClickTimer != null && m_editClickTimer.IsEnabled)
            {
                m_editClickTimer.Stop();
            }

            if (IsEditable == false || e.LeftButton != MouseButtonState.Released)
            {
                return;
            }

            // The timer is built lazily and reused; its tick disables it, making it single-shot.
            if (m_editClickTimer == null)
            {
                m_editClickTimer = new DispatcherTimer();
                m_editClickTimer.Interval = TimeSpan.FromMilliseconds(500);
                m_editClickTimer.Tick += OnTimerRenameEntityTick;
            }

            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                BrowserItem item = fe.DataContext as BrowserItem;
                if (item != null && m_renameItem == item)
                {
                    m_editClickTimer.Start();
                }
            }
        }

        /// <summary>
        /// The tooltip text is fetched in the background each time it opens; failures are not
        /// observed here.
        /// </summary>
        private void OnNameLabelToolTipOpening(object sender, ToolTipEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                BrowserItem item = element.DataContext as BrowserItem;
                if (item != null)
                {
                    TaskEx.FireAndForget(item.UpdateToolTipText());
                }
            }
        }

        /// <summary>
        /// Enter commits the rename and Escape leaves edit mode without saving; both hand focus
        /// back to the list.
        /// </summary>
        private void OnNameTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            bool handled = false;

            switch (e.Key)
            {
                case Key.Enter:
                    OnEndRenameEntity(sender, e);
                    handled = true;
                    break;

                case Key.Escape:
                    SetSelectedItemEditMode(false);
                    handled = true;
                    break;
            }

            if (handled)
            {
                m_lvItems.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The edit box appears when edit mode starts, so it is filled with the captured name,
        /// focused and fully selected for typing.
        /// </summary>
        private void OnNameTextBoxLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            tb.Text = m_renamedEntityPreviousName;
            tb.Focus();
            tb.SelectAll();
        }

        /// <summary>
        /// Otherwise losing focus commits like Enter; after Enter the list already has focus, so
        /// this later call finds edit mode off and only closes the box.
        /// </summary>
        private void OnNameTextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Remain in editing mode if the new focus is a context menu placed relative to this textbox.
            ContextMenu nf = e.NewFocus as ContextMenu;
            if (nf == null || !Equals(nf.PlacementTarget, sender))
            {
                OnEndRenameEntity(sender, e);
            }
        }

        /// <summary>
        /// For user entities, typed text containing a character in the invalid user-name set is
        /// rejected before it reaches the box.
        /// </summary>
        private void OnNameTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (m_lastSelectItem != null)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(m_lastSelectItem.Guid);
                if (entity != null && entity.Type == EntityType.User && e.TextComposition.Text.IndexOfAny(GlobalDefinitions.InvalidUserNameCharacters) != -1)
                {
                    e.Handled = true;
                }
            }
        }

        private void OnPresenterBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            // Forward the event
            if (BeforeQueryLaunched != null)
            {
                BeforeQueryLaunched(this, e);
            }
        }

        /// <summary>
        /// Too many results shows a message only for a visible browser after a user refresh; a
        /// timeout sets IsTimedOut, which shows the retry panel.
        /// </summary>
        private void OnPresenterError(object sender, EntityBrowserErrorEventArgs e)
        {
            switch (e.Error)
            {
                case EntityBrowserError.TooManyResults:
                    if (m_isManualRefresh && IsVisible)
                    {
                        EmoMessageBox.Show(TLanguage.GetString(1165), //Too many results
                            string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Asterisk);
                    }
                    break;

                case EntityBrowserError.Timeout:
                    IsTimedOut = true;
                    break;
            }

            m_isManualRefresh = false;
        }

        /// <summary>
        /// IsFiltered follows the presenter and the search buttons are recomputed for the new
        /// state.
        /// </summary>
        private void OnPresenterIsFilteredChanged(object sender, EventArgs e)
        {
            IsFiltered = m_presenter.IsFiltered;
            UpdateFilterButtons();
        }

        private void OnPresenterProviderChanged(object sender, EventArgs e)
        {
            IsHierarchical = Provider.IsHierarchical;
        }

        /// <summary>
        /// A pending SelectFirstEntity request is carried out once the query has produced rows.
        /// </summary>
        protected override void OnPresenterQueryCompleted(object sender, EventArgs e)
        {
            base.OnPresenterQueryCompleted(sender, e);
            if (m_selectFirstEntity)
            {
                SelectFirstEntity();
                m_selectFirstEntity = false;
            }

            UpdateFilterButtons();
        }

        /// <summary>
        /// A new query hides the timed-out panel.
        /// </summary>
        protected override void OnPresenterQueryLaunched(object sender, EventArgs e)
        {
            base.OnPresenterQueryLaunched(sender, e);
            IsTimedOut = false;
        }

        /// <summary>
        /// Runs when the presenter's refresh ends; the work is done on the UI thread and skipped
        /// once the browser is disposed.
        /// </summary>
        private void OnPresenterRefreshCompleted(object state)
        {
            Action act = () =>
            {
                if (IsDisposed)
                {
                    return;
                }
                IAsyncResult ar = (IAsyncResult)state;
                RefreshCallbackArgs args = ar.AsyncState as RefreshCallbackArgs;
                if (args != null)
                {
                    // set selection
                    if (args.Selection != null)
                    {
                        // One non-empty context is selected directly; several go through
                        // SelectEntities; a single empty context selects nothing.
                        if (args.Selection.Count == 1 && args.Selection[0].EntityGuid != Guid.Empty)
                        {
                            // Set selection by entity guid
                            SelectEntity(args.Selection[0]);
                        }
                        else if (args.Selection.Count > 1)
                        {
                            SelectEntities(args.Selection);
                        }
                    }
                    // Ending the frame releases a synchronous Refresh waiting in
                    // Dispatcher.PushFrame.
                    args.Frame.Continue = false;

                    AsyncResult asyncResult = args.AsyncResult;
                    if (asyncResult != null)
                    {
                        asyncResult.Complete(null);
                    }
                }

                // Set after the first completed refresh, so later log-ons refresh even without
                // AutoUpdate.
                Refreshed = true;
            };

            // The callback may arrive on another thread; on the UI thread it runs at once,
            // otherwise it is posted.
            if (Dispatcher.CheckAccess())
                act();
            else
                Dispatcher.BeginInvoke(act);
        }

        /// <summary>
        /// UpdateLayout forces a layout pass right after scrolling, so row containers match the new
        /// position.
        /// </summary>
        private void OnPresenterScrollToTop(object sender, EventArgs e)
        {
            ScrollToTop();
            UpdateLayout();
        }

        /// <summary>
        /// Finishes BeginEnsureVisible: the provider reports the row index of the requested entity,
        /// and the UI part then scrolls to and selects that row.
        /// </summary>
        private void OnProviderEnsureVisibleCallback(IAsyncResult ar)
        {
            Guid entity = (Guid)ar.AsyncState;

            // The items source is reconnected before the index is read, on the thread the callback
            // arrives on.
            m_presenter.ConnectItemsSource();
            int index = Provider.EndEnsureVisible(ar);

            Action act = () =>
            {
                if (index >= 0)
                {
                    var listBox = m_lvItems;
                    if (listBox != null)
                    {
                        int itemCount = listBox.Items.Count;
                        // An index past the current rows is ignored, so a list that shrank
                        // meanwhile does not scroll.
                        if (index < itemCount)
                        {
                            listBox.ScrollToIndex(index);

                            BrowserItem item = listBox.Items.GetItemAt(index) as BrowserItem;
                            if (item != null)
                            {
                                try
                                {
                                    // The selection is marked as programmatic while it is set, and
                                    // restored even if setting it throws.
                                    IsUserSelectionChanged = false;
                                    listBox.SelectedItem = item;
                                }
                                finally
                                {
                                    IsUserSelectionChanged = true;
                                }

                                // A rename requested before the row was visible starts now that it
                                // is selected.
                                if (m_renameSelectedEntityRequested == true)
                                {
                                    m_renameSelectedEntityRequested = false;
                                    SetSelectedItemEditMode(true);
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("Invalid index specified");
                        }
                    }
                }
                else if (Presenter?.DataSource == null)
                {
                    // With no entity found and no explicit guid list, the selection is cleared and
                    // listeners are told.
                    SelectedEntity = Guid.Empty;
                    m_selectedEntities.Clear();
                    OnSelectionChanged();
                }
            };
            Dispatcher.BeginInvoke(act);
        }

        /// <summary>
        /// Logging off forces IsEditable to false, drops the filter and disables the control.
        /// </summary>
        private void OnProxyLogOff(object sender, LoggedOffEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            CoerceValue(IsEditableProperty);

            ClearFilter();

            IsEnabled = false;
        }

        /// <summary>
        /// IsEnabled is restored before the disposed check, then editability is recomputed for the
        /// new user.
        /// </summary>
        private void OnProxyLogOn(object sender, LoggedOnEventArgs e)
        {
            IsEnabled = true;

            if (IsDisposed)
            {
                return;
            }
            CoerceValue(IsEditableProperty);

            // The refresh is posted at ContextIdle, so it runs after the log-on work already
            // queued on the dispatcher.
            if (AutoUpdate || Refreshed) // Update after first log in or if auto update
            {
                Action action = () =>
                {
                    Refresh();
                };
                Dispatcher.BeginInvoke(action, DispatcherPriority.ContextIdle);
            }
        }

        private void OnRefresh(object sender, ExecutedRoutedEventArgs e)
        {
            Refresh(true, true);
        }

        /// <summary>
        /// Adds state restrictions to the advanced search query; the query must be an
        /// EntityPageQuery or the cast throws.
        /// </summary>
        private void OnSearchQueryLaunching(object sender, BeforeQueryLaunchedEventArgs e)
        {
            EntityPageQuery query = (EntityPageQuery)e.Query;
            if (!AllowSynchronizedEntities)
            {
                query.State.StateMustBeOff(Synergis.Common.Enumerations.States.EntityStateSynchronised);
            }

            if (!AllowSharedEntities)
            {
                query.State.StateMustBeOff(Synergis.Common.Enumerations.States.EntityStateShared);
            }

            // When cameras and roles are both searched, regular-state entities are excluded.
            if (query.EntityTypes.Contains(EntityType.Camera) && query.EntityTypes.Contains(EntityType.Role))
            {
                query.State.StateMustBeOff(Synergis.Common.Enumerations.States.EntityStateRegular);
            }
            // The provider may change the query before outside subscribers see it.
            Provider.OnBeforeSearchQueryLaunched(query);

            // Forward the event
            if (BeforeSearchQueryLaunched != null)
            {
                BeforeSearchQueryLaunched(sender, e);
            }
        }

        /// <summary>
        /// Outside subscribers see the results first, then the provider filters them.
        /// </summary>
        private void OnFilterSearchResults(object sender, EntityQueryCompletedEventArgs e)
        {
            // Forward the event
            if (FilterSearchResults != null)
                FilterSearchResults(sender, e);

            Provider.FilterAdvancedSearchResults(e);
        }

        private void OnSelectedEntityChanged()
        {
        }

        private void OnTextFilterKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    ApplyTextFilter(m_tbFilter.Text);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Typing only updates the buttons; the filter is applied by Enter or the search button.
        /// </summary>
        private void OnTextFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateFilterButtons();
        }

        /// <summary>
        /// Disabling the timer makes it fire once; the rename starts only if the armed row is still
        /// the one selected row.
        /// </summary>
        private void OnTimerRenameEntityTick(object sender, EventArgs e)
        {
            m_editClickTimer.IsEnabled = false;

            if (m_lvItems != null)
            {
                if (m_lvItems.SelectedItems.Count == 1)
                {
                    BrowserItem item = m_lvItems.SelectedItems[0] as BrowserItem;
                    if (item != null && item == m_renameItem)
                    {
                        StartRenameEntity(item.Guid);
                    }
                }
            }
        }

        /// <summary>
        /// Only camera rows open the map; the map's returned guid is then selected, and Guid.Empty
        /// from the map clears the selection through SelectEntity.
        /// </summary>
        private void OnButtonShowMapClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            var target = element.DataContext;
            BrowserItem item = target as BrowserItem;

            if (item != null)
            {
                if (item.Type == EntityType.Camera || item.Type == EntityType.FisheyeCamera)
                {
                    IMapService mapService = Workspace.Services.Get<IMapService>();
                    if (mapService != null)
                    {
                        // CloseRequested is raised before the map selection starts, which lets a
                        // host popup close first.
                        if (CloseRequested != null)
                        {
                            CloseRequested(this, EventArgs.Empty);
                        }

                        EntityTypeCollection entityTypeCollection = new EntityTypeCollection(SelectableEntityTypes);

                        Guid cameraSelected = mapService.SelectEntityFromMap(item.Guid, Guid.Empty, entityTypeCollection);
                        if (m_presenter != null)
                        {
                            SelectEntity(cameraSelected);
                        }
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Chooses ViewType from the kinds of types in EntityTypes and widens EntityTypes,
        /// SelectableEntityTypes and RoleTypes with the parent types that view needs.
        /// </summary>
        public void AutoDetermineMode()
        {
            if (EntityTypes.Count == 0)
            {
                return;
            }

            // Working copies are edited throughout and written back at the end; with no entity
            // types the method returns and the view stays as it is.
            IEntityTypeCollection types = new EntityTypeCollection(EntityTypes);
            IList<EntityType> selectableTypes = new List<EntityType>(SelectableEntityTypes);
            List<ExternalSystemType> entityOwnerTypes = EntityOwnerTypes == null ? new List<ExternalSystemType>() : new List<ExternalSystemType>(EntityOwnerTypes);
            List<Guid> roleTypes = RoleTypes == null ? new List<Guid>() : new List<Guid>(RoleTypes);
            List<Guid> customEntityTypes = CustomEntityTypes == null ? new List<Guid>() : new List<Guid>(CustomEntityTypes);

            bool hasLogical;
            bool hasVirtual;
            bool hasDevices;
            bool hasCardholders;
            bool hasUsers;
            bool hasOthers;
            GetTreeContentSummary(types, out hasLogical, out hasVirtual, out hasDevices, out hasCardholders, out hasUsers, out hasOthers);

            if (hasVirtual == true)
            {
                // A single virtual type gets the virtual view; for example, Cardholder alone never
                // gets the cardholder view.
                if (types.Count == 1)
                {
                    ViewType = typeof(EntityBrowserVirtualView);
                }
                else if (hasLogical == true ||
                         hasDevices == true ||
                         hasOthers == true ||
                         (hasCardholders == true && hasUsers == true))
                {
                    ViewType = typeof(EntityBrowserVirtualView);
                }
                else if (hasCardholders == true)
                {
                    // Assuming both count as virtual types, Cardholder with Credential gets the
                    // cardholder view with Area and CardholderGroup added, and Cardholder added
                    // only when Credential is requested without it.
                    if (SupportsHierarchicalViews)
                    {
                        ViewType = typeof(EntityBrowserCardholderView);
                        if (types.Contains(EntityType.Area) == false)
                        {
                            types.Add(EntityType.Area);
                        }
                        if (types.Contains(EntityType.CardholderGroup) == false)
                        {
                            types.Add(EntityType.CardholderGroup);
                        }
                        if (types.Contains(EntityType.Credential) == true)
                        {
                            if (types.Contains(EntityType.Cardholder) == false)
                            {
                                types.Add(EntityType.Cardholder);
                            }
                        }
                    }
                    else
                    {
                        ViewType = typeof(EntityBrowserVirtualView);
                    }
                }
                else if (hasUsers == true)
                {
                    if (SupportsHierarchicalViews)
                    {
                        ViewType = typeof(EntityBrowserUsersView);
                        if (types.Contains(EntityType.Area) == false)
                        {
                            types.Add(EntityType.Area);
                        }
                        if (types.Contains(EntityType.UserGroup) == false)
                        {
                            types.Add(EntityType.UserGroup);
                        }
                    }
                    else
                    {
                        ViewType = typeof(EntityBrowserVirtualView);
                    }
                }
            }
            else if (hasLogical == true)
            {
                // Logical types mixed with devices or other kinds, or no hierarchical support,
                // fall back to the virtual view.
                if (hasDevices == true || hasOthers == true || !SupportsHierarchicalViews)
                {
                    ViewType = typeof(EntityBrowserVirtualView);
                }
                else
                {
                    // Camera sequences need the camera-support types in the tree, and the logical
                    // view always adds Area and Camera.
                    if (EntityTypes.Contains(EntityType.CameraSequence))
                    {
                        types.AddRange(SupportCamerasEntityTypes);
                    }

                    ViewType = typeof(EntityBrowserLogicalView);
                    if (types.Contains(EntityType.Area) == false)
                    {
                        types.Add(EntityType.Area);
                    }
                    if (types.Contains(EntityType.Camera) == false)
                    {
                        types.Add(EntityType.Camera);
                    }
                }
            }
            else if (hasDevices == true)
            {
                // Devices get the role view only when every other type is in the hardware list
                // checked below; any other type gives the virtual view.
                bool isHardware = true;
                if (hasOthers == true)
                {
                    foreach (EntityType entityType in types)
                    {
                        if (entityType != EntityType.Device &&
                            entityType != EntityType.Door &&
                            entityType != EntityType.AccessControlUnit &&
                            entityType != EntityType.Mailbox &&
                            entityType != EntityType.SecurityDesk &&
                            entityType != EntityType.Role &&
                            entityType != EntityType.AccessPoint)
                        {
                            isHardware = false;
                        }
                    }
                }

                if (isHardware == true)
                {
                    ViewType = typeof(EntityBrowserRoleView);
                    if (types.Contains(EntityType.Area) == false)
                    {
                        types.Add(EntityType.Area);
                    }
                    if (types.Contains(EntityType.Role) == false)
                    {
                        types.Add(EntityType.Role);
                    }
                    FillDeviceParentEntityTypes(types, selectableTypes, roleTypes);
                }
                else
                {
                    ViewType = typeof(EntityBrowserVirtualView);
                }
            }
            else
            {
                // With only ordinary types, one type gives the flat view and several give the
                // virtual view.
                if (types.Count > 1)
                {
                    ViewType = typeof(EntityBrowserVirtualView);
                }
                else
                {
                    ViewType = typeof(EntityBrowserFlatView);
                }
            }

            // ViewType was set above, so its change handler has already run when the widened lists
            // are written back.
            EntityTypes.Clear();
            EntityTypes.AddRange(types);
            SelectableEntityTypes.Clear();
            // Since types only grows from the original EntityTypes, this drops only selectable
            // types that were not requested as entity types, and removes duplicates.
            foreach (EntityType entityType in selectableTypes)
            {
                if (SelectableEntityTypes.Contains(entityType) == false && EntityTypes.Contains(entityType) == true)
                {
                    SelectableEntityTypes.Add(entityType);
                }
            }

            EntityOwnerTypes = entityOwnerTypes;
            RoleTypes = roleTypes;
            CustomEntityTypes = customEntityTypes;
        }

        /// <summary>
        /// Starts setting the checked guids without waiting; failures are not reported to the
        /// caller.
        /// </summary>
        public void BeginCheckItems(IEnumerable<Guid> lst)
        {
            Callflow.BeginExecuteNow(CheckItemsAsync(lst), null);
        }

        /// <summary>
        /// Continuation iterator that waits for the presenter to apply lst as the checked set, then
        /// ends; running it through Callflow waits for completion.
        /// </summary>
        public IEnumerator<IContinuation> CheckItemsAsync(IEnumerable<Guid> lst)
        {
            var action = Callflow.CreateContinuation(Presenter.SetCheckedItemsAsync(lst, null));

            yield return action;
            action.EndContinuation();

            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Empties the text box and removes both the explicit guid list and the text filter from
        /// the presenter; it does not refresh by itself.
        /// </summary>
        public void ClearFilter()
        {
            m_tbFilter.Text = "";
            if (Presenter != null)
            {
                Presenter.DataSource = null;
                Presenter.TextFilter = null;
            }
            SearchText = null;
            ShowOnlyCheckedEntities = false;
        }

        public void ClearSelectedItems()
        {
            m_lvItems.SelectedItems.Clear();
        }

        /// <summary>
        /// Clears selection and checks only when IsEmptyGuidAllowed is true; SelectionCleared is
        /// raised either way.
        /// </summary>
        public void ClearValue()
        {
            if (IsEmptyGuidAllowed)
            {
                if (m_lvItems.SelectionMode == System.Windows.Controls.SelectionMode.Single)
                {
                    m_lvItems.SelectedItem = null;
                }
                else
                {
                    ClearSelectedItems();
                }

                if (IsCheckable)
                {
                    // Clear the checkboxes
                    BeginCheckItems(new List<Guid>());
                }
            }

            if (SelectionCleared != null)
            {
                SelectionCleared(this, EventArgs.Empty);
            }
        }

        public void EnsureVisible(Guid id)
        {
            EnsureVisible(id, Guid.Empty);
        }

        public void EnsureVisible(Guid id, Guid specificPartition)
        {
            // The result arrives through OnProviderEnsureVisibleCallback, so selection happens
            // after this call returns.
            Provider.BeginEnsureVisible(id, specificPartition, OnProviderEnsureVisibleCallback, id);
        }

        public IEnumerator<IContinuation> ExcludeCheckedItemsAsync(IEnumerable<Guid> lst)
        {
            var action = Callflow.CreateContinuation(Presenter.SetCheckedItemsAsync(null, lst));

            yield return action;
            action.EndContinuation();

            yield return new CallFlowReturn();
        }

        /// <summary>
        /// Expands only rows the provider already holds; rows loaded later by the ensure-visible
        /// request are not expanded by this call.
        /// </summary>
        public void Expand(Guid id)
        {
            EnsureVisible(id);
            IList<BrowserItem> itemCollection;
            if (TryGetValue(id, out itemCollection))
            {
                foreach (BrowserItem item in itemCollection)
                {
                    item.BeginExpand();
                }
            }
        }

        /// <summary>
        /// Looks up the presenter's provider for the view type; an unregistered type fails in the
        /// lookup.
        /// </summary>
        public EntityBrowserProvider GetProvider(Type type)
        {
            return Presenter.Providers[type];
        }

        /// <summary>
        ///     Initializes the control on the given workspace.
        /// </summary>
        /// <param name="workspace">The workspace instance.</param>
        public void Initialize(IWorkspace workspace)
        {
            // A null workspace throws before any state is set.
            if (workspace == null)
                throw new ArgumentNullException();

            Workspace = workspace;
            Proxy = workspace.Proxy;

            if (ContextMenuProvider != null)
                ContextMenuProvider.Initialize(Workspace);

            // The presenter is initialized before the browser settings are copied into it, so
            // those settings override its defaults.
            m_presenter.Initialize(workspace);
            m_presenter.AreOfflineEntitiesShown = AreOfflineEntitiesShown;
            CanFilterOfflineEntities = m_presenter.CanFilterOfflineEntities;
            m_presenter.Sorting = Sorting;

            m_presenter.AutoCheckChildren = AutoCheckChildren;
            m_presenter.AutoCheckParent = AutoCheckParent;
            SubscribeProxy();
            UpdateFilterButtons();

            // Editability is recomputed now that a proxy exists, since it depends on login state.
            CoerceValue(IsEditableProperty);

            // An initial refresh happens only when logged on and AutoUpdate is on; otherwise the
            // host or a later log-on triggers it.
            if (Proxy.Login.IsLoggedOn && AutoUpdate)
            {
                Refresh();
            }

            // The list box is attached to this browser after the first refresh was started.
            m_lvItems.Attach(this);

            if (IsSearchFocused)
            {
                SearchFocus();
            }
        }

        /// <summary>
        /// Shows exactly the given guids as the data source and refreshes; the current text filter
        /// stays set.
        /// </summary>
        public void InsertEntities(IList<Guid> lst)
        {
            m_presenter.DataSource = lst;
            Refresh();
        }

        /// <summary>
        /// Every overload ends in the five-argument Refresh; the default is asynchronous, not a
        /// user action, with the current SelectedEntity as the selection.
        /// </summary>
        public IAsyncResult Refresh()
        {
            return Refresh(true);
        }

        public IAsyncResult Refresh(bool isAsync)
        {
            return Refresh(isAsync, null);
        }

        public IAsyncResult Refresh(bool isAsync, AsyncCallback callback, object state)
        {
            return Refresh(isAsync, null, callback, state);
        }

        public IAsyncResult Refresh(bool isAsync, bool isUserAction)
        {
            return Refresh(isAsync, isUserAction, null, null, null);
        }

        /// <summary>
        /// Returns null without refreshing when there is no presenter, provider or proxy, or when
        /// not logged on.
        /// </summary>
        public IAsyncResult Refresh(bool isAsync, bool isUserAction, IEnumerable<BrowserItemContext> selection, AsyncCallback callback, object state)
        {
            IAsyncResult asyncResult = null;
            if (m_presenter != null && Provider != null && Proxy != null && Proxy.Login.IsLoggedOn)
            {
                m_isManualRefresh = isUserAction;
                AsyncResult ar = new AsyncResult(callback, state);
                asyncResult = ar;
                // A synchronous call waits in a nested dispatcher loop on this frame, so UI events
                // keep being processed until the refresh completes.
                DispatcherFrame frame = new DispatcherFrame(true);
                RefreshCallbackArgs args;
                if (selection == null)
                {
                    // Without an explicit selection the current SelectedEntity is restored, which
                    // may be Guid.Empty.
                    args = new RefreshCallbackArgs(new List<BrowserItemContext> { new BrowserItemContext(SelectedEntity) }, frame, ar);
                }
                else
                {
                    args = new RefreshCallbackArgs(selection, frame, ar);
                }

                // OnPresenterRefreshCompleted receives args as state; it selects, ends the frame
                // and completes the returned result.
                m_presenter.Refresh(isUserAction, OnPresenterRefreshCompleted, args);

                if (!isAsync)
                    Dispatcher.PushFrame(frame);
            }

            return asyncResult;
        }

        public IAsyncResult Refresh(bool isAsync, Guid selectedEntity)
        {
            return Refresh(isAsync, new List<BrowserItemContext> { new BrowserItemContext(selectedEntity) });
        }

        public IAsyncResult Refresh(bool isAsync, IEnumerable<BrowserItemContext> selection)
        {
            return Refresh(isAsync, selection, null, null);
        }

        public IAsyncResult Refresh(bool isAsync, IEnumerable<BrowserItemContext> selection, AsyncCallback callback, object state)
        {
            return Refresh(isAsync, false, selection, callback, state);
        }

        /// <summary>
        /// Clears filters and checks; in the flat view it also drops the explicit guid list, which
        /// triggers a refresh.
        /// </summary>
        public void Reset()
        {
            ClearFilter();
            BeginCheckItems(new List<Guid>());
            if (ViewType == typeof(EntityBrowserFlatView))
            {
                SelectedEntities = null;
            }
        }

        /// <summary>
        /// Scrolls to the selected index; with nothing selected the index is -1.
        /// </summary>
        public void ScrollIntoView()
        {
            m_lvItems.ScrollToIndex(m_lvItems.SelectedIndex);
        }

        public void ScrollToTop()
        {
            m_lvItems.ScrollToTop();
        }

        /// <summary>
        /// Focus is posted at ApplicationIdle so it applies after the control has loaded and laid
        /// out.
        /// </summary>
        public void SearchFocus()
        {
            if (IsSearchAllowed)
            {
                Dispatcher.BeginInvoke((Action)(() => m_tbFilter.Focus()), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Clears the current selection and selects every given entity the provider holds; if none
        /// is held, the first one is requested through EnsureVisible.
        /// </summary>
        public void SelectEntities(IList<BrowserItemContext> entities)
        {
            if (!IsInitialized || m_presenter.Provider == null)
            {
                return;
            }

            // The caller's list is modified: the first entry equal to an empty context is removed.
            entities.Remove(new BrowserItemContext(Guid.Empty));
            // With A selected, passing only A raises no event, while passing A and B, or only B,
            // raises SelectionChanged for the clearing.
            bool raiseEvent = SelectedEntity != Guid.Empty && (entities.Count != 1 || !SelectedEntity.Equals(entities.First().EntityGuid));

            SelectedEntity = Guid.Empty;
            m_lvItems.SelectedItem = null;

            if (raiseEvent)
            {
                OnSelectionChanged();
            }

            if (entities.Count > 0)
            {
                List<Guid> items = new List<Guid>();
                foreach (BrowserItemContext context in entities)
                {
                    if (m_presenter.Provider.Contains(context.EntityGuid) == true)
                    {
                        SelectEntityInternal(context);
                        items.Add(context.EntityGuid);
                    }
                }

                // Missing entity, ensure visible
                if (items.Count == 0)
                {
                    // Only the first requested entity is brought into view when none of them is
                    // loaded.
                    BrowserItemContext firstEntity = entities.First();
                    EnsureVisible(firstEntity.EntityGuid, firstEntity.SpecificPartition);
                }
            }
        }

        public bool SelectEntity(Guid guidEntity)
        {
            return SelectEntity(new BrowserItemContext(guidEntity, Guid.Empty));
        }

        /// <summary>
        /// Returns true only when the entity's row is already loaded and selected; otherwise the
        /// request is resolved later through EnsureVisible.
        /// </summary>
        public bool SelectEntity(BrowserItemContext context)
        {
            // Trap the select while in design mode
            if (!IsInitialized || m_presenter.Provider == null)
            {
                return false;
            }

            bool retVal = false;
            if (m_presenter.Provider.Contains(context.EntityGuid) == true)
            {
                SelectEntityInternal(context);
                retVal = true;

                ScrollIntoView();

                if (m_renameSelectedEntityRequested == true)
                {
                    m_renameSelectedEntityRequested = false;
                    SetSelectedItemEditMode(true);
                }
            }
            else if (context.EntityGuid == Guid.Empty)
            {
                // Guid.Empty clears the selection when the provider holds no row for it.
                SelectedEntity = context.EntityGuid;
                m_lvItems.SelectedItem = null;
            }
            else
            {
                EnsureVisible(context.EntityGuid, context.SpecificPartition);
            }

            return retVal;
        }

        public void SelectFirstEntity()
        {
            // The flag stays set when no selectable row exists yet, so the next completed query
            // selects the first one.
            m_selectFirstEntity = true;
            var collection = m_presenter.View;
            if (collection != null)
            {
                foreach (BrowserItem item in collection)
                {
                    if (item != null)
                    {
                        if (item.IsSelectable)
                        {
                            SelectEntity(item.Guid);
                            m_selectFirstEntity = false;
                            return;
                        }
                        continue;
                    }
                }
            }
        }

        public void SelectNextEntity()
        {
            // Moves the selection forward by one selectable row; nothing happens at the end of the
            // list.
            SelectEntity(1);
        }

        public void SelectPreviousEntity()
        {
            SelectEntity(-1);
        }

        /// <summary>
        /// Searches only children already present, so a child that the expansion loads later is not
        /// found by this call.
        /// </summary>
        public void SelectSpecificChildOfSelectedItem(Guid childGuid)
        {
            if (m_lvItems.SelectedItems.Count == 1)
            {
                BrowserItem item = m_lvItems.SelectedItem as BrowserItem;
                if (item != null)
                {
                    if (item.CanExpand && !item.IsExpanded)
                    {
                        item.BeginExpand();
                    }

                    foreach (BrowserItem subItem in item.Children)
                    {
                        if (subItem.Guid == childGuid)
                        {
                            m_lvItems.SelectedItem = subItem;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the drag payload: edit mode cancels, a BeforeDrag subscriber wins, and otherwise
        /// the tile service builds objects for up to 64 rows.
        /// </summary>
        protected object OnBeforeDrag(object source, out bool cancel)
        {
            if (Presenter.IsInEditMode)
            {
                cancel = true;
                return null;
            }
            else if (BeforeDrag != null)
            {
                return BeforeDrag(source, out cancel);
            }
            else
            {
                // Default behaviour
                List<BrowserItem> items = new List<BrowserItem>();
                // A single row is dragged alone; a list is used only with multiple selection
                // allowed, and any other source cancels.
                if (source is BrowserItem)
                {
                    items.Add(source as BrowserItem);
                }
                else if (IsAllowMultipleSelection)
                {
                    items = source as List<BrowserItem>;
                }
                if (items != null && items.Count > 0 && Workspace != null)
                {
                    // Trimming edits the list passed as source.
                    if (items.Count > MaximumNumberOfBuildableContents)
                    {
                        items.RemoveRange(MaximumNumberOfBuildableContents, items.Count - MaximumNumberOfBuildableContents);
                    }

                    ITileContentBuilderService contentBuilderService = Workspace.Services.Get<ITileContentBuilderService>();
                    // One row gives one data object and the drag is cancelled when the service
                    // cannot build it.
                    if (items.Count == 1)
                    {
                        DataObject result = null;
                        if (contentBuilderService != null)
                        {
                            result = contentBuilderService.BuildDraggableObject(items[0].Guid, this, ContentTypes.Workspace);
                        }
                        cancel = result == null;
                        return result;
                    }
                    else
                    {
                        List<IDataObject> results = new List<IDataObject>();
                        if (contentBuilderService != null)
                        {
                            // Prefetching all guids first lets the service build the objects
                            // together; rows it cannot build are skipped.
                            contentBuilderService.Prefetch(items.Select(item => item.Guid), ContentTypes.Workspace);
                            foreach (BrowserItem item in items)
                            {
                                DataObject result = contentBuilderService.BuildDraggableObject(item.Guid, this, ContentTypes.Workspace);
                                if (result != null)
                                {
                                    results.Add(result);
                                }
                            }
                        }
                        // Returns a single data object when only one was built, the list when
                        // several were, and cancels when none were.
                        cancel = results.Count == 0;
                        if (results.Count == 1)
                        {
                            return results[0];
                        }
                        else if (results.Count > 0)
                        {
                            return results;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    cancel = true;
                    return null;
                }
            }
        }

        /// <summary>
        /// Focuses the next selectable row after the selected one, or the first one when nothing is
        /// selected; rows without a realized container are skipped.
        /// </summary>
        internal BrowserItem MoveToNextSelectableItem()
        {
            ListBoxItem listBoxItem = null;
            try
            {
                if (m_lvItems.SelectedIndex >= 0)
                    listBoxItem = m_lvItems.ItemContainerGenerator.ContainerFromIndex(m_lvItems.SelectedIndex) as ListBoxItem;
            }
            catch
            {
                listBoxItem = null;
            }

            BrowserItem selectedBrowserItem = null;
            ListBoxItem nextSelectableListBoxItem = GetNextSelectableItem(listBoxItem);

            if (nextSelectableListBoxItem != null)
            {
                nextSelectableListBoxItem.Focus();
                selectedBrowserItem = nextSelectableListBoxItem.DataContext as BrowserItem;
            }
            return selectedBrowserItem;
        }

        internal BrowserItem MoveToPreviousSelectableItem()
        {
            BrowserItem selectedBrowserItem = null;
            // With no selection it searches forward instead, and the value returned is then null.
            if (m_lvItems.SelectedIndex < 0)
            {
                MoveToNextSelectableItem();
            }
            else
            {
                int idx = m_lvItems.SelectedIndex;
                bool found = false;

                // Walks backwards from the selected index and stops at index 0; for example, from
                // index 3 with rows 2 and 1 not selectable, row 0 is focused if it is selectable.
                while (idx - 1 > -1 && found == false)
                {
                    --idx;
                    ListBoxItem listBoxItem = m_lvItems.ItemContainerGenerator.ContainerFromIndex(idx) as ListBoxItem;

                    if (listBoxItem != null)
                    {
                        BrowserItem item = listBoxItem.DataContext as BrowserItem;

                        if (item != null && item.IsSelectable)
                        {
                            listBoxItem.Focus();
                            selectedBrowserItem = item;
                            found = true;
                        }
                    }
                }
            }
            return selectedBrowserItem;
        }

        /// <summary>
        /// Marks the selection as programmatic while setting it, restoring the flag even if setting
        /// throws.
        /// </summary>
        internal void SelectEntityInternal(BrowserItem item)
        {
            IsUserSelectionChanged = false;
            try
            {
                m_lvItems.SelectedItem = item;
            }
            finally
            {
                IsUserSelectionChanged = true;
            }
        }

        /// <summary>
        ///     Sets the requested item to edit mode in initial calling thread.
        /// </summary>
        /// <param name="id">The Guid of the item to rename.</param>
        public void StartRenameEntity(Guid id)
        {
            // Runs at Input priority so that pending input is processed before edit mode starts;
            // the row becomes the only selection.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // we cannot enter the editing mode if one item is in editing mode
                if (Presenter.IsInEditMode)
                {
                    SetSelectedItemEditMode(false);
                }

                IList<BrowserItem> itemCollection;

                // When the entity appears in several rows, an already selected instance is
                // preferred over the first one found.
                if (m_lvItems.SelectedItems.Count > 0 && TryGetValue(id, out itemCollection))
                {
                    BrowserItem item = itemCollection[0];
                    if (itemCollection.Cast<object>().Contains(m_lvItems.SelectedItems[0]))
                    {
                        item = m_lvItems.SelectedItems[0] as BrowserItem;
                    }
                    
                    if (!m_lvItems.SelectedItems.Contains(item))
                    {
                        m_lvItems.SelectedItems.Add(item);
                    }

                    // The selection is copied before removal because removing from SelectedItems
                    // while enumerating it would fail.
                    List<BrowserItem> lstSelectedItems = m_lvItems.SelectedItems.Cast<object>().Select(selectedItem => selectedItem as BrowserItem).ToList();
                    foreach (BrowserItem x in lstSelectedItems)
                    {
                        if (x != item)
                        {
                            m_lvItems.SelectedItems.Remove(x);
                        }
                    }
                }

                // With no selected row, edit mode cannot start, so the request is remembered and
                // applied once SelectEntity succeeds.
                if (SetSelectedItemEditMode(true) == false)
                {
                    m_renameSelectedEntityRequested = true;
                    SelectEntity(id);
                }
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Copies the animation and maintenance-display settings from the current UI configuration
        /// into the converters declared in XAML; without that configuration they keep their
        /// defaults.
        /// </summary>
        private void InitializeConverters()
        {
            var maintenanceSelectedFocusConverter = Resources["MaintenanceSelectedFocusConverter"] as MaintenanceSelectedFocusConverter;
            var maintenanceSelectedNoFocusConverter = Resources["MaintenanceSelectedNoFocusConverter"] as MaintenanceSelectedNoFocusConverter;
            var maintenanceSelectableConverter = Resources["MaintenanceSelectableConverter"] as MaintenanceSelectableConverter;
            var maintenanceNotSelectedConverter = Resources["MaintenanceNotSelectedConverter"] as MaintenanceNotSelectedConverter;

            var uiApplicationConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (uiApplicationConfig != null)
            {
                AreAnimationsActive = !uiApplicationConfig.Animations.Disabled;

                if (maintenanceSelectedFocusConverter != null)
                {
                    maintenanceSelectedFocusConverter.PrioritizeMaintenance = uiApplicationConfig.Presentation.OverwriteMaintenanceStatus;
                }
                if (maintenanceSelectedNoFocusConverter != null)
                {
                    maintenanceSelectedNoFocusConverter.PrioritizeMaintenance = uiApplicationConfig.Presentation.OverwriteMaintenanceStatus;
                }
                if (maintenanceSelectableConverter != null)
                {
                    maintenanceSelectableConverter.PrioritizeMaintenance = uiApplicationConfig.Presentation.OverwriteMaintenanceStatus;
                }
                if (maintenanceNotSelectedConverter != null)
                {
                    maintenanceNotSelectedConverter.PrioritizeMaintenance = uiApplicationConfig.Presentation.OverwriteMaintenanceStatus;
                }
            }
        }

        /// <summary>
        /// Classifies each requested type as logical, virtual, device or other, with cardholder and
        /// user families split out of the virtual set.
        /// </summary>
        private static void GetTreeContentSummary(IEntityTypeCollection types, out bool hasLogical, out bool hasVirtual, out bool hasDevices, out bool hasCardholders, out bool hasUsers, out bool hasOthers)
        {
            hasLogical = hasVirtual = hasDevices = hasCardholders = hasUsers = hasOthers = false;
            bool mailbox = false;

            foreach (EntityType type in types)
            {
                if (GlobalTypes.HierarchichalEntityTypes.Contains(type))
                {
                    // A Mailbox type, or Device restricted to the single Mailbox subtype, counts
                    // as a mailbox instead of a device or logical type.
                    if (type == EntityType.Mailbox || (type == EntityType.Device && types[type].Count == 1 && types[type][0] == (byte)DeviceType.Mailbox))
                    {
                        mailbox = true;
                        continue;
                    }
                    else if (type != EntityType.Device)
                    {
                        hasLogical = true;
                        continue;
                    }
                }

                // Types that are neither hierarchical nor virtual, and Device among the
                // hierarchical ones, reach the device or other branch here.
                if (GlobalTypes.VirtualEntityTypes.Contains(type))
                {
                    hasVirtual = true;
                    if (type == EntityType.Cardholder || type == EntityType.CardholderGroup || type == EntityType.Credential)
                    {
                        hasCardholders = true;
                    }
                    else if (type == EntityType.User || type == EntityType.UserGroup)
                    {
                        hasUsers = true;
                    }
                    else
                    {
                        hasOthers = true;
                    }
                }
                else
                {
                    if (type == EntityType.Device)
                    {
                        hasDevices = true;
                    }
                    else
                    {
                        hasOthers = true;
                    }
                }
            }

            // Mailboxes without other kinds count as logical: when Device is among the
            // hierarchical types, Device limited to Mailbox alone yields hasLogical true.
            if (mailbox == true && hasOthers == false)
            {
                hasLogical = true;
            }
        }

        /// <summary>
        /// Applying a text filter drops the explicit guid list, and the refresh counts as a user
        /// action.
        /// </summary>
        private void ApplyTextFilter(string filter)
        {
            Presenter.DataSource = null;
            Presenter.TextFilter = filter;
            SearchText = filter;
            Refresh(true, true);
        }

        /// <summary>
        /// Builds a fresh context menu beside an element, or at the mouse when there is no element,
        /// and opens it only if items were added.
        /// </summary>
        private void DisplayContextMenu(UIElement element)
        {
            System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();
            menu.FlowDirection = TLanguage.CultureFlowDirection;
            if (element == null)
            {
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            }
            else
            {
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                menu.PlacementTarget = element;
                // The menu opens at the element's right edge and mid-height; an 80 by 20 button
                // gives offsets of 80 and 10.
                menu.HorizontalOffset = element.RenderSize.Width;
                menu.VerticalOffset = element.RenderSize.Height / 2;
            }

            if (ContextMenuProvider != null)
            {
                ContextMenuProvider.AddMenuItems(menu.Items, SelectedEntities, this, m_presenter.SupportSorting, true);
            }

            if (menu.Items.Count > 0)
            {
                menu.IsOpen = true;
            }
        }

        /// <summary>
        /// Adds the parent entity types and role guids that device subtypes need in the role view.
        /// </summary>
        private void FillDeviceParentEntityTypes(IEntityTypeCollection types, IList<EntityType> selectableTypes, List<Guid> roleTypes)
        {
            // Guess device sub entity types if any of devices are required
            if (types.Contains(EntityType.Device))
            {
                // Each requested device subtype adds its parent types; with no subtypes listed,
                // all five parent types are added.
                IList<byte> entitySubTypes = types[EntityType.Device];
                if (entitySubTypes != null && entitySubTypes.Count > 0)
                {
                    foreach (byte entitySubType in entitySubTypes)
                    {
                        // Server, Router or Client add AccessPoint and Door; Door or Elevator
                        // subtypes add AccessControlUnit; the reader and desk group add
                        // SecurityDesk.
                        switch (entitySubType)
                        {
                            case (byte)DeviceType.Server:
                            case (byte)DeviceType.Router:
                            case (byte)DeviceType.Client:
                                if (!types.Contains(EntityType.AccessPoint))
                                {
                                    types.Add(EntityType.AccessPoint);
                                }
                                if (!types.Contains(EntityType.Door))
                                {
                                    types.Add(EntityType.Door);
                                }
                                break;
                            case (byte)DeviceType.Mailbox:
                                if (!types.Contains(EntityType.Mailbox))
                                {
                                    types.Add(EntityType.Mailbox);
                                }
                                break;
                            case (byte)DeviceType.Door:
                            case (byte)DeviceType.Elevator:
                                if (!types.Contains(EntityType.AccessControlUnit))
                                {
                                    types.Add(EntityType.AccessControlUnit);
                                }
                                break;
                            case (byte)DeviceType.ControlModeParameters:
                            case (byte)DeviceType.EntryReader:
                            case (byte)DeviceType.AccessPoint:
                            case (byte)DeviceType.ACSUnit:
                            case (byte)DeviceType.SecurityDesk:
                            case (byte)DeviceType.ZoneParameters:
                                if (!types.Contains(EntityType.SecurityDesk))
                                {
                                    types.Add(EntityType.SecurityDesk);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // Add all entity types that we support
                    types.Add(EntityType.Door);
                    types.Add(EntityType.AccessControlUnit);
                    types.Add(EntityType.Mailbox);
                    types.Add(EntityType.SecurityDesk);
                    types.Add(EntityType.AccessPoint);
                }
            }

            // Guess RoleType if root device is not in the set
            if (types.Contains(EntityType.AccessPoint) ||
                types.Contains(EntityType.Door) ||
                types.Contains(EntityType.AccessControlUnit) ||
                types.Contains(EntityType.Mailbox) ||
                types.Contains(EntityType.SecurityDesk))
            {
                // Any parent type requires Role; each role guid is then added for a matching type
                // or, when Role itself is not selectable, removed for a type that is absent.
                bool hasAnyAssociatedRole = false;
                if (!types.Contains(EntityType.Role))
                {
                    types.Add(EntityType.Role);
                }

                // Check for access manager support
                if (types.Contains(EntityType.AccessPoint))
                {
                    // Access points also need doors; for example Device with subtype Server adds
                    // AccessPoint and Door, then the AccessManager role guid.
                    if (!types.Contains(EntityType.Door))
                    {
                        types.Add(EntityType.Door);
                    }
                    if (!roleTypes.Contains(RoleGuids.AccessManager))
                    {
                        roleTypes.Add(RoleGuids.AccessManager);
                    }
                    hasAnyAssociatedRole = true;
                }
                else if (types.Contains(EntityType.Door))
                {
                    if (!roleTypes.Contains(RoleGuids.AccessManager))
                    {
                        roleTypes.Add(RoleGuids.AccessManager);
                    }
                    hasAnyAssociatedRole = true;
                }
                else if (!selectableTypes.Contains(EntityType.Role))
                {
                    // Keeps role guids the caller asked for when Role is selectable, because the
                    // caller may want to pick those roles directly.
                    roleTypes.Remove(RoleGuids.AccessManager);
                }

                // Check for intrusion detection support
                if (types.Contains(EntityType.AccessControlUnit))
                {
                    if (!roleTypes.Contains(RoleGuids.IntrusionDetecion))
                    {
                        roleTypes.Add(RoleGuids.IntrusionDetecion);
                    }
                    hasAnyAssociatedRole = true;
                }
                else if (!selectableTypes.Contains(EntityType.Role))
                {
                    roleTypes.Remove(RoleGuids.IntrusionDetecion);
                }

                // Check for ALPR support
                if (types.Contains(EntityType.Mailbox))
                {
                    if (!roleTypes.Contains(RoleGuids.LicensePlateManagement))
                    {
                        roleTypes.Add(RoleGuids.LicensePlateManagement);
                    }
                }
                else if (!selectableTypes.Contains(EntityType.Role))
                {
                    roleTypes.Remove(RoleGuids.LicensePlateManagement);
                }

                // Video archive
                if (types.Contains(EntityType.SecurityDesk))
                {
                    if (!roleTypes.Contains(RoleGuids.Archiver))
                    {
                        roleTypes.Add(RoleGuids.Archiver);
                    }
                }
                else if (!selectableTypes.Contains(EntityType.Role))
                {
                    roleTypes.Remove(RoleGuids.Archiver);
                }

                // When synchronized entities are allowed and an access or intrusion role was
                // added, one more role guid is included.
                if (hasAnyAssociatedRole && AllowSynchronizedEntities)
                {
                    if (!roleTypes.Contains(RoleGuids.SecurityCenterFederation))
                    {
                        roleTypes.Add(RoleGuids.SecurityCenterFederation);
                    }
                }
            }
            
            // With synchronized entities allowed, any set containing Role also gets the Plugin
            // role guid.
            if (AllowSynchronizedEntities && types.Contains(EntityType.Role))
            {
                if (!roleTypes.Contains(RoleGuids.Plugin))
                {
                    roleTypes.Add(RoleGuids.Plugin);
                }
            }
        }

        /// <summary>
        /// Scans forward from the given container for the first selectable row with a realized
        /// container, or from index 0 when given null.
        /// </summary>
        private ListBoxItem GetNextSelectableItem(ListBoxItem currentItem)
        {
            ListBoxItem nextSelectableItem = null;
            // A null current item starts the scan at -1, so row 0 is tested first.
            int currentIndex = currentItem == null ? -1 : m_lvItems.ItemContainerGenerator.IndexFromContainer(currentItem);

            while (currentIndex + 1 < m_lvItems.Items.Count && nextSelectableItem == null)
            {
                currentIndex++;
                ListBoxItem listBoxItem = m_lvItems.ItemContainerGenerator.ContainerFromIndex(currentIndex) as ListBoxItem;

                if (listBoxItem != null)
                {
                    BrowserItem browserItem = listBoxItem.DataContext as BrowserItem;
                    if (browserItem != null && browserItem.IsSelectable)
                    {
                        nextSelectableItem = listBoxItem;
                    }
                }
            }
            return nextSelectableItem;
        }

        /// <summary>
        /// Decides whether the entity may be renamed from directory flags, configuration,
        /// privileges and the type definition; an entity the proxy cannot find is not editable.
        /// </summary>
        private bool IsEntityNameEditable(Guid id)
        {
            bool enabled = false;
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(id);
            if (entity != null)
            {
                enabled = true;
                bool entityAccessLevelSufficient;

                bool isRenameAllowedOnEntities = EntityBrowserSection.Current.AllowEntityRename;

                // Renaming is refused when disabled in configuration, for shared entities not
                // running or overridden, synchronized, read-only or externally imported people
                // entities, default system entities, and server admins for non-administrators.
                if (isRenameAllowedOnEntities == false ||
                    entity.Shared && !entity.Running ||
                    entity.Shared && entity.SharedOverride ||
                    entity.Synchronised ||
                    entity.IsReadOnly ||
                    (entity.Type == EntityType.ServerAdmin && !((IBOPrivilegedEntity)Proxy.EntityManager.CurrentUser).IsAdministrator) ||
                    (entity.IsImportedFromExternalSystem &&
                        (entity.Type == EntityType.User ||
                            entity.Type == EntityType.UserGroup ||
                            entity.Type == EntityType.Cardholder ||
                            entity.Type == EntityType.CardholderGroup)) ||
                    entity.EntityGuid.IsDefaultSystemGuid())
                {
                    enabled = false;
                }

                // Cardholder and credential names additionally need their dedicated name privilege
                // on that entity.
                switch (entity.Type)
                {
                    case EntityType.Cardholder:
                        entityAccessLevelSufficient = Workspace.Privileges.HasPrivilege(entity.EntityGuid, Synergis.Common.Enumerations.Privilege.ModifyCardholderName);
                        break;
                    case EntityType.Credential:
                        entityAccessLevelSufficient = Workspace.Privileges.HasPrivilege(entity.EntityGuid, Synergis.Common.Enumerations.Privilege.ModifyCredentialName);
                        break;
                    default:
                        entityAccessLevelSufficient = true;
                        break;
                }

                // A type definition marked as not name-editable blocks renaming even when every
                // check above passed.
                EntityTypeDefinition typeDef = GlobalTypes.GetEntityDefinition(entity.Type);
                if (!entityAccessLevelSufficient || (typeDef != null && !typeDef.IsNameEditable))
                {
                    enabled = false;
                }
            }

            return enabled;
        }

        /// <summary>
        /// Focuses the next selectable row only if it lies beneath the selected row in the tree.
        /// </summary>
        private void MoveToNextSelectableItemUnderCurrentItem()
        {
            BrowserItem selectedBrowserItem = m_lvItems.SelectedItem as BrowserItem;
            if (selectedBrowserItem != null)
            {
                ListBoxItem listBoxItem = m_lvItems.ItemContainerGenerator.ContainerFromItem(selectedBrowserItem) as ListBoxItem;
                ListBoxItem nextSelectableListBoxItem = GetNextSelectableItem(listBoxItem);

                if (nextSelectableListBoxItem != null)
                {
                    BrowserItem nextSelectableBrowserItem = m_lvItems.ItemContainerGenerator.ItemFromContainer(nextSelectableListBoxItem) as BrowserItem;

                    // Walks up from the candidate; with the selected row at level 1, a level 3 row
                    // whose grandparent is that row qualifies, while a level 1 sibling stops at
                    // once.
                    BrowserItem parentMostItem = nextSelectableBrowserItem.Parent;
                    while (parentMostItem != null)
                    {
                        if (parentMostItem == selectedBrowserItem)
                        {
                            break;
                        }
                        else if (parentMostItem.Level <= selectedBrowserItem.Level)
                        {
                            break;
                        }
                        else
                        {
                            parentMostItem = parentMostItem.Parent;
                        }
                    }

                    if (parentMostItem == selectedBrowserItem)
                    {
                        nextSelectableListBoxItem.Focus();
                    }
                }
            }
        }

        #region DragDropManager event handlers

        /// <summary>
        /// Adapts the manager's callback to OnBeforeDrag so the same rules apply to every drag.
        /// </summary>
        private object OnDragDropManagerBeforeDrag(object source, out bool cancel)
        {
            return OnBeforeDrag(source, out cancel);
        }

        private void OnDragDropDragCompleted(object sender, EventArgs e)
        {
            if (DragCompleted != null)
            {
                DragCompleted(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Highlights are applied through the presenter; a null list is passed on unchanged.
        /// </summary>
        private void OnHighlightedItemsChanged()
        {
            if (m_presenter != null)
            {
                m_presenter.HighlightItems(HighlightedItems, true);
            }
        }

        /// <summary>
        /// Forces false when renaming is unavailable, whatever value was requested.
        /// </summary>
        private bool OnIsEditableCoerceValue(bool newValue)
        {
            if (!CanRenameEntities)
            {
                return false;
            }

            return newValue;
        }

        /// <summary>
        /// Returns the guid to store as SelectedEntity: the current one when a preview handler
        /// cancels, the requested one when a selectable row holds it, and Guid.Empty otherwise.
        /// </summary>
        private Guid OnSelectedEntityCoerceValue(Guid newValue)
        {
            IList<BrowserItem> items;
            // The list box is put back on the last accepted row under the ignore flag, so the
            // rollback does not re-enter the selection handler.
            if (PreviewSelectionChanged != null)
            {
                CancelEventArgs canceled = new CancelEventArgs();
                PreviewSelectionChanged(this, canceled);
                if (canceled.Cancel)
                {
                    if (m_lastSelectItem != null)
                    {
                        try
                        {
                            m_ignoreListBoxSelectionChangedEvent = true;
                            m_lvItems.SetSelectedItems(new List<BrowserItem> { m_lastSelectItem });
                        }
                        finally
                        {
                            m_ignoreListBoxSelectionChangedEvent = false;
                        }
                    }
                    return SelectedEntity;
                }
            }

            // A guid found only on non-selectable rows, such as grouping rows, is treated as not
            // selectable.
            if (TryGetValue(newValue, out items))
            {
                // the item is found in the list, we can set it as our new selected item. Otherwise, we clear the selection
                foreach (BrowserItem subItem in items)
                {
                    if (subItem.IsSelectable)
                        return newValue;
                }
            }


            return Guid.Empty;
        }

        /// <summary>
        /// Steps by increment until a non-empty selectable row is found or the list ends; from
        /// index 3 with increment -1 and row 2 unusable, row 1 is selected.
        /// </summary>
        private void SelectEntity(int increment)
        {
            bool stop = false;
            int current = m_lvItems.SelectedIndex + increment;
            while (stop == false)
            {
                if (current >= 0 && m_lvItems.Items.Count > current)
                {
                    BrowserItem item = m_lvItems.Items[current] as BrowserItem;
                    if (item != null && item.IsEmpty == false && item.IsSelectable == true)
                    {
                        SelectEntity(item.Guid);
                        m_lvItems.ScrollToIndex(current);
                        stop = true;
                    }
                    else
                    {
                        current += increment;
                    }
                }
                else
                {
                    stop = true;
                }
            }
        }

        /// <summary>
        /// Selects the rows for a context: all selectable instances in multiple mode, only the
        /// first instance in single mode.
        /// </summary>
        private void SelectEntityInternal(BrowserItemContext context)
        {
            IList<BrowserItem> itemCollection;

            if (TryGetValue(context, out itemCollection))
            {
                // In multiple mode the list box change is hidden from the selection handler, so
                // m_selectedEntities and SelectionChanged are handled here instead.
                if (SelectionMode != System.Windows.Controls.SelectionMode.Single)
                {
                    m_selectedEntities.Clear();
                    m_selectedEntities.Add(context.EntityGuid);
                    var availableBrowserItems = new List<BrowserItem>();
                    foreach (BrowserItem item in itemCollection)
                    {
                        if (item.IsSelectable == true)
                        {
                            availableBrowserItems.Add(item);
                        }
                    }

                    try
                    {
                        m_ignoreListBoxSelectionChangedEvent = true;
                        m_lvItems.SetSelectedItems(availableBrowserItems);
                    }
                    finally
                    {
                        m_ignoreListBoxSelectionChangedEvent = false;
                    }

                    OnSelectionChanged();
                }
                else
                {
                    // In single mode the first instance is used only if it is selectable; other
                    // instances are not tried.
                    if (itemCollection.Count > 0 && itemCollection[0].IsSelectable == true)
                    {
                        IsUserSelectionChanged = false;
                        try
                        {
                            m_lvItems.SelectedItem = itemCollection[0];
                        }
                        finally
                        {
                            IsUserSelectionChanged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the new name on the entity; a rejected name shows a message and returns false, and
        /// renaming a SecurityDesk or Mailbox may also rename its dependent devices.
        /// </summary>
        private bool SetEntityName(IBOEntity boEntity, string newName)
        {
            if (boEntity == null || string.IsNullOrEmpty(newName))
            {
                return false;
            }

            try
            {
                boEntity.Name = newName;
            }
            catch (DirectoryProxyException e)
            {
                string message = e.Message;
                string caption = e.Message;
                EmoMessageBoxImage emoMessageBoxImage = EmoMessageBoxImage.Error;

                // Invalid user-name errors list each invalid character followed by a space,
                // inserted into the error message's format placeholder.
                if (e.Error.ErrorType == ErrorType.InvalidUserNameCharacters)
                {
                    caption = TLanguage.GetString(4807);
                    emoMessageBoxImage = EmoMessageBoxImage.Warning;

                    StringBuilder invalidCharacters = new StringBuilder();
                    foreach (char invalidCharacter in GlobalDefinitions.InvalidUserNameCharacters)
                    {
                        invalidCharacters.Append(invalidCharacter);
                        invalidCharacters.Append(" ");
                    }
                    message = string.Format(message, invalidCharacters);
                }
                // When caption and message are equal, the message is emptied so the same text is
                // not shown twice.
                if (caption == message)
                {
                    message = "";
                }

                EmoMessageBox.Show(caption, message, TLanguage.GetString(19), emoMessageBoxImage);
                return false;
            }

            // Check if we need to rename all the embedded children devices of a SAS unit, which is derived from the Mailbox device.
            if (boEntity.Type == EntityType.SecurityDesk || boEntity.Type == EntityType.Mailbox)
            {
                bool? renameDependantDevices = null;
                AskYesNo answer = AskYesNo.Never;

                // A missing UserInteraction options group leaves the answer at Never, which means
                // ask every time.
                if (Workspace.Options["UserInteraction"] != null)
                {
                    answer = (AskYesNo)Workspace.Options["UserInteraction"]["RenameAllDevicesInsideUnit"];
                }

                switch (answer)
                {
                    case AskYesNo.Never:

                        EmoMessageBoxResult result = EmoMessageBox.Show(
                            TLanguage.GetString(6739),
                            "",
                            TLanguage.GetString(1739),    // Yes
                            TLanguage.GetString(1740),    // No
                            "",
                            TLanguage.GetString(2569),    // Remember this option for this session
                            EmoMessageBoxImage.Question,
                            EmoMessageBoxInput.Optional);

                        // Only the first button counts as yes; with the remember option checked,
                        // the answer is stored as AlwaysYes or AlwaysNo for later renames.
                        renameDependantDevices = result.Input == EmoMessageBoxInput.Button1;

                        if (result.IsOptionalChecked)
                        {
                            IOptionsExtension options = Workspace.Options["UserInteraction"];
                            if (options != null)
                            {
                                options["RenameAllDevicesInsideUnit"] = renameDependantDevices == true ? AskYesNo.AlwaysYes : AskYesNo.AlwaysNo;
                            }
                        }

                        break;
                    case AskYesNo.AlwaysYes:
                        renameDependantDevices = true;
                        break;
                    case AskYesNo.AlwaysNo:
                        renameDependantDevices = false;
                        break;
                }

                if (renameDependantDevices == true)
                {
                    TEntityHelper.RenameDependantDevices(boEntity, Proxy, newName);
                }
            }
            return true;
        }

        /// <summary>
        ///     Handles setting edit state on selected item.
        /// </summary>
        /// <param name="value">True to put selected item into edit mode, else turn off edit mode.</param>
        /// <returns>True if the item could be put into edit mode, false otherwise.</returns>
        private bool SetSelectedItemEditMode(bool value)
        {
            BrowserItem item = m_lvItems.SelectedItem as BrowserItem;
            if (item != null)
            {
                item.IsInEditMode = value;
                // Edit state is kept both on the row and in the presenter, which other handlers
                // check to block drags and key navigation.
                m_presenter.IsInEditMode = value;
                if (value == true)
                {
                    // The name is captured only when entering edit mode; the text box uses it as
                    // initial text and OnEndRenameEntity compares against it.
                    m_renamedEntityPreviousName = item.Name;
                }

                // Focus returns to the list in both directions.
                m_lvItems.Focus();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handlers are attached once in the constructor and removed in Dispose through
        /// UnsubscribeDragDropManager.
        /// </summary>
        private void SubscribeDragDropManager()
        {
            if (m_dragDropManager != null)
            {
                m_dragDropManager.ProcessDrop += OnDragDropManagerProcessDrop;
                m_dragDropManager.ProcessDragEnter += OnDragDropManagerProcessDragEnter;
                m_dragDropManager.ProcessDragOver += OnDragDropManagerProcessDragOver;
                m_dragDropManager.ProcessDragLeave += OnDragDropManagerProcessDragLeave;
                m_dragDropManager.BeforeDrag += OnDragDropManagerBeforeDrag;
                m_dragDropManager.BeforeCreateDragAdorner += OnDragDropBeforeCreateDragAdorner;
                m_dragDropManager.DragCompleted += OnDragDropDragCompleted;
            }
        }

        /// <summary>
        /// Subscribes to presenter events the browser reacts to; QueryCompleted and the
        /// query-launched handlers are wired separately.
        /// </summary>
        private void SubscribePresenter()
        {
            if (m_presenter != null)
            {
                m_presenter.IsFilteredChanged += OnPresenterIsFilteredChanged;
                m_presenter.Error += OnPresenterError;
                m_presenter.BeforeQueryLaunched += OnPresenterBeforeQueryLaunched;
                m_presenter.ProviderChanged += OnPresenterProviderChanged;
                m_presenter.ScrollToTop += OnPresenterScrollToTop;
            }
        }

        /// <summary>
        /// Only the login events are used, so editability and refreshes follow the login state.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn += OnProxyLogOn;
                Proxy.LoggedOff += OnProxyLogOff;
            }
        }

        /// <summary>
        /// Looks up rows for the guid with no specific partition.
        /// </summary>
        private bool TryGetValue(Guid id, out IList<BrowserItem> items)
        {
            return TryGetValue(new BrowserItemContext(id), out items);
        }

        private bool TryGetValue(BrowserItemContext context, out IList<BrowserItem> items)
        {
            bool retVal = false;
            items = null;
            if (m_presenter != null)
            {
                // The provider returns every row showing the entity, which can be several when it
                // appears under different parents or partitions.
                retVal = m_presenter.Provider.TryGetValue(context.EntityGuid, out items);
            }

            // Rows are narrowed to the requested partition only when at least one matches; for
            // partition P3 with rows only in P1 and P2, all rows are kept.
            if (context.SpecificPartition != Guid.Empty && items != null && items.Any(item => item.SpecificPartition == context.SpecificPartition))
            {
                items = items.Where(item => item.SpecificPartition == context.SpecificPartition).ToList();
            }

            return retVal;
        }

        /// <summary>
        /// Mirror of SubscribeDragDropManager, called during Dispose before the manager is
        /// released.
        /// </summary>
        private void UnsubscribeDragDropManager()
        {
            if (m_dragDropManager != null)
            {
                m_dragDropManager.ProcessDrop -= OnDragDropManagerProcessDrop;
                m_dragDropManager.ProcessDragEnter -= OnDragDropManagerProcessDragEnter;
                m_dragDropManager.ProcessDragOver -= OnDragDropManagerProcessDragOver;
                m_dragDropManager.ProcessDragLeave -= OnDragDropManagerProcessDragLeave;
                m_dragDropManager.BeforeDrag -= OnDragDropManagerBeforeDrag;
                m_dragDropManager.BeforeCreateDragAdorner -= OnDragDropBeforeCreateDragAdorner;
                m_dragDropManager.DragCompleted -= OnDragDropDragCompleted;
            }
        }

        /// <summary>
        /// Mirror of SubscribePresenter, called during Dispose before the presenter is released.
        /// </summary>
        private void UnsubscribePresenter()
        {
            if (m_presenter != null)
            {
                m_presenter.IsFilteredChanged -= OnPresenterIsFilteredChanged;
                m_presenter.Error -= OnPresenterError;
                m_presenter.BeforeQueryLaunched -= OnPresenterBeforeQueryLaunched;
                m_presenter.ProviderChanged -= OnPresenterProviderChanged;
                m_presenter.ScrollToTop -= OnPresenterScrollToTop;
            }
        }

        /// <summary>
        /// Must run while Proxy is still set, since it does nothing when Proxy is null.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn -= OnProxyLogOn;
                Proxy.LoggedOff -= OnProxyLogOff;
            }
        }

        /// <summary>
        /// Shows the advanced search, text search, clear and partitions buttons to match the typed
        /// text and the presenter's filter state.
        /// </summary>
        private void UpdateFilterButtons()
        {
            if (Presenter != null)
            {
                // The typed text counts as edited when it differs from the applied filter: typing
                // cam with no filter applied shows text search and hides advanced search and
                // clear.
                bool isFilterEditionModified = m_tbFilter.Text != Presenter.TextFilter;

                if (string.IsNullOrEmpty(m_tbFilter.Text) && string.IsNullOrEmpty(Presenter.TextFilter))
                {
                    isFilterEditionModified = false;
                }

                // Hidden rather than Collapsed keeps the button's space, so the search bar does
                // not shift when buttons swap.
                m_btnAdvancedSearch.Visibility = (FeatureAvailabilityManager.Instance.IsAvailable("CCAE7CF2-F837-4CDD-85E9-4DE1EF55FCA9") && IsAdvancedSearchAvailable && IsCustomFilterEnabled && !m_presenter.IsFiltered && !isFilterEditionModified) ? Visibility.Visible : Visibility.Hidden;
                m_btnTextSearch.Visibility = (IsCustomFilterEnabled && isFilterEditionModified) ? Visibility.Visible : Visibility.Hidden;
                // The clear button appears only while a filter is applied, the typed text matches
                // it, and cancelling is allowed.
                m_btnClearTextSearch.Visibility = (!CannotCancelFilter && m_presenter.IsFiltered && !isFilterEditionModified) ? Visibility.Visible : Visibility.Hidden;
                // The partitions toggle collapses while a filter is active.
                m_btnShowPartitions.Visibility = (CanShowPartitions && !m_presenter.IsFiltered) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion
    }
}
