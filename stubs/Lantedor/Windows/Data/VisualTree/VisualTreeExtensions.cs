// Stand-in for the framework's visual tree helpers (the framework assembly is not here): the nearest ancestor of a type
// of an element in the visual (or logical) tree.
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Windows.Data.VisualTree
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest ancestor of the element that is a <typeparamref name="T"/> (the element itself first when asked), or null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject element, bool includeSelf) where T : DependencyObject
        {
            DependencyObject current = includeSelf ? element : GetParent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }
                current = GetParent(current);
            }
            return null;
        }

        static DependencyObject GetParent(DependencyObject element)
        {
            return element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
        }
    }
}
