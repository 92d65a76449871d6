using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Fake show more entity item for loading more entities.
    /// </summary>
    public class ShowMoreBrowserItem : BrowserItem
    {
        #region Dependency Properties

        /// <summary>
        /// Defines the <see cref="IsRefresh"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsRefreshProperty =
          DependencyProperty.Register(nameof(IsRefresh),
        typeof(bool),
        typeof(ShowMoreBrowserItem),
        new PropertyMetadata(false, OnIsRefreshPropertyChanged));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether this Showmore is for paging or refreshing.
        /// </summary>
        public bool IsRefresh
        {
            get => (bool)GetValue(IsRefreshProperty);
            set => SetValue(IsRefreshProperty, value);
        }

        /// <summary>
        /// Gets a boolean indicating whether this entity is a ShowMore or not.
        /// </summary>
        public override bool IsShowMore => true;

        /// <summary>
        /// Gets a unique string identifier for the entity
        /// </summary>
        protected override string UniqueIdentifier { get => "ZZZZ"; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowMoreBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="entity">The entity data.</param>
        public ShowMoreBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity) : base(workspace, presenter, entity)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the IsRefresh property changed.
        /// </summary>
        /// <param name="d">The DependencyObject.</param>
        /// <param name="e">The EventArgs.</param>
        static void OnIsRefreshPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ShowMoreBrowserItem item)
                item.OnIsRefreshChanged();
        }

        /// <summary>
        /// Called when the IsRefresh property changed.
        /// </summary>
        private void OnIsRefreshChanged()
        {
            Name = RetrieveName();
        }

        /// <summary>
        /// Starts the query.
        /// </summary>
        public void StartQuery()
        {
            m_isExpandingTimer.Start();
        }

        /// <summary>
        /// Stops the query.
        /// </summary>
        public void StopQuery()
        {
            m_isExpandingTimer.Stop();
            IsExpanding = false;
        }

        /// <summary>
        /// Gets the name of this entity.
        /// </summary>
        /// <returns>The name.</returns>
        protected override string RetrieveName()
        {
            return TLanguage.GetString(IsRefresh ? 26 : 9772);
        }
        #endregion
    }
}
