using Lantedor.Platform.Windows.Controls.Filters;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Interaction logic for IsHitCriterionFilter.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "WPF Component.")]
    public partial class IsHitCriterionFilter : FilterBase
    {
        /// <summary>
        /// Identifies the <see cref="IsHit" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHitProperty = DependencyProperty.Register(
            "IsHit",
            typeof(bool),
            typeof(IsHitCriterionFilter),
            new PropertyMetadata(false, OnPropertyIsHitChanged));

        private BooleanCriteria m_criterion;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsHitCriterionFilter"/> class
        /// </summary>
        public IsHitCriterionFilter()
        {
            InitializeComponent();

            m_criterion = new BooleanCriteria(false);
        }

        /// <summary>
        /// Gets or sets the IsHit.
        /// </summary>
        /// <value>
        /// The IsHit.
        /// </value>
        public bool IsHit
        {
            get { return (bool)GetValue(IsHitProperty); }
            set { SetValue(IsHitProperty, value); }
        }

        /// <summary>
        /// Called when the property <see cref="IsHit" /> is changed.
        /// </summary>
        /// <param name="d">The object on which the property has been updated.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event
        /// data.</param>
        private static void OnPropertyIsHitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as IsHitCriterionFilter;
            filter?.OnIsHitChanged();
        }

        /// <summary>
        /// Method invoked when HitFilter has changed.
        /// </summary>
        protected void OnIsHitChanged()
        {
            m_criterion.Value = IsHit;
            OnValueChanged();
        }

        #region FilterBase overrides
        /// <summary>
        /// Resets the filter value
        /// </summary>
        public override void Reset()
        {
            IsHit = false;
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
                IsHit = m_criterion.Value;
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
