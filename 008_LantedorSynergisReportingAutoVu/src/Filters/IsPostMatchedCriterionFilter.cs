using Lantedor.Platform.Windows.Controls.Filters;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Interaction logic for IsPostMatchedCriterionFilter.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "WPF Component.")]
    public partial class IsPostMatchedCriterionFilter : FilterBase
    {
        /// <summary>
        /// Identifies the <see cref="IsPostMatched" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPostMatchedProperty = DependencyProperty.Register(
            "IsPostMatched",
            typeof(bool),
            typeof(IsPostMatchedCriterionFilter),
            new PropertyMetadata(false, OnPropertyIsPostMatchedChanged));

        private BooleanCriteria m_criterion;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsPostMatchedCriterionFilter"/> class
        /// </summary>
        public IsPostMatchedCriterionFilter()
        {
            InitializeComponent();

            m_criterion = new BooleanCriteria(false);
        }

        /// <summary>
        /// Gets or sets the IsPostMatched.
        /// </summary>
        /// <value>
        /// The IsPostMatched.
        /// </value>
        public bool IsPostMatched
        {
            get { return (bool)GetValue(IsPostMatchedProperty); }
            set { SetValue(IsPostMatchedProperty, value); }
        }

        /// <summary>
        /// Called when the property <see cref="IsPostMatched" /> is changed.
        /// </summary>
        /// <param name="d">The object on which the property has been updated.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event
        /// data.</param>
        private static void OnPropertyIsPostMatchedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as IsPostMatchedCriterionFilter)?.OnIsPostMatchedChanged();
        }

        /// <summary>
        /// Method invoked when IsPostMatched has changed.
        /// </summary>
        protected void OnIsPostMatchedChanged()
        {
            m_criterion.Value = IsPostMatched;
            OnValueChanged();
        }

        #region FilterBase overrides

        /// <summary>
        /// Resets the filter value
        /// </summary>
        public override void Reset()
        {
            IsPostMatched = false;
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
                IsPostMatched = m_criterion.Value;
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
