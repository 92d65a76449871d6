using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A combo box whose drop-down holds a control (an entity or event browser) instead of a list of choices; its
    /// closed box shows DisplayedImage and DisplayedText, which the owner sets from the browser's selection.
    /// </summary>
    public class ContainerComboBox : ComboBox
    {
        public static readonly DependencyProperty DisplayedImageProperty = DependencyProperty.Register("DisplayedImage", typeof(ImageSource), typeof(ContainerComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayedTextProperty = DependencyProperty.Register("DisplayedText", typeof(string), typeof(ContainerComboBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SupportsTransparencyProperty = DependencyProperty.Register("SupportsTransparency", typeof(bool), typeof(ContainerComboBox), new PropertyMetadata(false));

        public ImageSource DisplayedImage
        {
            get { return (ImageSource)GetValue(DisplayedImageProperty); }
            set { SetValue(DisplayedImageProperty, value); }
        }

        public string DisplayedText
        {
            get { return (string)GetValue(DisplayedTextProperty); }
            set { SetValue(DisplayedTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the drop-down may be drawn with transparency.
        /// </summary>
        public bool SupportsTransparency
        {
            get { return (bool)GetValue(SupportsTransparencyProperty); }
            set { SetValue(SupportsTransparencyProperty, value); }
        }

        /// <summary>
        /// The control in the drop-down is never a selected item: the box shows DisplayedText instead.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectedIndex != -1)
            {
                SelectedIndex = -1;
                return;
            }
            base.OnSelectionChanged(e);
        }
    }
}
