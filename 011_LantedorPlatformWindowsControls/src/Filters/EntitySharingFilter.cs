using System.Windows;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// <see cref="IFilter" /> control to filter entities using their <see cref="BOItem.Shared" />, <see cref="BOItem.SharedOverride" />
    /// and <see cref="BOItem.SharedOverrideSearch"/> properties.
    /// </summary>
    public partial class EntitySharingFilter : FilterBase
    {
        #region Fields

        public static readonly DependencyProperty SharedOverrideProperty = DependencyProperty.Register(nameof(SharedOverride), typeof(bool), typeof(EntitySharingFilter), new PropertyMetadata(true, OnPropertyChanged));
        public static readonly DependencyProperty SharedOverrideSearchProperty = DependencyProperty.Register(nameof(SharedOverrideSearch), typeof(bool), typeof(EntitySharingFilter), new PropertyMetadata(false, OnPropertyChanged));
        public static readonly DependencyProperty SharedProperty = DependencyProperty.Register(nameof(Shared), typeof(bool), typeof(EntitySharingFilter), new PropertyMetadata(false, OnPropertyChanged));

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Gets or sets the selected <see cref="BOItem.Shared" /> state.
        /// </summary>
        /// <remarks>
        /// True for entities that are partitioned or false for all entities.
        /// </remarks>
        public bool Shared
        {
            get => (bool)GetValue(SharedProperty);
            set => SetValue(SharedProperty, value);
        }

        /// <summary>
        /// Gets or sets the selected <see cref="BOItem.SharedOverride" /> state.
        /// </summary>
        /// <value>
        /// True for entities that support the share mechanisms to be overridden.
        /// </value>
        public bool SharedOverride
        {
            get => (bool)GetValue(SharedOverrideProperty);
            set => SetValue(SharedOverrideProperty, value);
        }

        /// <summary>
        /// Gets or sets the selected <see cref="BOItem.SharedOverrideSearch" /> state.
        /// </summary>
        /// <value>
        /// True for entities that the user has selected to override their sharing state when performing a query.
        /// </value>
        public bool SharedOverrideSearch
        {
            get => (bool)GetValue(SharedOverrideSearchProperty);
            set => SetValue(SharedOverrideSearchProperty, value);
        }

        #endregion //Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitySharingFilter" /> class.
        /// </summary>
        public EntitySharingFilter()
        {
            InitializeComponent();
            InitializeResources();
        }

        #endregion Constructors

        #region Events handlers

        /// <summary>
        /// Called when a dependency property value has changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The event arguments for the property changed event.</param>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EntitySharingFilter esFilter = d as EntitySharingFilter;

            esFilter?.PropertyChanged();
        }

        #endregion Events handlers

        #region Public methods

        /// <summary>
        /// Reset this filter back to its default state.
        ///  </summary>
        public override void Reset()
        {
            Shared = false;
            SharedOverrideSearch = false;
            SharedOverride = true;
            Value = new EntitySharingCriteria(Shared, SharedOverrideSearch, SharedOverride);
        }

        /// <summary>
        /// Initializes the value.
        /// </summary>
        protected override void InitializeValue()
        {
            if (Value != null && (Value is EntitySharingCriteria criteria))
            {
                Shared = criteria.Shared;
                SharedOverrideSearch = criteria.SharedOverrideSearch;
                SharedOverride = criteria.SharedOverride;
            }
        }

        /// <summary>
        /// Refreshes the value based on the state of the UI.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();

            EntitySharingCriteria criteria = new EntitySharingCriteria();
            criteria.Shared = Shared;
            criteria.SharedOverride = SharedOverride;
            criteria.SharedOverrideSearch = SharedOverrideSearch;
            Value = criteria;
        }

        /// <summary>
        /// Initializes the resources.
        /// </summary>
        private void InitializeResources()
        {
        }

        /// <summary>
        /// Updates the value when an update has occurred.
        /// </summary>
        private void PropertyChanged()
        {
            EntitySharingCriteria criteria = Value as EntitySharingCriteria;

            if (criteria != null)
            {
                criteria.Shared = Shared;
                criteria.SharedOverrideSearch = SharedOverrideSearch;
                criteria.SharedOverride = SharedOverride;
            }
        }

        /// <summary>
        /// Tell the filter whether the application needs to reply to a valid license or not.
        /// </summary>
        /// <returns>
        /// True if the license is valid.
        /// </returns>
        public override bool VerifyLicense()
        {
            var roles = Proxy.EntityManager.GetEntityList(EntityType.Role);
            lock (Proxy.EntityManager.SyncRoot)
            {
                foreach (var roleEntityId in roles)
                {
                    if (Proxy.EntityManager.GetEntity<IBORole>(roleEntityId).RoleType == RoleGuids.SharingManager)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion //Methods
    }
}
