using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// TypedFieldFilter class.
    /// </summary>
    public partial class TypedFieldFilter
    {
        /// <summary>
        /// The CanAddFilterProperty static field
        /// </summary>
        public static readonly DependencyProperty CanAddFilterProperty =
            DependencyProperty.Register("CanAddFilter", typeof(bool), typeof(TypedFieldFilter), new PropertyMetadata(true));

        /// <summary>
        /// Gets the presenter base associated to the control.
        /// </summary>
        public TypedFieldFilterBase Presenter { get; private set; }

        /// <summary>
        /// Gets or sets whether we can add a filter.
        /// </summary>
        public bool CanAddFilter
        {
            get { return (bool)GetValue(CanAddFilterProperty); }
            set { SetValue(CanAddFilterProperty, value); }
        }

        /// <summary>
        /// Constructor that takes a TypefiedFieldFilterBase in argument.
        /// The TypedFieldFilterBase represents a specific type of filter, e.g. entity Type Filter.
        /// </summary>
        /// <param name="presenter">The TypedFieldFilterBase associated to the control.</param>
        public TypedFieldFilter(TypedFieldFilterBase presenter)
        {
            Presenter = presenter;
            InitializeComponent();
        }

        /// <summary>
        /// Callback invoked when the user clicks on the "Add Filter" button.
        /// It opens a context menu with all the available filters for the current filter type.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The sender event args.</param>
        void OnButtonAddFilterClick(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = m_buttonAddFilter.Resources["m_menuAddFilter"] as ContextMenu;

            if (menu != null)
            {
                menu.PlacementTarget = m_buttonAddFilter;
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                menu.IsOpen = true;
            }
        }

        void OnCommandDeleteRow(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            TypedFieldItem item = e.Parameter as TypedFieldItem;
            if (item != null)
            {
                Presenter.RemoveTypedFieldItem(item);
            }
        }

        public ContextMenu GetContextMenu()
        {
            return m_buttonAddFilter.Resources["m_menuAddFilter"] as ContextMenu;
        }
    }
}
