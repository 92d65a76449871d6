using Lantedor.Platform.Windows.Controls.Filters;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Interaction logic for IsProtectedCriterionFilter.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "WPF Component.")]
    public partial class IsProtectedCriterionFilter : FilterBase
    {
        /// <summary>
        /// Identifies the <see cref="IsProtected" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsProtectedProperty = DependencyProperty.Register(
            "IsProtected",
            typeof(bool),
            typeof(IsProtectedCriterionFilter),
            new PropertyMetadata(false, OnPropertyIsProtectedChanged));

        private BooleanCriteria m_criterion;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsProtectedCriterionFilter"/> class
        /// </summary>
        public IsProtectedCriterionFilter()
        {
            InitializeComponent();

            m_criterion = new BooleanCriteria(false);
        }

        /// <summary>
        /// Gets or sets the IsProtected.
        /// </summary>
        /// <value>
        /// The IsProtected.
        /// </value>
        public bool IsProtected
        {
            get { return (bool)GetValue(IsProtectedProperty); }
            set { SetValue(IsProtectedProperty, value); }
        }

        /// <summary>
        /// Called when the property <see cref="IsProtected" /> is changed.
        /// </summary>
        /// <param name="d">The object on which the property has been updated.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event
        /// data.</param>
        private static void OnPropertyIsProtectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as IsProtectedCriterionFilter)?.OnIsProtectedChanged();
        }

        /// <summary>
        /// Method invoked when IsProtected has changed.
        /// </summary>
        protected void OnIsProtectedChanged()
        {
            m_criterion.Value = IsProtected;
            OnValueChanged();
        }

        #region FilterBase overrides
        /// <summary>
        /// Resets the filter value
        /// </summary>
        public override void Reset()
        {
            IsProtected = false;
        }

        /// <summary>
        /// Initializes the filter from the user value.
        /// </summary>
        protected override void InitializeValue()
        {
            base.InitializeValue();

            if (Value is BooleanCriteria)
            {
                m_criterion = Value as BooleanCriteria;
                IsProtected = m_criterion.Value;
            }
            ValidateState();
        }

        /// <summary>
        /// Updates the user value from the filter.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();

            Value = m_criterion;
        }
        #endregion
    }
}
