using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A tab of a ConfigurationTabControl: its header shows the icon and the name of the item.
    /// </summary>
    public class ConfigurationTabItem : TabItem
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ConfigurationTabItem), new PropertyMetadata(null, OnPropertyHeaderChanged));

        public static readonly DependencyProperty ItemNameProperty = DependencyProperty.Register("ItemName", typeof(string), typeof(ConfigurationTabItem), new PropertyMetadata(string.Empty, OnPropertyHeaderChanged));

        private readonly Image m_headerImage = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBlock m_headerText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

        public ConfigurationTabItem()
        {
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(m_headerImage);
            header.Children.Add(m_headerText);
            Header = header;
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the tab is the one that adds a tab when clicked.
        /// </summary>
        public bool IsAddTab { get; set; }

        /// <summary>
        /// Gets or sets whether the tab is a default one, which cannot be removed.
        /// </summary>
        public bool IsDefault { get; set; }

        public string ItemName
        {
            get { return (string)GetValue(ItemNameProperty); }
            set { SetValue(ItemNameProperty, value); }
        }

        private static void OnPropertyHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (ConfigurationTabItem)d;
            item.m_headerImage.Source = item.Icon;
            item.m_headerImage.Visibility = item.Icon != null ? Visibility.Visible : Visibility.Collapsed;
            item.m_headerText.Text = item.ItemName;
        }
    }
}
