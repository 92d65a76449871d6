// Stand-in for the platform's drill-down contract (the framework assembly is not here): a node of a drill-down tree.
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Platform.Interfaces.DrillDown
{
    public interface IDrillDownTreeNode
    {
        string Text { get; set; }

        ImageSource Icon { get; set; }

        /// <summary>
        /// Whether the user can go to what the node stands for.
        /// </summary>
        bool CanNavigateTo { get; }

        /// <summary>
        /// The tree item that shows the node.
        /// </summary>
        TreeViewItem ToTreeViewItem();
    }
}
