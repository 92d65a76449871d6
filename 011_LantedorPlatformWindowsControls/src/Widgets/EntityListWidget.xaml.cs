/*
 * Side-panel widget that wraps an EntitySelector declared in its XAML so the user can pick
 * entities for the selected designer element. It starts hidden and becomes visible when
 * SelectedItem is assigned a value. Each change of the selector's selection is passed on as
 * ConfigurationChanged through the base class, which suppresses it during selection refreshes or
 * when nothing is selected. Initialize gives the selector a workspace, the entity types it may
 * show and the entities to leave out; Entities then exposes the selector's chosen entities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Workspace.Interfaces;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    /// <summary>
    /// <see cref="EntitySelector"/> encapsulated inside an <see cref="DesignerWidget"/>
    /// </summary>
    public partial class EntityListWidget
    {
        /// <summary>
        /// Workspace from the most recent Initialize call.
        /// </summary>
        private IWorkspace m_workspace;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityListWidget"/> class.
        /// </summary>
        public EntityListWidget()
        {
            // Must run first because it creates m_entitySelector, which the subscription below
            // needs.
            InitializeComponent();

            Title = TLanguage.GetString(6640 /* Entity */);
            // Hidden until a designer element is selected; OnSelectedItemChanged shows it.
            SetVisibility(false);
            SubscribeEntitySelector();
        }

        /// <summary>
        /// Release all associated resources.
        /// </summary>
        public override void Dispose()
        {
            // Detaches from the selector's selection event.
            UnsubscribeEntitySelector();
        }
        #endregion

        #region Events handler
        /// <summary>
        /// Called when SelectedItem has changed.
        /// </summary>
        protected override void OnSelectedItemChanged()
        {
            // Runs only when SelectedItem is assigned directly; a null item collapses the widget.
            SetVisibility(SelectedItem != null);
        }

        private void OnEntitySelectorSelectedEntititesChanged(object sender, EventArgs e)
        {
            // Goes through the base class, so it is dropped while the selection is being refreshed
            // or when no item is selected.
            FireConfigurationChanged();
        }
        #endregion

        #region Public

        /// <summary>
        /// Initializes the widget with an <see cref="IWorkspace"/> and a <see cref="EntityTypeCollection"/>.
        /// No entities are excluded.
        /// </summary>
        /// <param name="workspace">The <see cref="IWorkspace"/>.</param>
        /// <param name="entityTypes">The list of <see cref="EntityType"/> to display.</param>
        public void Initialize(IWorkspace workspace, EntityTypeCollection entityTypes)
        {
            // An empty exclusion list means every entity of the given types can be shown.
            Initialize(workspace, entityTypes, new List<Guid>());
        }

        /// <summary>
        /// Initializes the widget with an <see cref="IWorkspace"/> and a <see cref="EntityTypeCollection"/>.
        /// Takes in account the list of previously selected entities along with already built controls.
        /// </summary>
        /// <param name="workspace">The <see cref="IWorkspace"/>.</param>
        /// <param name="entityTypes">The list of <see cref="EntityType"/> to display.</param>
        /// <param name="excludedEntities"></param>
        public void Initialize(IWorkspace workspace, EntityTypeCollection entityTypes, IList<Guid> excludedEntities)
        {
            m_workspace = workspace;
            // The selector gets the workspace before its types and exclusions are set, and Refresh
            // comes last.
            m_entitySelector.Initialize(workspace);

            // A null ViewType leaves the selector's current view type unchanged.
            if (ViewType != null)
            {
                m_entitySelector.ViewType = ViewType;
            }

            // Both type lists are cleared first, so a second Initialize replaces the earlier
            // configuration instead of adding to it.
            m_entitySelector.EntityTypes.Clear();
            m_entitySelector.SelectableEntityTypes.Clear();

            foreach (var type in entityTypes)
            {
                // Each type goes into both the shown and the selectable lists, each time with an
                // empty byte array as its value, so every displayed type can also be picked.
                m_entitySelector.EntityTypes.Add(type, new byte[0]);
                m_entitySelector.SelectableEntityTypes.Add(type, new byte[0]);
            }

            // Excluded entity ids are also replaced, not appended.
            m_entitySelector.ExcludedEntitites.Clear();
            foreach (var entity in excludedEntities)
            {
                m_entitySelector.ExcludedEntitites.Add(entity);
            }

            // Applies the new configuration; the public Refresh method repeats this without
            // changing the configuration.
            m_entitySelector.Refresh();
        }

        /// <summary>
        /// Calls refresh on the internal <see cref="EntitySelector"/>
        /// </summary>
        public void Refresh()
        {
            m_entitySelector.Refresh();
        }
        #endregion

        #region Private
        private void SubscribeEntitySelector()
        {
            // The null check guards against a missing selector; UnsubscribeEntitySelector undoes
            // the same subscription.
            if (m_entitySelector != null)
                m_entitySelector.SelectedEntititesChanged += OnEntitySelectorSelectedEntititesChanged;
        }

        private void UnsubscribeEntitySelector()
        {
            if (m_entitySelector != null)
                m_entitySelector.SelectedEntititesChanged -= OnEntitySelectorSelectedEntititesChanged;
        }
        #endregion

        #region Properties
        #region Entities
        /// <summary>
        /// Gets the selected entities.
        /// </summary>
        /// <value>The entities.</value>
        public ObservableCollection<Guid> Entities
        {
            get { return m_entitySelector.SelectedEntities; }
        }
        #endregion

        #region SelectedItem
        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public new System.Windows.UIElement SelectedItem
        {
            // Narrows the base value to UIElement, so a stored value of another type reads as null
            // here. The setter writes the base property, so the base selection callbacks still
            // run.
            get { return base.SelectedItem as System.Windows.UIElement; }
            set { base.SelectedItem = value; }
        }
        #endregion

        /// <summary>
        /// Determines whether the selected entities that were passed to 
        /// initialize will be included or excluded from the final selection 
        /// created by the user
        /// </summary>
        public bool ShouldExcludeSelectedEntities
        {
            get
            {
                // With no selector the getter reports true and the setter does nothing.
                return m_entitySelector != null ? m_entitySelector.ShouldExcludeSelectedEntities : true;
            }
            set
            {
                if (m_entitySelector != null)
                    m_entitySelector.ShouldExcludeSelectedEntities = value;
            }
        }

        /// <summary>
        /// Gets or sets the view type that is used to display the entities.
        /// </summary>
        public Type ViewType { get; set; }
        #endregion
    }
}
