using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls {
    using System.Windows;

    /// <summary>
    ///  Represent a EntityBrowserModalPopup with two buttons for select or cancel.
    ///  Supports multi select and displays the tree, flat views.
    /// </summary>
    public partial class EntityBrowserModalPopup {
        public static readonly DependencyProperty ActionTextProperty = DependencyProperty.Register(
            nameof(ActionText), typeof(string), typeof(EntityBrowserModalPopup), new PropertyMetadata(TLanguage.GetString(25)));

        public static readonly DependencyProperty IsSelectionValidProperty = DependencyProperty.Register(nameof(IsSelectionValid), typeof(bool), typeof(EntityBrowserModalPopup), new PropertyMetadata(false));

        public static readonly DependencyProperty MaximumSelectionCountProperty = DependencyProperty.Register(nameof(MaximumSelectionCount), typeof(int), typeof(EntityBrowserModalPopup), new PropertyMetadata(int.MaxValue));
        private bool m_disposed;

        /// <value>Gets or sets the action text.</value>
        public string ActionText {
            get {
                return (string)GetValue(ActionTextProperty);
            }

            set {
                SetValue(ActionTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether synchronized entities are selectable.
        /// </summary>
        public bool AllowSynchronizedEntities {
            get {
                return m_entityBrowser.Browser.AllowSynchronizedEntities;
            }

            set {
                m_entityBrowser.Browser.AllowSynchronizedEntities = value;
            }
        }

        public bool CanConfigure {
            get {
                return m_entityBrowser.Browser.CanConfigure;
            }

            set {
                m_entityBrowser.Browser.CanConfigure = value;
            }
        }

        public bool CanSelectEntityType {
            get {
                return m_entityBrowser.CanSelectEntityType;
            }

            set {
                m_entityBrowser.CanSelectEntityType = value;
            }
        }

        public EntityType DefaultEntityType {
            get {
                return m_entityBrowser.DefaultEntityType;
            }

            set {
                m_entityBrowser.DefaultEntityType = value;
            }
        }

        public IEntityTypeCollection EntityTypes {
            get {
                return m_entityBrowser.EntityTypes;
            }
        }

        public System.Collections.Generic.List<System.Guid> ExcludedEntities {
            get {
                return m_entityBrowser.ExcludedEntities;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selection was confirmed when the popup was closed.
        /// </summary>
        public bool IsSelectionConfirmed {
            get; private set;
        }

        /// <value>if true then select button is enabled otherwise false or if no selction </value>
        public bool IsSelectionValid {
            get {
                return (bool)GetValue(IsSelectionValidProperty);
            }

            set {
                SetValue(IsSelectionValidProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of selectable items.
        /// </summary>
        public int MaximumSelectionCount {
            get {
                return (int)GetValue(MaximumSelectionCountProperty);
            }

            set {
                SetValue(MaximumSelectionCountProperty, value);
            }
        }

        /// <value>Gets Role list</value>
        public System.Collections.Generic.List<System.Guid> RoleTypes {
            get {
                return m_entityBrowser.RoleTypes;
            }
        }

        /// <summary>
        /// Gets the selectable EntityType collection.
        /// This contains all the EntityTypes that are selectable. When selectable, a checkbox is available in the browser item
        /// to allow for selection of the entity.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EntityType> SelectableEntityTypes {
            get {
                return m_entityBrowser.SelectableEntityTypes;
            }
        }

        /// <summary>
        /// Gets or sets the list of selected entities in the entity browser. If the SelectionMode is set to single, this will contain a list with one or 0 element
        /// </summary>
        /// <value>The selected entity.</value>
        public System.Collections.Generic.List<System.Guid> SelectedEntities {
            get {
                return m_entityBrowser.SelectedEntities;
            }
        }

        public System.Windows.Controls.SelectionMode SelectionMode {
            get {
                return m_entityBrowser.Browser.SelectionMode;
            }

            set {
                m_entityBrowser.Browser.SelectionMode = value;
            }
        }

        /// <summary>
        /// Occurs when before query is launched
        /// </summary>
        public event System.EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        public event System.EventHandler<BeforeQueryLaunchedEventArgs> BeforeSearchQueryLaunched;

        /// <summary>
        /// Occurs when a filter query is made.
        /// </summary>
        public event System.EventHandler<EntityQueryCompletedEventArgs> FilterSearchResults;

        public EntityBrowserModalPopup() {
            InitializeComponent();
            m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
            m_entityBrowser.ItemDoubleClick += OnEntityBrowserItemDoubleClick;
            m_entityBrowser.BeforeQueryLaunched += OnEntityBrowserBeforeQueryLaunched;
            m_entityBrowser.BeforeSearchQueryLaunched += OnEntityBrowserBeforeSearchQueryLaunched;
            m_entityBrowser.FilterSearchResults += OnEntityBrowserFilterSearchResults;
            this.FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!m_disposed & disposing == true) {
                if (m_entityBrowser != null) {
                    m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
                    m_entityBrowser.ItemDoubleClick -= OnEntityBrowserItemDoubleClick;
                    m_entityBrowser.BeforeQueryLaunched -= OnEntityBrowserBeforeQueryLaunched;
                    m_entityBrowser.BeforeSearchQueryLaunched -= OnEntityBrowserBeforeSearchQueryLaunched;
                    m_entityBrowser.FilterSearchResults -= OnEntityBrowserFilterSearchResults;
                    m_entityBrowser.Dispose();
                    m_entityBrowser = null;
                }

                m_disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the button cancel click event
        /// </summary>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e) {
            this.IsSelectionConfirmed = false;
            Close();
        }

        /// <summary>
        /// Handles the button ok click event
        /// </summary>
        private void OnButtonOkClick(object sender, RoutedEventArgs e) {
            this.IsSelectionConfirmed = true;
            Close();
        }

        /// <summary>
        /// Handles the before query launched event
        /// </summary>
        private void OnEntityBrowserBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e) {
            if (BeforeQueryLaunched != null) {
                BeforeQueryLaunched(sender, e);
            }
        }

        /// <summary>
        /// Handles the before search query launched event
        /// </summary>
        private void OnEntityBrowserBeforeSearchQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e) {
            if (BeforeSearchQueryLaunched != null) {
                BeforeSearchQueryLaunched(sender, e);
            }
        }

        /// <summary>
        /// Invokes the FilterSearchResults event when a filter query is made
        /// </summary>
        private void OnEntityBrowserFilterSearchResults(object sender, EntityQueryCompletedEventArgs e) {
            if (FilterSearchResults != null) {
                FilterSearchResults(sender, e);
            }
        }

        /// <summary>
        /// Handles the entity browser item double click event.
        /// </summary>
        private void OnEntityBrowserItemDoubleClick(object sender, EntityBrowser.ItemDoubleClickEventArgs e) {
            if (IsSelectionValid == true) {
                e.Handled = true;
                if (IsVisible) {
                    IsSelectionConfirmed = true;
                }

                Close();
            }
        }

        /// <summary>
        /// Handles the entity browson selection changed event.
        /// </summary>
        private void OnEntityBrowserSelectionChanged(object sender, System.EventArgs e) {
            IsSelectionValid = (SelectedEntities.Count > 0) && (SelectedEntities.Count <= MaximumSelectionCount);
        }

        public void Initialize(IWorkspace workspace) {
            base.Initialize((Lantedor.Workspace.IWorkspace)workspace);
            m_entityBrowser.Initialize(workspace);
        }

        /// <summary>
        /// Overrides an existing item provider factory.
        /// </summary>
        /// <param name="entityType">Type of the provider</param>
        /// <param name="providerType">Implementation type for provider</param>
        public void OverrideProvider(EntityType entityType, System.Type providerType) {
            m_entityBrowser.OverrideProvider(entityType, providerType);
        }
    }
}
