// Stand-in for the WPF toolkit (not available here): searches of the visual and logical trees.
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public static class DependencyObjectHelper
    {
        /// <summary>
        /// The nearest visual (else logical) ancestor of the given type, or null.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
                if (current is T found)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The first visual descendant of the given type, breadth first, or null.
        /// </summary>
        public static T FindFirstVisualChildOfType<T>(DependencyObject element) where T : DependencyObject
        {
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                int count = current is Visual ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                        return found;
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// The first logical descendant of the given type, breadth first, or null.
        /// </summary>
        public static T FindFirstLogicalChildOfType<T>(DependencyObject element) where T : DependencyObject
        {
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(queue.Dequeue()))
                {
                    if (child is T found)
                        return found;
                    if (child is DependencyObject dependencyObject)
                        queue.Enqueue(dependencyObject);
                }
            }
            return null;
        }
    }
}
