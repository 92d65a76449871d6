// Stand-in for the WPF toolkit (not available here): the tree searches of DependencyObjectHelper as extension methods.
using System.Windows;

namespace Lantedor.Windows.Controls
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest visual (else logical) ancestor of the given type, or null.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            return DependencyObjectHelper.FindAncestor<T>(element);
        }

        /// <summary>
        /// The first visual descendant of the given type, or null.
        /// </summary>
        public static T FindFirstVisualChildOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            return DependencyObjectHelper.FindFirstVisualChildOfType<T>(element);
        }
    }
}
