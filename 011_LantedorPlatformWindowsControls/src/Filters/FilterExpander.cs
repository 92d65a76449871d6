using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Custom Expander for filter
    /// </summary>
    public sealed class FilterExpander : Expander
    {
        /// <summary>
        /// <see cref="DependencyProperty"/> HasWarningsProperty
        /// </summary>
        public static readonly DependencyProperty HasWarningsProperty =
            DependencyProperty.Register("HasWarnings", typeof(bool), typeof(FilterExpander), new PropertyMetadata(false));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsContentAppliedProperty
        /// </summary>
        public static readonly DependencyProperty IsContentAppliedProperty =
            DependencyProperty.Register("IsContentApplied", typeof(bool), typeof(FilterExpander), new PropertyMetadata(true, OnPropertyIsContentAppliedChanged));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsContentEmptyProperty
        /// </summary>
        public static readonly DependencyProperty IsContentEmptyProperty =
            DependencyProperty.Register("IsContentEmpty", typeof(bool), typeof(FilterExpander), new PropertyMetadata(false));

        /// <summary>
        /// <see cref="DependencyProperty"/> IsContentValidProperty
        /// </summary>
        public static readonly DependencyProperty IsContentValidProperty =
            DependencyProperty.Register("IsContentValid", typeof(bool), typeof(FilterExpander), new PropertyMetadata(true));

        private static readonly ResourceDictionary s_resources;

        #region DependencyProperty Wrappers

        /// <summary>
        /// Gets or sets a value defining  if the attached filter has warnings.
        /// </summary>
        public bool HasWarnings
        {
            get { return (bool)GetValue(HasWarningsProperty); }
            set { SetValue(HasWarningsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating if the content is applied in the report.
        /// </summary>
        public bool IsContentApplied
        {
            get { return (bool)GetValue(IsContentAppliedProperty); }
            set { SetValue(IsContentAppliedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating if the content is empty.
        /// </summary>
        public bool IsContentEmpty
        {
            get { return (bool)GetValue(IsContentEmptyProperty); }
            set { SetValue(IsContentEmptyProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating if the content is valid.
        /// </summary>
        public bool IsContentValid
        {
            get { return (bool)GetValue(IsContentValidProperty); }
            set { SetValue(IsContentValidProperty, value); }
        }

        #endregion DependencyProperty Wrappers

        #region Public Constructor

        /// <summary>
        /// Initializes static members of the <see cref="FilterExpander"/> class.
        /// </summary>
        static FilterExpander()
        {
            try
            {
                s_resources = Application.LoadComponent(new System.Uri("/Lantedor.Platform.Windows.Controls;component/Filters/FilterExpander.generic.xaml", System.UriKind.Relative)) as ResourceDictionary;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterExpander"/> class.
        /// </summary>
        public FilterExpander()
        {
            Style = s_resources["FilterExpander"] as Style;
        }

        #endregion Public Constructor

        #region Static Event Handlers

        /// <summary>
        /// Occurs when the <see cref="IsContentApplied"/>'s dependency property changes.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyIsContentAppliedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = d as FilterExpander;
            if (filter != null && filter.Content is FilterBase)
            {
                var content = (FilterBase)filter.Content;
                filter.IsContentEmpty = !content.HasContent;
                content.RefreshIsExpanded();
            }
        }

        #endregion Static Event Handlers
    }
}
