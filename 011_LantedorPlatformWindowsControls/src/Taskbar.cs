using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Monitors;

namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>
    /// The taskbar of a monitor window (its content: the page list and the buttons), docked on one side of the window.
    /// Its DataContext is the monitor's context.
    /// </summary>
    public class Taskbar : ContentControl
    {
        public static readonly DependencyProperty DockPositionProperty =
            DependencyProperty.Register(nameof(DockPosition), typeof(Dock), typeof(Taskbar), new PropertyMetadata(Dock.Top));

        /// <summary>
        /// Gets or sets the side of the window the taskbar is on.
        /// </summary>
        public Dock DockPosition
        {
            get { return (Dock)GetValue(DockPositionProperty); }
            set { SetValue(DockPositionProperty, value); }
        }

        /// <summary>
        /// Scrolls the lists of the taskbar that hold the monitor's active page to it.
        /// </summary>
        public void ShowActivePage()
        {
            object page = (DataContext as IMonitorContext)?.ActivePage;
            if (page != null)
            {
                ShowPage(this, page);
            }
        }

        private static void ShowPage(DependencyObject parent, object page)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var list = child as ListBox;
                if (list != null && list.Items.Contains(page))
                {
                    list.ScrollIntoView(page);
                }
                ShowPage(child, page);
            }
        }
    }
}
