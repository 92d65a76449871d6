/*
 * Modal popup that lets the operator pick, on an embedded MapHost, either an entity of an allowed
 * type or the current map itself. Initialize must run first: it stores the workspace, map id and
 * allowed types, subscribes to page changes and map selection, and zooms the host onto the
 * highlighted entity. A map click, the map hyperlink, the Back button and a page change all end in
 * Close, after which callers read HasSelectedEntity and SelectedEntity. Dispose removes the
 * subscriptions and disposes the host.
 */
namespace Lantedor.Platform.Maps.Controls
{
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Items;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Monitors;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MapHostDlg.xaml
    /// </summary>
    public partial class MapHostDlg : ModalPopup
    {
        #region Dependency properties

        /// <summary>
        /// Identifier for the AllowMap dependency property
        /// </summary>
        public static readonly DependencyProperty AllowMapProperty =
            DependencyProperty.Register(nameof(AllowMap),
                                        typeof(bool),
                                        typeof(MapHostDlg),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Identifier for the MapName property
        /// </summary>
        public static readonly DependencyProperty MapNameProperty =
            DependencyProperty.Register(nameof(MapName),
                                        typeof(string),
                                        typeof(MapHostDlg),
                                        new PropertyMetadata());

        /// <summary>
        /// Identifier for the CanGoBack dependency property
        /// </summary>
        public static readonly DependencyProperty CanGoBackProperty =
            DependencyProperty.Register(nameof(CanGoBack),
                                        typeof(bool),
                                        typeof(MapHostDlg),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the current entity locaiton is a map.
        /// Allow user to select opening maps, or to select maps as entities.
        /// </summary>
        public bool AllowMap
        {
            get
            {
                return (bool)GetValue(AllowMapProperty);
            }

            set
            {
                SetValue(AllowMapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the current map's name.
        /// </summary>
        public string MapName
        {
            get
            {
                return (string)GetValue(MapNameProperty);
            }

            set
            {
                SetValue(MapNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the back button is visible.
        /// </summary>
        public bool CanGoBack
        {
            get
            {
                return (bool)GetValue(CanGoBackProperty);
            }

            set
            {
                SetValue(CanGoBackProperty, value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the entity has been selected on the map
        /// </summary>
        /// <value>
        ///   <c>true</c> if a location has been selected; otherwise, <c>false</c>.
        /// </value>
        public bool HasSelectedEntity { get; set; }

        /// <summary>
        /// Gets the selected location
        /// </summary>
        public Guid SelectedEntity { get; private set; }


        #endregion Properties

        #region Fields

        /// <summary>
        /// While this is null, no map click is ever accepted as a selection.
        /// </summary>
        private IEntityTypeCollection m_selectableEntityTypes;
        private Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;
        /// <summary>
        /// The map being shown; it is also the id returned when the map hyperlink is chosen.
        /// </summary>
        private Guid m_mapId;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="MapHostDlg" /> class.
        /// </summary>
        public MapHostDlg()
        {
            InitializeComponent();
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Inits the dlg
        /// </summary>
        public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid mapId, Guid highlighted, IEntityTypeCollection selectableEntityTypes, bool isBackVisible = false)
        {
            base.Initialize(workspace);

            // Initialize the hub dialog.
            m_workspace = workspace;
            // This handler is removed only in Dispose, so the dialog must be disposed to release
            // the subscription.
            m_workspace.ActiveMonitor.ActivePageChanged += OnActivePageChanged;
            m_mapId = mapId;
            m_selectableEntityTypes = selectableEntityTypes;
            // The highlighted id stands as the selection until the user picks something. It is
            // also sent to the host as RequestedEntity, which ZoomOnView selects when the key is
            // non-empty and then resets.
            SelectedEntity = highlighted;
            CanGoBack = isBackVisible;

            m_mapHost.Initialize(m_workspace);
            m_mapHost.SelectionChanged += OnMapHostSelectionChanged;
            m_mapHost.RequestedEntity = new System.Collections.Generic.KeyValuePair<Guid, FieldsCollection>(SelectedEntity, null);

            // The map hyperlink is visible only when map resources are among the allowed types.
            // MapName stays null when the map entity cannot be loaded.
            AllowMap = selectableEntityTypes.Contains(EntityType.MapResource);
            IBOEntity map = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(mapId);
            if (map != null)
            {
                MapName = map.Name;
            }

            // MapId and locate-me mode are set before the zoom request so that the request runs
            // against this map.
            m_mapHost.MapId = m_mapId;
            m_mapHost.IsLocateMeMode = true;
            m_mapHost.ZoomOnEntity(SelectedEntity, null);
        }

        #endregion Methods

        #region Private methods

        /// <summary>
        /// Called when [map host clicked].
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="eventArgs">Property changed arguments</param>
        private void OnMapHostSelectionChanged(object sender, GuidsEventArgs eventArgs)
        {
            // A null id list is ignored. The first id whose view is an EntityMapItem, whose entity
            // loads and has an allowed type, wins; later ids are not examined. A click on nothing
            // allowed leaves the dialog open.
            if (eventArgs.SelectedGuids != null)
            {
                // Iterate in case the click was on a cluster.
                foreach (Guid guid in eventArgs.SelectedGuids)
                {
                    if (m_mapHost.GetView(guid) is EntityMapItem entityMapItem)
                    {
                        IBOEntity entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityMapItem.EntityId);
                        if (entity != null && m_selectableEntityTypes != null && m_selectableEntityTypes.Contains(entity.Type))
                        {
                            HasSelectedEntity = true;
                            SelectedEntity = entityMapItem.EntityId;
                            Close();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            if (!HasSelectedEntity)
            {
                // Reset the selected entity to avoid locate me to navigate on an invalid entity.
                SelectedEntity = Guid.Empty;
            }

            // HasSelectedEntity is then set to true whenever the host still exists. It therefore
            // reads true after every close except the Back path, which sets it back to false
            // afterwards.
            if (m_mapHost != null)
            {
                m_mapHost.ClearSelection();
                HasSelectedEntity = true;
            }

            base.Close();
        }

        /// <summary>
        /// Called when [active page changed].
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Arguments</param>
        private void OnActivePageChanged(object sender, ActivePageChangedEventArgs e)
        {
            // Switching pages closes the dialog; if no selection was made, SelectedEntity becomes
            // Guid.Empty.
            Close();
        }

        /// <summary>
        /// Called when the user has clicked the "select map" hyperlink.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Routed arguments</param>
        private void OnHyperlinkSelectMapClick(object sender, RoutedEventArgs e)
        {
            // Choosing the map returns m_mapId as the selection.
            HasSelectedEntity = true;
            SelectedEntity = m_mapId;
            Close();
            e.Handled = true;
        }

        /// <summary>
        /// Called when the user has clicked the back button.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Routed arguments</param>
        private void OnBackButtonClick(object sender, RoutedEventArgs e)
        {
            // HasSelectedEntity is cleared after Close, because Close itself sets it to true.
            Close();
            HasSelectedEntity = false;
            e.Handled = true;
        }


        #endregion Private methods

        #region Disposable

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> to release both managed and unmanaged resources;
        ///   <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed before the host is disposed and set to null. Close checks
            // m_mapHost for null, so it tolerates being called afterwards.
            if (disposing)
            {
                //Remove all events delegates
                if (m_workspace != null)
                {
                    m_workspace.ActiveMonitor.ActivePageChanged -= OnActivePageChanged;
                }

                if (m_mapHost != null)
                {
                    m_mapHost.SelectionChanged -= OnMapHostSelectionChanged;
                    m_mapHost.Dispose();
                    m_mapHost = null;
                }

                if (m_hlkSelectMap != null)
                {
                    m_hlkSelectMap.Click -= OnHyperlinkSelectMapClick;
                    m_hlkSelectMap = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
