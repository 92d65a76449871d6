/*
 * Builds a TreeView summary for a wizard: BuildRoot must run first, since Root stays null until
 * then and either BuildChildren overload would then throw. Each child is added under the current
 * Root as "Label:" or "Label: value". Every item gets the style passed to the constructor.
 */
using System.Windows;
using System.Windows.Controls;

using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Wizards
{
    public class CreationSummaryBuilder
    {
        private Style style;

        public TreeViewItem Root { get; private set; }

        public CreationSummaryBuilder(Style style)
        {
            this.style = style;
        }

        public void BuildChildren(int resourceKey)
        {
            // Example: if the resource text is "Name", the header is "Name:".
            Root.Items.Add(CreateTreeViewItem(FormatHeader(resourceKey)));
        }

        public void BuildChildren(int resourceKey, object value)
        {
            // The value goes through string.Format, so passing 5 gives "Name: 5", and a null value
            // gives "Name: ".
            Root.Items.Add(CreateTreeViewItem(FormatHeader(resourceKey, value)));
        }

        /// <summary>
        /// Calling this again replaces Root, and children added to the earlier root are not carried
        /// over.
        /// </summary>
        public void BuildRoot(int resourceKey)
        {
            Root = CreateTreeViewItem(TLanguage.GetString(resourceKey));
            Root.IsExpanded = true;
        }

        private TreeViewItem CreateTreeViewItem(string header)
        {
            return new TreeViewItem()
            {
                Style = style,
                Header = header
            };
        }

        private string FormatHeader(int resourceKey)
        {
            return string.Format("{0}:", TLanguage.GetString(resourceKey));
        }

        private string FormatHeader(int resourceKey, object value)
        {
            return string.Format("{0}: {1}", TLanguage.GetString(resourceKey), value);
        }
    }
}
