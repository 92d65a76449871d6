// Stand-in for the WPF toolkit's menu helpers (not available here): hides the separators a menu does not need.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public static class ContextMenuHelper
    {
        /// <summary>
        /// Collapses the separators that start or end the menu or follow another separator, counting only the visible
        /// entries; with removeHidden the collapsed separators are also taken out of the list.
        /// </summary>
        public static void HideUselessSeparators(ItemsControl menu)
        {
            HideUselessSeparators(menu.Items, false);
        }

        public static void HideUselessSeparators(IList items, bool removeHidden)
        {
            var visible = items.OfType<UIElement>().Where(e => e.Visibility == Visibility.Visible || e is Separator).ToList();
            bool previousIsSeparator = true;
            Separator lastSeparator = null;
            foreach (UIElement element in visible)
            {
                var separator = element as Separator;
                if (separator != null)
                {
                    separator.Visibility = previousIsSeparator ? Visibility.Collapsed : Visibility.Visible;
                    if (!previousIsSeparator)
                    {
                        lastSeparator = separator;
                    }
                    previousIsSeparator = true;
                }
                else
                {
                    previousIsSeparator = false;
                    lastSeparator = null;
                }
            }
            if (lastSeparator != null)
            {
                lastSeparator.Visibility = Visibility.Collapsed;
            }
            if (removeHidden)
            {
                foreach (Separator separator in items.OfType<Separator>().Where(s => s.Visibility != Visibility.Visible).ToList())
                {
                    items.Remove(separator);
                }
            }
        }
    }
}
