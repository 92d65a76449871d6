using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// MLPI advanced search
    /// </summary>
    [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespaceShouldNotContainPublicTypes")]
    public partial class MlpiAdvancedSearchFilter : FilterBase
    {
        #region Dependency Property Definition

        /// <summary>
        /// MLPI Settings dependency property.
        /// </summary>
        public static readonly DependencyProperty QueryManuallyRemovedOnlyProperty = DependencyProperty.Register(
            nameof(QueryManuallyRemovedOnly),
            typeof(bool),
            typeof(MlpiAdvancedSearchFilter),
            new PropertyMetadata(false, OnPropertyCheckValuesChanged));

        #endregion

        #region Properties

        /// <summary>
        /// Designates whether the alert's query must only return results with the "Manually removed?" attribute
        /// checked.
        /// </summary>
        public bool QueryManuallyRemovedOnly
        {
            get => (bool)GetValue(QueryManuallyRemovedOnlyProperty);
            set => SetValue(QueryManuallyRemovedOnlyProperty, value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MlpiAdvancedSearchFilter"/> class
        /// </summary>
        public MlpiAdvancedSearchFilter()
        {
            InitializeComponent();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Initializes the filter from the modified criteria.
        /// </summary>
        protected override void InitializeValue()
        {
            if (Value is MlpiAdvancedSearchCriteria)
            {
                MlpiAdvancedSearchCriteria lpiFilter = (MlpiAdvancedSearchCriteria)Value;
                QueryManuallyRemovedOnly = lpiFilter.QueryManuallyRemovedOnly;
            }

            IsStateValid = true;
        }

        /// <summary>
        /// Called when the user changes a value.
        /// </summary>
        private void OnCheckValuesChanged()
        {
            Value = new MlpiAdvancedSearchCriteria(QueryManuallyRemovedOnly);
            IsStateValid = true;
        }

        /// <summary>
        /// Notify the property editor's value changed callback.
        /// </summary>
        private static void OnPropertyCheckValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as MlpiAdvancedSearchFilter;
            p?.OnCheckValuesChanged();
        }

        #endregion
    }
}
