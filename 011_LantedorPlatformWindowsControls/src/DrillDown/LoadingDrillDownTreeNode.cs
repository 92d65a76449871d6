namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// The node shown in a category until its entities are gathered (it makes the category expandable).
    /// </summary>
    public class LoadingDrillDownTreeNode : DrillDownTreeNode
    {
        public LoadingDrillDownTreeNode()
            : base(false)
        {
            Text = "...";
        }
    }
}
