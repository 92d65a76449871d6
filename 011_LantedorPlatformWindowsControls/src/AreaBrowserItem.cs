using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Configuration.ApplicationSettings.Reporting;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The entity item for Area.
    /// </summary>
    [EntityBrowserItem(EntityType.Area)]
    public class AreaBrowserItem : BrowserItem
    {
        #region Fields

        /// <summary>
        /// Maximum number of systems to query entities from, above which there would be a warning.
        /// </summary>
        static readonly int s_maxSystemsWarning = 100;

        /// <summary>
        /// The area
        /// </summary>
        protected readonly IBOArea m_area;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a unique string identifier for the entity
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
                return $" 1{uid}";
            }
        }

        #endregion

        #region Constructors

        static AreaBrowserItem()
        {
            s_maxSystemsWarning = (int)Settings.MaxSystemsWarning;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="boArea">The entity data.</param>
        public AreaBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOArea boArea) : base(workspace, presenter, boArea)
        {
            m_area = boArea;
            Children.Add(Empty);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the entity has been invalidated.
        /// </summary>
        /// <param name="flags">The valid flags.</param>
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);

            var boArea = Entity as IBOArea;

            // Validate icon
            if (boArea != null && flags.HasFlag(ValidFlags.Lifecycle))
                UpdateIcon();
        }

        /// <summary>
        /// Called when the expanded state changes
        /// </summary>
        protected override void OnIsExpandedChanged()
        {
            EvaluateIsCheckable();
        }

        /// <summary>
        /// Evaluates the IsCheckable configuration.
        /// </summary>
        void EvaluateIsCheckable()
        {
            // Never uncheckable for admin.
            if (Proxy.IsAdministrator)
                return;

            // Do not evaluate if collapsed.
            if (!IsExpanded)
                return;

            // Only the root has to check.
            if (Parent != null)
                return;

            bool isCheckable = true;
            var children = m_area.HierarchicalChildren; // Hierarchical is the correct property to use here.

            if (children != null)
            {
                int federatedSystems = 0;
                foreach (var systemGuid in children)
                {
                    var system = Proxy.EntityManager.GetEntity<IBOArea>(systemGuid);

                    if (system != null && system.IsFederatedDirectory)
                        federatedSystems++;
                }

                isCheckable = federatedSystems <= s_maxSystemsWarning;
            }

            IsCheckable = isCheckable;
        }

        #endregion
    }
}
