/*
 * Wraps an entity browser inside a container combo box so that one entity can be picked from a
 * drop-down. It keeps three things in step: the SelectedEntity dependency property, the browser's
 * own selection, and the combo's displayed name, icon and foreground. Selection flows both ways:
 * property changes are pushed into the browser and browser changes are written back to the
 * property, with the m_isUserSelection flag marking which side started a change so that it is not
 * sent back. Browser refreshes are put off until the drop-down opens or a first-entity selection
 * is requested, and a pending selection context is carried into that refresh. Initialize must be
 * called with a workspace before names, icons, colours and server update tracking work; until then
 * the display methods return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Windows.Data.Converters;
using Color = System.Windows.Media.Color;
using ContainerComboBox = Lantedor.Platform.Windows.Controls.ContainerComboBox;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Combo box hosting an entity browser to select a single entity
    /// </summary>
    public class ComboEntityBrowser : ContentControl
    {
        #region Private members

        /// <summary>
        /// Loaded once by the static constructor. The instance constructor reads the types-combo
        /// item template and the combo style from it, so every instance depends on it having
        /// loaded.
        /// </summary>
        private static readonly ResourceDictionary ResourcesProvider;
        /// <summary>
        /// Shared by all instances and added to each instance's local resources. It stays null when
        /// the dictionary or the application's base style cannot be found.
        /// </summary>
        private static readonly Style s_scrollViewerStyle;

        #endregion

        #region Data members

        /// <summary>
        /// The visible combo. Its only item is the grid holding the browser and the types combo, so
        /// the whole browser lives inside the drop-down.
        /// </summary>
        private readonly ContainerComboBox m_combo = new ContainerComboBox();
        /// <summary>
        /// Holds the copies of the type lists that are used while CanFilterEntityType is on, and
        /// applies the type filter chosen in m_typesCombo.
        /// </summary>
        private readonly MultiViewEntityBrowserPresenter m_presenter = new MultiViewEntityBrowserPresenter();
        /// <summary>
        /// Dispose sets this to null, which is why several members test it before use.
        /// </summary>
        protected EntityBrowser m_browser = new EntityBrowser();
        /// <summary>
        /// Appended to the selected entity's name by RefreshDisplayedText; the ExtraTextTag getter
        /// returns an empty string instead of null.
        /// </summary>
        private string m_extraTextTag = string.Empty;
        /// <summary>
        /// Small type picker drawn over the top-right corner of the browser; it is visible only
        /// while CanSelectEntityType is true.
        /// </summary>
        private System.Windows.Controls.ComboBox m_typesCombo = new System.Windows.Controls.ComboBox();
        /// <summary>
        /// Context of the last selection handled by OnSelectedEntityChanged.
        /// OnBrowserSelectionChanged compares it with the browser's context to catch a change of
        /// context for the same entity Guid.
        /// </summary>
        private BrowserItemContext m_selectedEntityContext;
        #endregion

        #region Events

        /// <summary>
        /// Raised when the combo drop down closes
        /// </summary>
        public event EventHandler DropDownClosed;

        /// <summary>
        /// Raised when the combo drop down opens
        /// </summary>
        public event EventHandler DropDownOpened;

        /// <summary>
        /// Raised when the main selection is changed
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised when the entity browser refreshed the data
        /// </summary>
        public event EventHandler Refreshed;

        /// <summary>
        /// Raised when a query is applied to a filter
        /// </summary>
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        /// <summary>
        /// Raised when a query is applied to a search
        /// </summary>
        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeSearchQueryLaunched;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Dependency property for the <see cref="CanConfigure"/> property
        /// </summary>
        public static readonly DependencyProperty CanConfigureProperty =
            DependencyProperty.Register(
                "CanConfigure",
                typeof(bool),
                typeof(ComboEntityBrowser),
                new PropertyMetadata(false, OnPropertyCanConfigureChanged));

        /// <summary>
        /// Dependency property for the <see cref="CanFilterEntityType"/> property
        /// </summary>
        public static readonly DependencyProperty CanFilterEntityTypeProperty =
            DependencyProperty.Register(
                "CanFilterEntityType",
                typeof(bool),
                typeof(ComboEntityBrowser),
                new PropertyMetadata(false, OnPropertyCanFilterEntityTypeChanged));

        /// <summary>
        /// Dependency property for the <see cref="CanSelectEntityType"/> property
        /// </summary>
        public static readonly DependencyProperty CanSelectEntityTypeProperty =
            DependencyProperty.Register(
                "CanSelectEntityType",
                typeof(bool),
                typeof(ComboEntityBrowser),
                new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for the <see cref="EmptySelectionMessage"/> property
        /// </summary>
        public static readonly DependencyProperty EmptySelectionMessageProperty =
            DependencyProperty.Register(
                "EmptySelectionMessage",
                typeof(string),
                typeof(ComboEntityBrowser),
                new PropertyMetadata(TLanguage.GetString(494), OnPropertyEmptySelectionMessageChanged));

        /// <summary>
        /// Dependency property for the <see cref="IsCustomFilterEnabled"/> property
        /// </summary>
        public static readonly DependencyProperty IsCustomFilterEnabledProperty =
            DependencyProperty.Register(
                "IsCustomFilterEnabled",
                typeof(bool),
                typeof(ComboEntityBrowser),
                new PropertyMetadata(true, OnPropertyIsCustomFilterEnabledChanged));

        /// <summary>
        /// Dependency property for the <see cref="SelectedEntity"/> property
        /// </summary>
        public static readonly DependencyProperty SelectedEntityProperty =
            DependencyProperty.Register(
                "SelectedEntity",
                typeof(Guid),
                typeof(ComboEntityBrowser),
                new PropertyMetadata(OnPropertySelectedEntityChanged));

        /// <summary>
        /// Dependency property for the <see cref="SupportsTransparency"/> property
        /// </summary>
        private static readonly DependencyProperty SupportsTransparencyProperty =
            DependencyProperty.Register(
                "SupportsTransparency",
                typeof(bool),
                typeof(ComboEntityBrowser),
                new PropertyMetadata(true, OnPropertySupportsTransparencyChanged));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether to allow shared property owners or not
        /// </summary>
        public bool AllowSharedEntities
        {
            get { return m_browser.AllowSharedEntities; }
            set { m_browser.AllowSharedEntities = value; }
        }

        /// <summary>
        /// Gets or sets whether to allow synchronized entities or not
        /// </summary>
        public bool AllowSynchronizedEntities
        {
            get { return m_browser.AllowSynchronizedEntities; }
            set { m_browser.AllowSynchronizedEntities = value; }
        }

        /// <summary>
        /// Gets or sets if the offline entities should be shown or not
        /// </summary>
        public bool AreOfflineEntitiesShown
        {
            get { return m_browser.AreOfflineEntitiesShown; }
            set { m_browser.AreOfflineEntitiesShown = value; }
        }

        /// <summary>
        /// Gets or sets if the content should auto-update itself when it's asynchronously refreshed (delay timer)
        /// </summary>
        public bool AutoUpdate
        {
            get { return m_browser.AutoUpdate; }
            set { m_browser.AutoUpdate = value; }
        }

        /// <summary>
        /// the browser will not allow to close filter when the mouse is outside the borders;
        /// </summary>
        public bool CannotCancelFilter
        {
            get { return m_browser.CannotCancelFilter; }
            set { m_browser.CannotCancelFilter = value; }
        }

        /// <summary>
        /// Gets or sets whether the edit menu configuration is shown or not
        /// </summary>
        public bool CanConfigure
        {
            get { return (bool)GetValue(CanConfigureProperty); }
            set { SetValue(CanConfigureProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the entity type is available to be changed
        /// </summary>
        public bool CanFilterEntityType
        {
            get { return (bool)GetValue(CanFilterEntityTypeProperty); }
            set { SetValue(CanFilterEntityTypeProperty, value); }
        }

        /// <summary>
        /// Private and set only by UpdateEntityTypes; the constructor binds the types combo's
        /// Visibility to it by name.
        /// </summary>
        private bool CanSelectEntityType
        {
            get { return (bool)GetValue(CanSelectEntityTypeProperty); }
            set { SetValue(CanSelectEntityTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the map should be shown or not
        /// </summary>
        public bool CanShowMap
        {
            get { return m_browser.CanShowMap; }
            set { m_browser.CanShowMap = value; }
        }

        /// <summary>
        /// Gets or sets if the combo browser can show partitions or not
        /// </summary>
        public bool CanShowPartitions
        {
            get { return m_browser.CanShowPartitions; }
            set { m_browser.CanShowPartitions = value; }
        }

        /// <summary>
        /// Gets the text that is displayed when the selection is empty (SelectedEntity == Guid.Empty)
        /// This property is a dependency property and supports data binding
        /// </summary>
        public string EmptySelectionMessage
        {
            get { return (string)GetValue(EmptySelectionMessageProperty); }
            set { SetValue(EmptySelectionMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the list of the external systems that can own the entities
        /// </summary>
        public List<ExternalSystemType> EntityOwnerTypes
        {
            get { return m_browser.EntityOwnerTypes; }
            set { m_browser.EntityOwnerTypes = value; }
        }

        /// <summary>
        /// Gets the set of EntityTypes authorized in this browser.
        /// </summary>
        public IEntityTypeCollection EntityTypes
        {
            get
            {
                // The source switches with CanFilterEntityType: either the presenter's copy,
                // filled when the switch turns on, or the browser's own list. Types added to the
                // browser's list after the switch is on are not copied to the presenter's list.
                return CanFilterEntityType ? m_presenter.EntityTypes : m_browser.EntityTypes;
            }
        }

        /// <summary>
        /// Gets or sets the list of unacceptable items for this control
        /// </summary>
        public List<Guid> ExcludedEntities
        {
            get { return m_browser.ExcludedEntities; }
            set { m_browser.ExcludedEntities = value; }
        }

        /// <summary>
        /// Gets or sets the text appended to the displayed name of the selected entity
        /// </summary>
        public string ExtraTextTag
        {
            get { return m_extraTextTag ?? string.Empty; }
            set
            {
                m_extraTextTag = value;
                // The new tag is drawn at once; before Initialize, RefreshDisplayedText returns
                // without changing anything.
                RefreshDisplayedText();
            }
        }

        /// <summary>
        /// Gets or sets whether the advanced search button is available or not
        /// </summary>
        public bool IsAdvancedSearchAvailable
        {
            get { return m_browser.IsAdvancedSearchAvailable; }
            set { m_browser.IsAdvancedSearchAvailable = value; }
        }

        /// <summary>
        /// Gets whether the control is initialized and is ready to run.
        /// </summary>
        public bool IsConfigured
        {
            // Stays false until Initialize has supplied Proxy and the list that EntityTypes
            // currently returns holds at least one type.
            get { return Proxy != null && EntityTypes.Count > 0; }
        }

        /// <summary>
        /// Gets or sets whether the custom filter is enabled or not
        /// </summary>
        public bool IsCustomFilterEnabled
        {
            get { return (bool)GetValue(IsCustomFilterEnabledProperty); }
            set { SetValue(IsCustomFilterEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether Guid.Empty can be returned as a selection or not
        /// (Default: false)
        /// </summary>
        public bool IsEmptyGuidAllowed
        {
            get { return m_browser.IsEmptyGuidAllowed; }
            set { m_browser.IsEmptyGuidAllowed = value; }
        }

        /// <summary>
        /// enable/disable the search feature
        /// </summary>
        public bool IsSearchAllowed
        {
            get { return m_browser.IsSearchAllowed; }
            set { m_browser.IsSearchAllowed = value; }
        }

        /// <summary>
        /// Gets the EntityBrowserProvider used by this control.
        /// </summary>
        public EntityBrowserProvider Provider
        {
            get { return m_browser.Provider; }
        }

        /// <summary>
        /// Gets or sets a list of role types that can be extracted from the datastore
        /// </summary>
        public List<Guid> RoleTypes
        {
            get
            {
                // Uses the same source switch as EntityTypes. The setter replaces the list only on
                // the side that is active now, so toggling CanFilterEntityType afterwards makes
                // the getter return the other list.
                return CanFilterEntityType ? m_presenter.RoleTypes : m_browser.RoleTypes;
            }
            set
            {
                if (CanFilterEntityType)
                {
                    m_presenter.RoleTypes = value;
                }
                else
                {
                    m_browser.RoleTypes = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a list of custom entity types. Used only if SelectableEntityTypes contains EntityType.CustomEntity
        /// </summary>
        public List<Guid> CustomEntityTypes
        {
            get { return m_browser.CustomEntityTypes; }
            set { m_browser.CustomEntityTypes = value; }
        }

        /// <summary>
        /// Gets the set of EntityTypes selectable in this browser.
        /// </summary>
        public IEntityTypeCollection SearchableEntityTypes
        {
            get { return m_browser.SearchableEntityTypes; }
            set { m_browser.SearchableEntityTypes = value; }
        }

        /// <summary>
        /// Gets the set of SearchProvider used in this browser
        /// </summary>
        public SearchProviderBase SearchProvider
        {
            get
            {
                return m_browser.SearchProvider;
            }
            set
            {
                m_browser.SearchProvider = value;
            }
        }

        /// <summary>
        /// Gets the SelectableEntitySubTypes.
        /// </summary>
        /// <value>The SelectableEntitySubTypes.</value>
        public ObservableCollection<byte> SelectableEntitySubTypes
        {
            get
            {
                return CanFilterEntityType ? m_presenter.SelectableEntitySubTypes : m_browser.SelectableEntitySubTypes;
            }
        }

        /// <summary>
        /// Gets the collection of viewable entity types.
        /// </summary>
        public ObservableCollection<EntityType> SelectableEntityTypes
        {
            get
            {
                return CanFilterEntityType ? m_presenter.SelectableEntityTypes : m_browser.SelectableEntityTypes;
            }
        }

        /// <summary>
        /// Gets or sets the selected Entities
        /// </summary>
        public IList<Guid> SelectedEntities
        {
            get { return m_browser.SelectedEntities; }
            set { m_browser.SelectedEntities = value; }
        }

        /// <summary>
        /// Gets / Sets the selected entity based on its unique Guid identifier
        /// This property is a dependency property and supports data binding
        /// </summary>
        public Guid SelectedEntity
        {
            get { return (Guid)GetValue(SelectedEntityProperty); }
            set { SetValue(SelectedEntityProperty, value); }
        }

        /// <summary>
        /// Gets the selected entity type's item from the underlated entity browsed.
        /// </summary>
        public BrowserItem SelectedItem
        {
            // Returns the first of the browser's selected items, or null when nothing is selected;
            // the constructor puts the browser in single selection mode.
            get { return m_browser.SelectedEntityItems.FirstOrDefault(); }
        }

        /// <summary>
        /// Gets or sets whether the partition item is displayed in the list
        /// </summary>
        public bool ShowPartitions
        {
            get { return m_browser.ShowPartitions; }
            set { m_browser.ShowPartitions = value; }
        }

        /// <summary>
        /// Gets / Sets whether the combobox is transparent or not
        /// This property is a dependency property and supports data binding
        /// </summary>
        public string SupportsTransparency
        {
            get { return GetValue(SupportsTransparencyProperty).ToString(); }
            set { SetValue(SupportsTransparencyProperty, bool.Parse(value)); }
        }

        /// <summary>
        /// Gets or sets the type of view used in entity browser
        /// </summary>
        public Type ViewType
        {
            get { return m_browser.ViewType; }
            set { m_browser.ViewType = value; }
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Taken from the workspace in Initialize. While it is null, UpdateSelection and
        /// RefreshDisplayedText return without doing anything.
        /// </summary>
        protected IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Returns true if the user interacted with the combo browser and selected a new entity.
        /// </summary>
        public bool IsUserSelectionChanged
        {
            // True while a handler has m_isUserSelection raised, or when the browser reports a
            // user change of its own; always false once Dispose has nulled the browser.
            get { return m_browser != null && (m_isUserSelection || m_browser.IsUserSelectionChanged); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the first instance is created. It loads the shared resources and
        /// builds the scroll viewer style from them.
        /// </summary>
        static ComboEntityBrowser()
        {
            // Initialize the resource dictionary
            ResourcesProvider = Application.LoadComponent(new Uri(
                "Lantedor.Platform.Windows.Controls;;;Component\\EntityBrowser/Resources.xaml",

                UriKind.Relative)) as ResourceDictionary;

            // Initialize the custom scroll viewer style
            if (ResourcesProvider != null)
            {
                // The base style is read from application-wide resources, so Application.Current
                // must exist when the first control is created.
                var piano = Application.Current.Resources["PianoGlassScrollViewerStyle"] as Style;
                if (piano != null)
                {
                    s_scrollViewerStyle = new Style
                    {
                        TargetType = typeof(ScrollViewer),
                        BasedOn = piano
                    };
                    // The derived style inherits everything from the application's style except
                    // the theme's FixScrolling behaviour, which is turned off for scroll viewers
                    // inside this control.
                    s_scrollViewerStyle.Setters.Add(new Setter(Themes.ScrollViewerBehavior.FixScrollingProperty, false));
                }
            }
        }

        /// <summary>
        /// The browser is configured and subscribed before it is placed in the grid. The bindings
        /// are applied last because they refer to both the browser and the container combo.
        /// </summary>
        public ComboEntityBrowser()
        {
            // Attach a bindable property to the control value
            Themes.ControlBehavior.SetValueProperty(this, SelectedEntityProperty.Name);

            // Configure the entity browser component before initializing it!
            m_browser.IsInsideCombo = true;
            // With automatic updates off, the browser refreshes only through RefreshBrowser, which
            // is triggered by the drop-down opening or by SelectFirstEntity.
            m_browser.AutoUpdate = false;
            // Through the ActualHeight binding in ApplyBindings, this fixed height also sets the
            // drop-down's maximum height.
            m_browser.Height = 300;
            m_browser.MinWidth = 200;
            m_browser.ViewType = typeof(EntityBrowserLogicalView);
            // Single selection matches SelectedEntity, which holds one Guid; User is the only type
            // that is selectable at first.
            m_browser.SelectionMode = SelectionMode.Single;
            m_browser.SelectableEntityTypes.Add(EntityType.User);
            m_browser.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_browser.AdvanceSearchAllowMultipleSelection = false;
            m_browser.IsSearchFocused = false;
            SubscribeEntityBrowser();

            // Configure the types combo
            m_typesCombo.ItemTemplate = ResourcesProvider["EntityTypeTemplate"] as DataTemplate;
            // Typing while the types combo has focus jumps to an item by its Name property.
            TextSearch.SetTextPath(m_typesCombo, "Name");
            m_typesCombo.Width = 40;
            // With a width of 40 and a right margin of 24, the picker sits at the top right of the
            // shared grid cell, 24 units in from the edge.
            m_typesCombo.Margin = new Thickness(0, 0, 24, 0);
            m_typesCombo.Style = Application.Current.Resources["PianoGlassFramelessComboBox"] as Style;
            m_typesCombo.HorizontalAlignment = HorizontalAlignment.Right;
            m_typesCombo.VerticalAlignment = VerticalAlignment.Top;
            m_typesCombo.ToolTip = TLanguage.GetString(230);

            // Shows the types combo only while CanSelectEntityType is true, which
            // UpdateEntityTypes sets when there is more than one type to choose from.
            var binding = new Binding("CanSelectEntityType") { Converter = new BoolToVisibilityConverter(), Source = this };
            m_typesCombo.SetBinding(VisibilityProperty, binding);
            // Changes to the presenter's entity types rebuild the types combo through
            // UpdateEntityTypes.
            SubscribeEntityTypes();
            SubscribeTypesCombo();

            // Configure the container combo
            var panel = new Grid();
            // Both children share the grid's single cell, so the types combo is drawn over the
            // browser.
            panel.Children.Add(m_browser);
            panel.Children.Add(m_typesCombo);
            m_combo.Items.Add(panel);

            // Initialize the main component
            Content = m_combo;
            m_combo.StaysOpenOnEdit = true;
            m_combo.Style = ResourcesProvider["ComboEntityBrowserStyle"] as Style;
            // Opening the drop-down runs deferred refreshes; closing it redraws the selection and
            // clears filters.
            SubscribeComboBox();

            // Add a custom scroll viewer to the local resource.
            this.Resources.Add(typeof(ScrollViewer), s_scrollViewerStyle);

            // Link the properties (must be done after creating the combo panel)
            ApplyBindings();

            // Empty selection text
            m_combo.DisplayedText = EmptySelectionMessage;
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            // Releases the subscriptions and the browser. The finalizer call is suppressed because
            // the finalizer path has nothing left to do.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the ComboEntityBrowser control and its members.
        /// </summary>
        /// <param name="disposing">
        /// true to dispose of managed resources, false otherwise (i.e. if called from the finalizer).
        /// </param>
        /// <remarks>
        /// The responsibility to call the Dispose methods has been delegated to a derived class.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path does any work; when called from the finalizer nothing is
            // touched.
            if (disposing)
            {
                // Did you forget to unsubscribe something?
                UnsubscribeProxy();
                UnsubscribeComboBox();
                UnsubscribeEntityTypes();
                UnsubscribeTypesCombo();

                // The null check makes a second Dispose call harmless for the browser part.
                if (m_browser != null)
                {
                    UnsubscribeEntityBrowser();
                    m_browser.Dispose();
                    // Once this is null, GetProvider, SelectEntity, UpdateSelection and
                    // RefreshDisplayedText take their early return.
                    m_browser = null;
                }
            }
        }

        ~ComboEntityBrowser()
        {
            // With false, Dispose does nothing, so the finalizer never touches managed objects.
            Dispose(false);
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// Disables the toplevel control so click actions are ignored.
        /// </summary>
        private static void OnBrowserMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks inside the browser are marked handled so they stop at the browser instead of
            // bubbling on to the container combo and its ancestors.
            e.Handled = true;
        }

        /// <summary>
        /// Disables the toplevel control so click actions are ignored.
        /// </summary>
        private static void OnBrowserMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Matches the button-down handler so that both halves of a click stop at the browser.
            e.Handled = true;
        }

        private static void OnPropertyCanConfigureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every static property callback in this class follows this pattern: it forwards to
            // the instance handler only when the sender is a ComboEntityBrowser.
            if (d is ComboEntityBrowser target)
            {
                target.OnCanConfigureChanged();
            }
        }

        private static void OnPropertyCanFilterEntityTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboEntityBrowser target)
            {
                target.OnCanFilterEntityTypeChanged();
            }
        }

        private static void OnPropertyEmptySelectionMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboEntityBrowser target)
            {
                target.OnEmptySelectionMessageChanged();
            }
        }

        private static void OnPropertyIsCustomFilterEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboEntityBrowser target)
            {
                target.OnIsCustomFilterEnabledChanged((bool)e.NewValue);
            }
        }

        private static void OnPropertySelectedEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboEntityBrowser target)
            {
                target.OnSelectedEntityChanged();
            }
        }

        private static void OnPropertySupportsTransparencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboEntityBrowser target)
            {
                target.OnSupportsTransparencyChanged((bool)e.NewValue);
            }
        }

        protected virtual void OnBrowserRefreshed(IAsyncResult ar)
        {
            // Clearing the flag means the next drop-down opening does not start another refresh.
            m_wasRefreshDelayed = false;

            // Refreshed is raised only when the browser passed a completion result; a null result
            // ends the refresh silently.
            if (ar != null && Refreshed != null)
            {
                Refreshed(this, EventArgs.Empty);
            }
        }

        protected virtual void OnBrowserSelectionCleared(object sender, EventArgs e)
        {
            try
            {
                // The browser's cleared selection is copied into the property while the flag is
                // still down, so OnSelectedEntityChanged treats it as a change that did not come
                // from the browser. The flag is then up while the drop-down closes, and the
                // finally block lowers it even if closing throws.
                SelectedEntity = m_browser.SelectedEntity;
                m_isUserSelection = true;
                m_combo.IsDropDownOpen = false;
            }
            finally
            {
                m_isUserSelection = false;
            }
        }

        protected virtual void OnBrowserCloseRequested(object sender, EventArgs e)
        {
            // The browser asked to close; only the drop-down closes, and the selection is left as
            // it is.
            m_combo.IsDropDownOpen = false;
        }

        private void OnCanConfigureChanged()
        {
            m_browser.CanConfigure = CanConfigure;
        }

        private void OnCanFilterEntityTypeChanged()
        {
            // Only turning the switch on copies anything: the browser's entity types, role types,
            // selectable types and subtypes go into the presenter, so the getters that now read
            // the presenter return the same content. Turning it off copies nothing back.
            if (CanFilterEntityType)
            {
                var entityTypes = m_browser.EntityTypes;
                m_presenter.EntityTypes.Clear();
                // Refilling the presenter's entity types reaches OnEntityTypesCollectionChanged
                // through the subscription made in the constructor.
                m_presenter.EntityTypes.AddRange(entityTypes);

                var roleTypes = m_browser.RoleTypes;
                m_presenter.RoleTypes.Clear();
                m_presenter.RoleTypes.AddRange(roleTypes);

                var selectableEntityType = m_browser.SelectableEntityTypes;
                m_presenter.SelectableEntityTypes.Clear();
                m_presenter.SelectableEntityTypes.AddRange(selectableEntityType);

                var selectableEntitySubType = m_browser.SelectableEntitySubTypes;
                m_presenter.SelectableEntitySubTypes.Clear();
                m_presenter.SelectableEntitySubTypes.AddRange(selectableEntitySubType);
            }
        }

        protected virtual void OnComboBoxDropDownOpened(object sender, EventArgs e)
        {
            // A Refresh call made while the list was hidden was only recorded, and the real
            // refresh happens now. For example, Refresh() without a first-entity request sets
            // m_wasRefreshDelayed; opening the drop-down then calls RefreshBrowser, whose
            // completion callback clears the flag.
            if (m_wasRefreshDelayed)
            {
                RefreshBrowser();
            }

            // The browser's search gets focus each time the list opens, and DropDownOpened is
            // raised again with the combo as sender.
            m_browser.SearchFocus();
            if (DropDownOpened != null)
            {
                DropDownOpened(sender, e);
            }
        }

        /// <summary>
        /// Called when custom filter is enabled or not.
        /// </summary>
        protected void OnIsCustomFilterEnabledChanged(bool newValue)
        {
            // Sets the browser's flag and this control's property to the same value; the TwoWay
            // binding in ApplyBindings links the same pair.
            m_browser.IsCustomFilterEnabled = IsCustomFilterEnabled = newValue;
        }

        /// <summary>
        /// Raises the KeyDown event.
        /// </summary>
        /// <param name="e">Contains the state information and data for the event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Return is marked handled on key down, and again in OnKeyUp, so neither half of the
            // key press reaches this control's ancestors.
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Raises the KeyUp event.
        /// </summary>
        /// <param name="e">Contains the state information and data for the event.</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if (e.Key == Key.Return)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Disables the toplevel control mouse click actions.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // None
        }

        /// <summary>
        /// Disables the toplevel control mouse click actions.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // None
        }

        /// <summary>
        /// Disables the mouse wheel action on the toplevel control.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // None
        }

        /// <summary>
        /// Raises the PreviewKeyDown event.
        /// </summary>
        /// <param name="e">Contains the state information and data for the event.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // PreviewKeyDown runs before the inner combo sees the key, so marking it handled here
            // also stops the inner combo's own KeyDown handling for these keys.
            base.OnPreviewKeyDown(e);

            switch (e.Key)
            {
                case Key.Escape:
                    // Escape closes the drop-down without changing the selection.
                    m_combo.IsDropDownOpen = false;
                    e.Handled = true;
                    break;

                case Key.Up:
                    // Up and Down step through the browser's entities whether or not the drop-down
                    // is open.
                    m_browser.SelectPreviousEntity();
                    e.Handled = true;
                    break;

                case Key.Down:
                    m_browser.SelectNextEntity();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Raises the PreviewMouseWheel event.
        /// </summary>
        /// <param name="e">Contains the state information and data for the event.</param>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);

            // OK, we are checking if this control is hidden by another control over it such like a floating
            // drop down we don't what's going inside it so all mouse wheel actions should be disabled.
            if (e.Handled == false && m_combo.IsDropDownOpen == false && m_combo.IsFocused == true)
            {
                // With no selection, the first wheel turn selects the first entity whatever its
                // direction.
                if (m_browser.SelectedEntity == Guid.Empty)
                {
                    m_browser.SelectFirstEntity();
                }
                else if (e.Delta < 0)
                {
                    // A negative Delta (wheel turned toward the user) moves to the next entity,
                    // and a positive one moves to the previous entity.
                    m_browser.SelectNextEntity();
                    // The flag is set after the move because the browser's selection handlers
                    // lower it in their finally blocks; setting it here leaves
                    // IsUserSelectionChanged true after a wheel change.
                    m_isUserSelection = true;
                }
                else
                {
                    m_browser.SelectPreviousEntity();
                    m_isUserSelection = true;
                }
                // Handled so that the wheel turn is consumed by the selection change.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when the selected entity changed.
        /// </summary>
        protected void OnSelectedEntityChanged()
        {
            // Picks the context for the new value: the browser's own context if it has one, else
            // the pending context left by SelectEntity or Refresh(Guid), else a context for
            // SelectedEntity with an empty partition.
            m_selectedEntityContext = m_browser.SelectedEntityContext ?? m_entityToSelect ?? new BrowserItemContext(SelectedEntity, Guid.Empty);

            // Before the browser's first refresh the value cannot be shown in its list, so it is
            // stored as the pending selection that RefreshBrowser passes into the refresh.
            if (!m_browser.Refreshed)
            {
                if (m_entityToSelect == null || m_entityToSelect.EntityGuid != SelectedEntity)
                {
                    m_entityToSelect = new BrowserItemContext(SelectedEntity);
                }
            }
            else if (!m_isUserSelection)
            {
                // After a refresh, a value that did not come from the browser (flag down) is
                // pushed into it; a value that came from the browser is not sent back.
                m_browser.SelectEntity(SelectedEntity);
            }

            // Name, icon and colour are updated before SelectionChanged is raised, so its handlers
            // see the final display.
            UpdateSelection();
            OnSelectionChanged();
        }

        protected virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when support transparency changed.
        /// </summary>
        protected void OnSupportsTransparencyChanged(bool newValue)
        {
            // The combo's transparency follows this property.
            m_combo.SupportsTransparency = newValue;
        }

        /// <summary>
        /// Called when the browser finished querying its data.
        /// </summary>
        protected virtual void OnQueryCompleted()
        {
            // none
        }

        #endregion

        #region MultiViewEntityBrowserPresenter events handlers

        private void OnBrowserBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            if (BeforeQueryLaunched != null)
            {
                // The browser's sender and arguments are passed on unchanged.
                BeforeQueryLaunched(sender, e);
            }
        }

        private void OnBrowserQueryCompleted(object sender, EventArgs e)
        {
            // Lets derived classes react through the virtual OnQueryCompleted, which does nothing
            // in this class.
            OnQueryCompleted();
        }

        private void OnBrowserBeforeSearchQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
            if (BeforeSearchQueryLaunched != null)
            {
                BeforeSearchQueryLaunched(sender, e);
            }
        }

        #endregion

        #region EntityBrowser events handlers

        void OnBrowserEntityItemClicked(object sender, EventArgs<Guid> e)
        {
            try
            {
                // The flag is up while the drop-down closes, so handlers that run during the close
                // see IsUserSelectionChanged as true; the finally block lowers it even if closing
                // throws.
                m_isUserSelection = true;
                m_combo.IsDropDownOpen = false;
            }
            finally
            {
                m_isUserSelection = false;
            }
        }

        private void OnBrowserIsEmptyGuidAllowedChanged(object sender, EventArgs e)
        {
            if (m_browser != null)
            {
                // Whether an empty selection shows the message or a blank depends on
                // IsEmptyGuidAllowed, so the text is evaluated again.
                EnsureValidEmptyComboText(m_browser.SelectedEntity);
            }
        }

        private void OnBrowserPopupOpened(object sender, EventArgs eventArgs)
        {
            // When the browser opens a popup of its own, the drop-down is closed.
            m_combo.IsDropDownOpen = false;
        }

        private void OnBrowserSelectionChanged(object sender, EventArgs e)
        {
            // An empty browser selection is ignored here; clearing reaches SelectedEntity through
            // OnBrowserSelectionCleared instead.
            if (m_browser.SelectedEntity == Guid.Empty)
            {
                return;
            }

            try
            {
                // The flag stays up for the whole handler, so the OnSelectedEntityChanged calls
                // below do not push the value back into the browser.
                m_isUserSelection = true;

                if (SelectedEntity != m_browser.SelectedEntity)
                {
                    SelectedEntity = m_browser.SelectedEntity;
                    // If the property no longer holds the browser's value after the assignment,
                    // the browser is moved to the property's value so that both sides agree.
                    if (SelectedEntity != m_browser.SelectedEntity)
                    {
                        m_browser.SelectEntity(SelectedEntity);
                    }
                }
                else if (m_selectedEntityContext == null || !m_selectedEntityContext.Equals(m_browser.SelectedEntityContext))
                {
                    // The Guid is unchanged but the context differs, so the property raises no
                    // change. OnSelectedEntityChanged is called directly to record the new
                    // context, redraw and raise SelectionChanged.
                    OnSelectedEntityChanged();
                }
            }
            finally
            {
                m_isUserSelection = false;
            }
        }

        protected void OnComboDropDownClosed(object sender, EventArgs e)
        {
            // Redraws the closed combo from the current SelectedEntity.
            UpdateSelection();

            // A filter left in the browser is cleared on close unless CannotCancelFilter is set.
            // The Refresh that follows is only recorded unless a first-entity selection was
            // requested, so the unfiltered list loads at the next opening.
            if (m_browser.IsFiltered && m_browser.CannotCancelFilter == false)
            {
                ClearFilter();
                Refresh();
            }

            if (DropDownClosed != null)
            {
                DropDownClosed(sender, e);
            }
        }

        #endregion

        #region Property Changed Handlers

        private void OnEmptySelectionMessageChanged()
        {
            // Only has an effect while the browser's selection is empty.
            EnsureValidEmptyComboText(m_browser.SelectedEntity);
        }

        #endregion

        #region Internal Events

        private void OnEntityTypesCollectionChanged(object sender, EventArgs e)
        {
            // Keeps the types combo and CanSelectEntityType in step with the presenter's type
            // list.
            UpdateEntityTypes();
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            var refreshSelection = false;

            // Check if the entity selected in the control has been updated
            foreach (EventUpdateData updateData in e.Updates)
            {
                // One update for the selected entity is enough: the loop stops there, and the
                // display is redrawn once with the current name, icon and running colour.
                if (updateData.EntityGuid == SelectedEntity)
                {
                    refreshSelection = true;
                    break;
                }
            }

            // Update the control selection if the entity selected in the control has been updated
            if (refreshSelection == true)
            {
                UpdateSelection();
            }
        }

        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            foreach (EventInsertData updateData in e.Updates)
            {
                // Resetting the property goes through OnSelectedEntityChanged, which redraws the
                // combo with EmptySelectionMessage and raises SelectionChanged.
                if (updateData.EntityGuid == SelectedEntity)
                {
                    //reset the SelectedEntity which will also reset the combobrowser if the entity is removed
                    SelectedEntity = Guid.Empty;
                    return;
                }
            }
        }

        private void OnTypesComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The picked type filters the browser through the presenter only while
            // CanFilterEntityType is on; when the selected item is not an EntityTypeItem, null is
            // passed on.
            if (CanFilterEntityType)
            {
                m_presenter.ApplyTypeFilter(m_typesCombo.SelectedItem as EntityTypeItem);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method automatically determines which browsing view the browser should be in,
        /// and then switches to that view using the ViewType property.
        /// </summary>
        public void AutoDetermineMode()
        {
            // Runs the browser's mode detection only while type filtering is off; otherwise the
            // call does nothing.
            if (!CanFilterEntityType)
            {
                m_browser.AutoDetermineMode();
            }
        }


        public void ClearFilter()
        {
            m_browser.ClearFilter();
        }

        public void ClearOverridenProviders()
        {
            m_presenter.ClearOverridenProviders();
        }

        /// <summary>
        /// Clear the selected value
        /// </summary>
        public void ClearValue()
        {
            m_browser.ClearValue();
        }

        /// <summary>
        /// Gets a list of BrowserItem for a specific Entity Guid.
        /// </summary>
        public IList<BrowserItem> GetItem(Guid id)
        {
            IList<BrowserItem> browserItems;

            // The success flag of TryGetValue is not passed on, so callers must check the returned
            // list themselves.
            m_browser.Provider.TryGetValue(id, out browserItems);
            return browserItems;
        }

        /// <summary>
        /// Gets the browser provider of the given type.
        /// </summary>
        /// <returns>Returns the browser provider, or null when the browser is disposed</returns>
        public EntityBrowserProvider GetProvider(Type type)
        {
            // Safe to call after Dispose, when it returns null.
            return m_browser == null ? null : m_browser.GetProvider(type);
        }

        /// <summary>
        /// Initializes this control.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public virtual void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            // Proxy is taken from the workspace and used by every display and selection method
            // from now on.
            Proxy = workspace.Proxy;

            // Subscribing before the browser initializes means removals and updates of the
            // selected entity are tracked from the start.
            SubscribeProxy();

            m_browser.Initialize(Workspace);
            m_presenter.Initialize(workspace, m_browser);

            // A SelectedEntity set before this call, for example through a binding, was processed
            // while Proxy was null, so its display was skipped. It is processed again now that
            // entities can be looked up.
            if (SelectedEntity != Guid.Empty)
            {
                OnSelectedEntityChanged();
            }

            var converter = new EntityToNameConverter();
            converter.Initialize(Workspace);
            // The converter is initialized with the same workspace and attached to the value
            // property that the constructor registered for this control.
            Themes.ControlBehavior.SetValueConverterProperty(this, converter);
        }

        /// <summary>
        /// Inserts new entities in the entity browser.
        /// </summary>
        public void InsertEntities(IList<Guid> lst)
        {
            m_browser.InsertEntities(lst);
        }

        /// <summary>
        /// Overrides the SetBrowserProvider on all browsers for a specific providerType.
        /// Normally the mandatory provider is SearchProvider.
        /// </summary>
        /// <param name="providerType">The provider type.</param>
        public void OverrideProvider(Type providerType)
        {
            m_presenter.OverrideProvider(providerType);
        }

        /// <summary>
        /// Overrides the SetBrowserProvider on a specific browsers for a specific provider.
        /// Normally the mandatory provider is SearchProvider.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="providerType">Type of the provider.</param>
        public void OverrideProvider(EntityType entityType, Type providerType)
        {
            m_presenter.OverrideProvider(entityType, providerType);
        }

        /// <summary>
        /// True when Refresh was called but the browser refresh was put off; OnBrowserRefreshed
        /// clears it.
        /// </summary>
        bool m_wasRefreshDelayed;
        /// <summary>
        /// Set by SelectFirstEntity when no refresh was pending, so that the next Refresh call runs
        /// at once instead of being put off.
        /// </summary>
        bool m_selectFirstEntityRequested;

        /// <summary>
        /// Asynchronously updates the internal state of this browser.
        /// </summary>
        public void Refresh()
        {
            // For example, SelectFirstEntity with nothing pending sets the request flag; a later
            // Refresh sees it, clears it and refreshes now. Otherwise Refresh only sets
            // m_wasRefreshDelayed, and the work waits for the drop-down to open.
            if (m_selectFirstEntityRequested)
            {
                m_selectFirstEntityRequested = false;
                RefreshBrowser();
            }
            else
            {
                m_wasRefreshDelayed = true;
            }
        }

        /// <summary>
        /// Asynchronously updates the internal state of this browser, this time also selecting a specific entity.
        /// </summary>
        /// <param name="selectedEntity">The entity let selected after refresh.</param>
        public void Refresh(Guid selectedEntity)
        {
            Refresh();
            // The pending context is consumed by the next RefreshBrowser. The property is set
            // after it, so OnSelectedEntityChanged can take that context as the current one.
            m_entityToSelect = new BrowserItemContext(selectedEntity);
            SelectedEntity = selectedEntity;
        }

        public void Reset()
        {
            m_browser.Reset();
        }

        /// <summary>
        /// Selects an entity by its Guid.
        /// </summary>
        /// <param name="guidEntity">The entity's Guid to select.</param>
        public void SelectEntity(Guid guidEntity)
        {
            SelectEntity(guidEntity, Guid.Empty);
        }

        /// <summary>
        /// Selects an entity by its Guid.
        /// </summary>
        /// <param name="guidEntity">The entity's Guid to select.</param>
        /// <param name="specificPartition">The partitions entity's Guid to select</param>
        public void SelectEntity(Guid guidEntity, Guid specificPartition)
        {
            // Returns quietly after Dispose, for excluded entities, and for synchronised entities
            // when those are not allowed; in these cases the property is left unchanged.
            if (m_browser == null)
            {
                return;
            }

            if (ExcludedEntities != null && ExcludedEntities.Contains(guidEntity))
            {
                return;
            }
            // Uses Proxy, which Initialize sets. An id with no entity is not rejected here and
            // goes on to be selected.
            var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);

            if (entity != null && entity.Synchronised && m_browser.AllowSynchronizedEntities == false)
            {
                return;
            }

            // Before the first refresh, the context with its partition becomes the pending
            // selection for RefreshBrowser. Afterwards the browser is moved directly and the
            // empty-text rule is applied.
            if (m_browser.Refreshed == false)
            {
                m_entityToSelect = new BrowserItemContext(guidEntity, specificPartition);

                SelectedEntity = guidEntity;
            }
            else
            {
                m_browser.SelectEntity(new BrowserItemContext(guidEntity, specificPartition));
                SelectedEntity = guidEntity;
                // Only changes the text when guidEntity is Guid.Empty, where it chooses between
                // EmptySelectionMessage and a blank.
                EnsureValidEmptyComboText(guidEntity);
            }
        }

        /// <summary>
        /// Selects the first item in the tree.
        /// </summary>
        public void SelectFirstEntity()
        {
            // The browser moves right away. If a refresh was put off it runs now; otherwise the
            // request is remembered so that the next Refresh call is not put off.
            m_browser.SelectFirstEntity();
            if (m_wasRefreshDelayed)
            {
                RefreshBrowser();
            }
            else
            {
                m_selectFirstEntityRequested = true;
            }
        }

        protected virtual void SubscribeProxy()
        {
            // Does nothing before Initialize; UnsubscribeProxy uses the same test, so the two
            // always match.
            if (Proxy != null && Proxy.EntityManager != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }

        protected virtual void UnsubscribeProxy()
        {
            if (Proxy != null && Proxy.EntityManager != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Gets the localized string for the SelectedEntity name.
        /// </summary>
        /// <param name="item">The selected entity item.</param>
        /// <returns>The name of the item.</returns>
        protected virtual string GetSelectedEntityName(EntityItem item)
        {
            // Derived classes can override this to change the displayed name; ExtraTextTag is
            // appended to whatever it returns.
            return item.Name;
        }

        #endregion

        #region Private Methods

        private void ApplyBindings()
        {
            var bindingWidth = new Binding();
            bindingWidth.Source = this;
            bindingWidth.Path = new PropertyPath(ActualWidthProperty);
            bindingWidth.Mode = BindingMode.OneWay;
            // The browser's width follows the control's actual width, so the list in the drop-down
            // is as wide as the combo.
            m_browser.SetBinding(WidthProperty, bindingWidth);

            var bindingIsCustomFilterEnabled = new Binding();
            bindingIsCustomFilterEnabled.Source = this;
            bindingIsCustomFilterEnabled.Path = new PropertyPath(IsCustomFilterEnabledProperty);
            bindingIsCustomFilterEnabled.Mode = BindingMode.TwoWay;
            // TwoWay, so a change made inside the browser also updates this control's property.
            m_browser.SetBinding(EntityBrowser.IsCustomFilterEnabledProperty, bindingIsCustomFilterEnabled);

            var bindingMaxHeight = new Binding();
            bindingMaxHeight.Source = m_browser;
            bindingMaxHeight.Path = new PropertyPath(ActualHeightProperty);
            bindingMaxHeight.Mode = BindingMode.OneWay;
            // The drop-down's maximum height follows the browser's rendered height, which is 300
            // as set in the constructor.
            m_combo.SetBinding(ContainerComboBox.MaxDropDownHeightProperty, bindingMaxHeight);
        }

        /// <summary>
        /// Ensures the combo box has a valid empty text.
        /// </summary>
        /// <param name="guidEntity">The Guid entity.</param>
        private void EnsureValidEmptyComboText(Guid guidEntity)
        {
            // Does nothing for a non-empty Guid. For Guid.Empty it shows EmptySelectionMessage
            // when an empty selection is allowed, and a blank text when it is not.
            if (guidEntity == Guid.Empty)
            {
                if (IsEmptyGuidAllowed)
                {
                    m_combo.DisplayedText = EmptySelectionMessage;
                }
                else
                {
                    m_combo.DisplayedText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Raised while a selection change comes from the browser or the user, so
        /// OnSelectedEntityChanged does not push the value into the browser; handlers lower it in
        /// finally blocks.
        /// </summary>
        bool m_isUserSelection;
        /// <summary>
        /// Pending selection for the next browser refresh. It is set while the browser has not
        /// refreshed yet and cleared by RefreshBrowser.
        /// </summary>
        BrowserItemContext m_entityToSelect;

        private void RefreshBrowser()
        {
            // Without a pending non-empty selection the browser refreshes plainly; otherwise the
            // pending context is passed so that the entity is selected as part of the refresh.
            if (m_entityToSelect == null || m_entityToSelect.EntityGuid == Guid.Empty)
            {
                m_browser.Refresh(true, OnBrowserRefreshed, null);
            }
            else
            {
                m_browser.Refresh(true, new List<BrowserItemContext> { m_entityToSelect }, OnBrowserRefreshed, null);
            }

            // Cleared after use, so a later refresh does not select the same entity again.
            m_entityToSelect = null;
        }

        private void RefreshDisplayedText()
        {
            // Before Initialize or after Dispose the text is left as it is.
            if (m_browser == null || Proxy == null)
            {
                return;
            }

            Guid guidEntity = SelectedEntity;

            EntityItem eItem = null;

            IBOEntity e = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);
            if (e != null)
            {
                // When the entity is known, the text is the name from GetSelectedEntityName
                // followed by ExtraTextTag; for a name "Door 1" and a tag " *" the combo shows
                // "Door 1 *".
                eItem = (EntityItem)Provider.CreateBrowserItem(e);
                m_combo.DisplayedText = GetSelectedEntityName(eItem) + ExtraTextTag;
            }

            // An empty selection always shows EmptySelectionMessage and overrides any text set
            // above; this check ignores IsEmptyGuidAllowed, unlike EnsureValidEmptyComboText.
            if (guidEntity == Guid.Empty)
            {
                m_combo.DisplayedText = EmptySelectionMessage;
            }
            else if ((eItem == null || eItem.Name == null))
            {
                if (guidEntity != Guid.Empty)
                {
                    // A non-empty selection with no entity or no name: if the entity manager
                    // reports the entity as existing, a localized text is shown; otherwise the
                    // empty message is shown.
                    if (Proxy.EntityManager.EntityExist(guidEntity, true))
                    {
                        m_combo.DisplayedText = TLanguage.GetString(1745);
                    }
                    else
                    {
                        m_combo.DisplayedText = EmptySelectionMessage;
                    }
                }
            }

            // The tooltip always repeats the final displayed text.
            m_combo.ToolTip = m_combo.DisplayedText;
        }

        private void SubscribeComboBox()
        {
            if (m_combo != null)
            {
                m_combo.DropDownClosed += OnComboDropDownClosed;
                m_combo.DropDownOpened += OnComboBoxDropDownOpened;
            }
        }

        private void SubscribeEntityBrowser()
        {
            if (m_browser != null)
            {
                // Every subscription here is undone in UnsubscribeEntityBrowser, so the two lists
                // must stay identical.
                m_browser.MouseLeftButtonDown += OnBrowserMouseLeftButtonDown;
                m_browser.MouseLeftButtonUp += OnBrowserMouseLeftButtonUp;
                m_browser.SelectionChanged += OnBrowserSelectionChanged;
                m_browser.EntityItemClicked += OnBrowserEntityItemClicked;
                m_browser.IsEmptyGuidAllowedChnaged += OnBrowserIsEmptyGuidAllowedChanged;
                m_browser.BeforeQueryLaunched += OnBrowserBeforeQueryLaunched;
                m_browser.QueryCompleted += OnBrowserQueryCompleted;
                m_browser.BeforeSearchQueryLaunched += OnBrowserBeforeSearchQueryLaunched;
                m_browser.PopupOpened += OnBrowserPopupOpened;
                m_browser.SelectionCleared += OnBrowserSelectionCleared;
                m_browser.CloseRequested += OnBrowserCloseRequested;
            }
        }

        private void SubscribeEntityTypes()
        {
            if (m_presenter.EntityTypes != null)
            {
                // The presenter's type list drives UpdateEntityTypes whenever it changes.
                m_presenter.EntityTypes.CollectionChanged += OnEntityTypesCollectionChanged;
            }
        }

        private void SubscribeTypesCombo()
        {
            if (m_typesCombo != null)
            {
                m_typesCombo.SelectionChanged += OnTypesComboSelectionChanged;
            }
        }

        private void UnsubscribeComboBox()
        {
            if (m_combo != null)
            {
                m_combo.DropDownClosed -= OnComboDropDownClosed;
                m_combo.DropDownOpened -= OnComboBoxDropDownOpened;
            }
        }

        private void UnsubscribeEntityBrowser()
        {
            if (m_browser != null)
            {
                // Mirrors SubscribeEntityBrowser; Dispose runs it before the browser is disposed.
                m_browser.MouseLeftButtonDown -= OnBrowserMouseLeftButtonDown;
                m_browser.MouseLeftButtonUp -= OnBrowserMouseLeftButtonUp;
                m_browser.SelectionChanged -= OnBrowserSelectionChanged;
                m_browser.EntityItemClicked -= OnBrowserEntityItemClicked;
                m_browser.IsEmptyGuidAllowedChnaged -= OnBrowserIsEmptyGuidAllowedChanged;
                m_browser.BeforeQueryLaunched -= OnBrowserBeforeQueryLaunched;
                m_browser.QueryCompleted -= OnBrowserQueryCompleted;
                m_browser.BeforeSearchQueryLaunched -= OnBrowserBeforeSearchQueryLaunched;
                m_browser.PopupOpened -= OnBrowserPopupOpened;
                m_browser.SelectionCleared -= OnBrowserSelectionCleared;
                m_browser.CloseRequested -= OnBrowserCloseRequested;
            }
        }

        private void UnsubscribeEntityTypes()
        {
            if (m_presenter.EntityTypes != null)
            {
                m_presenter.EntityTypes.CollectionChanged -= OnEntityTypesCollectionChanged;
            }
        }

        private void UnsubscribeTypesCombo()
        {
            if (m_typesCombo != null)
            {
                m_typesCombo.SelectionChanged -= OnTypesComboSelectionChanged;
            }
        }

        /// <summary>
        /// Refresh entity types and candidates
        /// </summary>
        private void UpdateEntityTypes()
        {
            // With type filtering off, the types combo is hidden through CanSelectEntityType and
            // its items are left as they are.
            if (CanFilterEntityType && m_presenter.EntityTypes.Count >= 0)
            {
                // The items are built from the presenter's types, taking into account whether the
                // browser supports hierarchical views, and GetInitialView picks the starting item.
                List<EntityTypeItem> typeItems = m_presenter.GetTypeItems(m_browser.SupportsHierarchicalViews);
                m_typesCombo.ItemsSource = typeItems;
                m_typesCombo.SelectedItem = m_presenter.GetInitialView(typeItems, EntityType.Unknown, null);
                // The picker shows only when there is a choice: three type items make it visible,
                // while a single item keeps it hidden.
                CanSelectEntityType = typeItems.Count > 1;
                m_presenter.IsLoaded = true;
            }
            else
            {
                CanSelectEntityType = false;
            }
        }

        private void UpdateSelection()
        {
            // Before Initialize or after Dispose the display is left as it is.
            if (m_browser == null || Proxy == null)
            {
                return;
            }

            // The text is drawn first because it has its own rules for empty and unknown
            // selections.
            RefreshDisplayedText();

            Guid guidEntity = SelectedEntity;

            IBOEntity currentOrInvalidEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guidEntity);

            // An empty or unknown selection clears the icon, and the foreground keeps its last
            // colour.
            if (currentOrInvalidEntity == null)
            {
                m_combo.DisplayedImage = null;
                return;
            }

            var entityItem = (EntityItem)Provider.CreateBrowserItem(currentOrInvalidEntity);
            m_combo.DisplayedImage = entityItem.Icon;

            // Running entities are drawn in black and others in red; SetCurrentValue changes the
            // value without replacing a binding or local value set on Foreground.
            if (currentOrInvalidEntity.Running)
            {
                SetCurrentValue(ForegroundProperty, Brushes.Black);
            }
            else
            {
                SetCurrentValue(ForegroundProperty, Brushes.Red);
            }
        }
        #endregion
    }
}
