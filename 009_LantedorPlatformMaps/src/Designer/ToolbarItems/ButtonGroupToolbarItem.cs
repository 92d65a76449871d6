/*
 * Defines a toolbar item that shows a titled main button with an icon and toggles a popup of
 * grouped elements when that button is clicked. IsPopupOpen is the only state the two handlers
 * share: a click on the template's PART_MainButton flips it, and any left-button press that
 * reaches the designer sets it to false. OnApplyTemplate connects both handlers, so Designer must
 * already be set when the template is applied. The elements come either from the empty collection
 * made by the constructor or from the collection that Initialize builds.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Platform.Maps.Designer.ToolbarItems
{
    public class ButtonGroupToolbarItem : MapToolbarItem
    {
        /// <summary>
        /// Icon and Title default to null and IsPopupOpen defaults to false; the constructor sets
        /// the first two.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(ButtonGroupToolbarItem), new PropertyMetadata(null));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(ButtonGroupToolbarItem), new PropertyMetadata(null));
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(nameof(IsPopupOpen), typeof(bool), typeof(ButtonGroupToolbarItem), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to null, but the constructor always replaces it with an empty collection, so an
        /// item made through that constructor never exposes null here.
        /// </summary>
        public static readonly DependencyProperty GroupElementsProperty = DependencyProperty.Register(nameof(GroupElements), typeof(ObservableCollection<ButtonGroupToolbarElement>), typeof(ButtonGroupToolbarItem), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the group elements.
        /// </summary>
        public ObservableCollection<ButtonGroupToolbarElement> GroupElements
        {
            get { return (ObservableCollection<ButtonGroupToolbarElement>)GetValue(GroupElementsProperty); }
            set { SetValue(GroupElementsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is popup open.
        /// </summary>
        public bool IsPopupOpen
        {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>      
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonGroupToolbarItem"/> class.
        /// </summary>
        public ButtonGroupToolbarItem(string title, ImageSource icon)
        {
            Title = title;
            Icon = icon;
            // Gives the popup an empty list to show until Initialize supplies elements.
            GroupElements = new ObservableCollection<ButtonGroupToolbarElement>();
            VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// Initializes the <see cref="ButtonGroupToolbarItem"/> class.
        /// </summary>
        static ButtonGroupToolbarItem()
        {
            // Makes WPF look up a default style keyed by this type rather than by the base toolbar
            // item's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonGroupToolbarItem), new FrameworkPropertyMetadata(typeof(ButtonGroupToolbarItem)));
        }

        /// <summary>
        /// Called when [apply template].
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no PART_MainButton, nothing hooks the click and the popup can
            // only be opened by setting IsPopupOpen directly.
            var mainButton = Template.FindName("PART_MainButton", this) as Button;
            if (mainButton != null)
            {
                mainButton.Click += OnClicked;
            }

            // The preview event tunnels, so this handler sees the press before any element inside
            // the designer can mark it handled.
            Designer.PreviewMouseLeftButtonDown += OnDesignerMouseLeftButtonDown;
        }

        /// <summary>
        /// Called when [designer mouse left button down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnDesignerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left press in the designer closes the popup, including a press that only places
            // or selects something.
            IsPopupOpen = false;
        }

        /// <summary>
        /// Called when [main button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnClicked(object sender, RoutedEventArgs e)
        {
            // Each click flips the state, so a second click on the same button closes the popup.
            IsPopupOpen = !IsPopupOpen;
        }

        /// <summary>
        /// Initializes the specified group elements.
        /// </summary>
        /// <param name="groupElements">The group elements.</param>
        public void Initialize(System.Collections.Generic.List<ButtonGroupToolbarElement> groupElements)
        {
            // Copies the list into a new collection, so later changes to the passed list are not
            // seen; passing null throws ArgumentNullException from the collection constructor.
            GroupElements = new ObservableCollection<ButtonGroupToolbarElement>(groupElements);
        }
    }
}
