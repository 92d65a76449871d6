using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// A node of the drill down tree: an icon and a text.
    /// </summary>
    public class DrillDownTreeNode : TreeViewItem, IDrillDownTreeNode
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(DrillDownTreeNode), new PropertyMetadata(string.Empty, OnHeaderPropertyChanged));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(DrillDownTreeNode), new PropertyMetadata(null, OnHeaderPropertyChanged));

        /// <summary>
        /// Initializes a node; a node that is not selectable does not take the focus (categories, messages).
        /// </summary>
        /// <param name="isSelectable">Whether the user can select the node.</param>
        public DrillDownTreeNode(bool isSelectable)
        {
            Focusable = isSelectable;
            UpdateHeader();
        }

        /// <summary>
        /// Initializes a selectable node with its text and icon.
        /// </summary>
        public DrillDownTreeNode(string text, ImageSource icon)
            : this(true)
        {
            Text = text;
            Icon = icon;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public virtual bool CanNavigateTo
        {
            get { return false; }
        }

        public TreeViewItem ToTreeViewItem()
        {
            return this;
        }

        /// <summary>
        /// Shows the node's entity as active (its type's icon) or inactive (grayed).
        /// </summary>
        public void SetEntityNodeState(EntityType entityType, bool isActive)
        {
            Icon = ImageProvider.GetImageSource(entityType.GetSmallImage());
            Opacity = isActive ? 1.0 : 0.5;
        }

        private void UpdateHeader()
        {
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(new Image { Source = Icon, Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
            header.Children.Add(new TextBlock { Text = Text });
            Header = header;
        }

        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DrillDownTreeNode)d).UpdateHeader();
        }
    }
}
