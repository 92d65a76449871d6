using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A layer laid over a window's content (placed last in a grid that holds the content) in which popups are shown
    /// above everything else, the latest added with the highest z-index on top. Modal popups look for the layer of their
    /// owner's window and fall back to the element's own adorner layer when the window has none.
    /// </summary>
    public class OverlayAdornerLayer : Grid
    {
        /// <summary>
        /// The layer that covers the element: the nearest one among its ancestors, else the first one in its window.
        /// </summary>
        public static OverlayAdornerLayer GetAdornerLayer(UIElement element)
        {
            if (element == null)
            {
                return null;
            }
            for (DependencyObject current = element; current != null; current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
            {
                if (current is OverlayAdornerLayer layer)
                {
                    return layer;
                }
            }
            Window window = element as Window ?? Window.GetWindow(element);
            return window != null ? Lantedor.Windows.Controls.DependencyObjectHelper.FindFirstVisualChildOfType<OverlayAdornerLayer>(window) : null;
        }

        /// <summary>
        /// Shows the element in the layer at the given z-index.
        /// </summary>
        public void Add(UIElement element, int zIndex)
        {
            if (element == null || Children.Contains(element))
            {
                return;
            }
            SetZIndex(element, zIndex);
            Children.Add(element);
        }

        /// <summary>
        /// Takes the element out of the layer.
        /// </summary>
        public void Remove(UIElement element)
        {
            Children.Remove(element);
        }
    }
}
