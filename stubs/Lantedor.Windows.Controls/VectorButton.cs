// Stand-in for the WPF toolkit (the framework assembly is not here): a button that draws a geometry as its icon, on the side IconPosition gives.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
namespace Lantedor.Windows.Controls
{
    public class VectorButton : Button
    {
        public static readonly DependencyProperty IconGeometryProperty = DependencyProperty.Register("IconGeometry", typeof(System.Windows.Media.Geometry), typeof(VectorButton), new PropertyMetadata(null, OnPropertyIconChanged));

        public static readonly DependencyProperty IconPositionProperty = DependencyProperty.Register("IconPosition", typeof(Dock), typeof(VectorButton), new PropertyMetadata(Dock.Left, OnPropertyIconChanged));

        private readonly Path m_icon = new Path { Width = 16, Height = 16, Stretch = Stretch.Uniform, Margin = new Thickness(2) };

        public VectorButton()
        {
            m_icon.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("Foreground") { Source = this });
        }

        public System.Windows.Media.Geometry IconGeometry
        {
            get { return (System.Windows.Media.Geometry)GetValue(IconGeometryProperty); }
            set { SetValue(IconGeometryProperty, value); }
        }

        public Dock IconPosition
        {
            get { return (Dock)GetValue(IconPositionProperty); }
            set { SetValue(IconPositionProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (!(newContent is DockPanel panel && panel.Children.Contains(m_icon)))
            {
                Compose(newContent);
            }
        }

        private static void OnPropertyIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (VectorButton)d;
            button.m_icon.Data = button.IconGeometry;
            DockPanel.SetDock(button.m_icon, button.IconPosition);
            if (!(button.Content is DockPanel panel && panel.Children.Contains(button.m_icon)))
            {
                button.Compose(button.Content);
            }
        }

        private void Compose(object content)
        {
            var panel = new DockPanel();
            (m_icon.Parent as Panel)?.Children.Remove(m_icon);
            panel.Children.Add(m_icon);
            if (content is UIElement element)
            {
                (VisualTreeHelper.GetParent(element) as Panel)?.Children.Remove(element);
                panel.Children.Add(element);
            }
            else if (content != null)
            {
                panel.Children.Add(new ContentPresenter { Content = content });
            }
            Content = panel;
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(VectorButton), new PropertyMetadata(null, OnPropertyTitleChanged));

        /// <summary>
        /// The text beside the icon when the button has no content of its own (null for none).
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void OnPropertyTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (VectorButton)d;
            if (button.Content == null || Equals(button.Content, e.OldValue))
            {
                button.Content = button.Title;
            }
        }
    }
}
