using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The entity item for Roles.
    /// </summary>
    [EntityBrowserItem(EntityType.Role)]
    public class RoleBrowserItem : BrowserItem
    {
        #region Dependency Properties

        /// <summary>
        /// Defines the <see cref="IsInServiceMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInServiceModeProperty = DependencyProperty.Register(
          "IsInServiceMode",
          typeof(bool),
          typeof(RoleBrowserItem),
          new PropertyMetadata(false, OnPropertyIsInServiceModeChanged));

        /// <summary>
        /// Gets or sets the value of the <see cref="IsInServiceMode"/> dependency property.
        /// This is enabled when the entity is in Maintenance.
        /// </summary>
        public bool IsInServiceMode
        {
            get => (bool)GetValue(IsInServiceModeProperty);
            set => SetValue(IsInServiceModeProperty, value);
        }

        #endregion

        /// <summary>
        /// Gets the monitored valid flags for the workspace to invalidate when there is a change.
        /// </summary>
        public override ValidFlags MonitoredValidFlags => base.MonitoredValidFlags | ValidFlags.Icon;

        /// <summary>
        /// Gets the unique string identifier for the entity
        /// </summary>
        protected override string UniqueIdentifier
        {
            get
            {
                if (Presenter.ViewType == typeof(EntityBrowserFlatView))
                {
                    // No sort prefix in the flat view.
                    return base.UniqueIdentifier;
                }

                // Add an extra space at the front to push this container to the top of the sorted list.
                // This is counted on to let the show more item move to the bottom.
                string uid = base.UniqueIdentifier;
                return $" 02{uid}";
            }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="entity">The entity data.</param>
        public RoleBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity) : base(workspace, presenter, entity as IBORole)
        {
            if (entity is IBORole role)
                IsActive = !role.Disabled;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when property 'IsInServiceMode' of 'RoleBrowserItem' changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The e.</param>
        private static void OnPropertyIsInServiceModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RoleBrowserItem item)
            {
                item.OnIsInServiceModeChanged();
            }
        }

        /// <summary>
        /// Called when the valid flags are modified (OR)
        /// </summary>
        /// <param name="flags">Flags modified as an OR</param>
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);

            if (m_boEntity is IBORole boRole)
            {
                if (flags.HasFlag(ValidFlags.Lifecycle) && boRole != null)
                {
                    IsActive = !boRole.Disabled;
                    IsInServiceMode = boRole.IsInMaintenance;
                }
            }

            // Validate the icon
            if (flags.HasFlag(ValidFlags.Icon))
                UpdateIcon();
        }

        /// <summary>
        /// Called when the service mode changed.
        /// </summary>
        private void OnIsInServiceModeChanged()
        {
            UpdateIcon();
        }

        /// <summary>
        /// Updates the entity.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Update the enabled/disabled state.
            if (m_boEntity is IBORole boRole)
            {
                IsActive = !boRole.Disabled;
            }
        }

        #endregion

    }
}
