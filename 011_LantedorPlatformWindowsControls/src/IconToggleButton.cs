using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A toggle button that shows an icon (an image, or else a geometry drawn in the foreground brush) beside its text; its
    /// template (Themes/Generic.xaml) shows the content instead when the toggle button is given one. HideLabel hides the
    /// text (it is then only the tooltip's).
    /// </summary>
    public class IconToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HideLabelProperty = DependencyProperty.Register("HideLabel", typeof(bool), typeof(IconToggleButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register("IconGeometry", typeof(System.Windows.Media.Geometry), typeof(IconToggleButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(IconToggleButton), new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(IconToggleButton), new PropertyMetadata(null));

        /// <summary>
        /// Whether the toggle button was given its own content (set by the derived toggle button when it is initialized); the
        /// icon and text are then left alone.
        /// </summary>
        protected bool m_hasCustomContent;

        static IconToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconToggleButton), new FrameworkPropertyMetadata(typeof(IconToggleButton)));
            GenericThemeDictionary.EnsureMerged();
        }

        public bool HideLabel
        {
            get { return (bool)GetValue(HideLabelProperty); }
            set { SetValue(HideLabelProperty, value); }
        }

        /// <summary>
        /// The icon drawn when there is no IconSource.
        /// </summary>
        public System.Windows.Media.Geometry IconGeometry
        {
            get { return (System.Windows.Media.Geometry)GetValue(IconGeometryProperty); }
            set { SetValue(IconGeometryProperty, value); }
        }

        public ImageSource IconSource
        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
