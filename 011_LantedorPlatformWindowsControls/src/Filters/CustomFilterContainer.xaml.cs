/*
 * Hosts an attached custom filter inside a filter container. It shows the filter's view and copies
 * its mandatory flag. It also keeps the container's Value and the filter's FilterData in step in
 * both directions. When the filter raises Modified, its data is wrapped in a CustomFilterCriteria
 * and validity is recomputed. InitializeValue pushes a stored criteria back into the filter, and
 * Reset clears both sides. Dispose unhooks, disposes and drops the filter.
 */
using System;
using System.Reflection;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// CustomFilterContainer class.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public partial class CustomFilterContainer
    {
        #region Static fields

        /// <summary>
        /// The ViewProperty dependency property
        /// </summary>
        static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(UIElement), typeof(CustomFilterContainer), new PropertyMetadata(null));

        #endregion Static fields

        #region Fields

        /// <summary>
        /// Null until AttachCustomFilter receives a non-null filter; once attached, this container
        /// disposes it.
        /// </summary>
        ICustomFilter m_customFilter;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the view content.
        /// </summary>
        public UIElement View
        {
            get { return (UIElement)GetValue(ViewProperty); }
            // Set only from the attached filter's view, and cleared to null on dispose.
            private set { SetValue(ViewProperty, value); }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomFilterContainer()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Disposes the current object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_customFilter != null)
            {
                // Unhooking before Dispose keeps OnCustomFilterModified from being called on a
                // filter that is being disposed.
                UnsubscribeCustomFilter();
                m_customFilter.Dispose();
                m_customFilter = null;
                View = null;
            }

            base.Dispose(disposing);
        }
        
        void OnCustomFilterModified(object sender, EventArgs e)
        {
            if (m_customFilter != null)
            {
                // Every modification replaces Value with a new criteria wrapping the filter's
                // current data string, even when that string is null.
                CustomFilterCriteria criteria = new CustomFilterCriteria(m_customFilter.FilterData);
                    Value = criteria;
            }

            // Runs even with no filter attached, in which case ValidateState sets IsStateValid to
            // false.
            ValidateState();
        }

        /// <summary>
        /// Attaches the given custom filter to this container. 
        /// </summary>
        /// <param name="filter">Custom filter to attach.</param>
        public void AttachCustomFilter(ICustomFilter filter)
        {
            // A null filter leaves the container unchanged.
            if (filter != null)
            {
                m_customFilter = filter;
                // View and IsMandatory are read only after Initialize(Workspace) has run on the
                // filter.
                m_customFilter.Initialize(Workspace);
                View = m_customFilter.View;
                IsMandatory = m_customFilter.IsMandatory;
                SubscribeCustomFilter();
            }
        }

        /// <summary>
        /// Reset the action to its default state.
        /// </summary>
        public override void Reset()
        {
            if (m_customFilter != null)
            {
                // The filter's data is cleared first, so it does not keep stale criteria after
                // Value is set to null.
                m_customFilter.FilterData = null;
            }
            Value = null;
        }


        /// <summary>
        /// Initializes the value of the interior field.
        /// </summary>
        protected override void InitializeValue()
        {
            // Only a CustomFilterCriteria value is pushed into the filter; a null Value or any
            // other type leaves FilterData unchanged.
            if (m_customFilter != null && Value is CustomFilterCriteria)
            {
                m_customFilter.FilterData = ((CustomFilterCriteria)Value).Value;
            }
        }

        /// <summary>
        /// Validates if the object is in valid state.
        /// </summary>
        protected override void ValidateState()
        {
            // False whenever no filter is attached; otherwise it follows the filter's own state.
            IsStateValid = (m_customFilter != null && m_customFilter.IsStateValid);
        }

        void SubscribeCustomFilter()
        {
            if (m_customFilter != null)
            {
                m_customFilter.Modified += OnCustomFilterModified;
            }
        }

        void UnsubscribeCustomFilter()
        {
            if (m_customFilter != null)
            {
                m_customFilter.Modified -= OnCustomFilterModified;
            }
        }
        
        #endregion Methods
    }
}
