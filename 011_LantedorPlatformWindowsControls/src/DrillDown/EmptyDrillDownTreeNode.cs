namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// The node shown in a category that holds no entity.
    /// </summary>
    public class EmptyDrillDownTreeNode : DrillDownTreeNode
    {
        public EmptyDrillDownTreeNode()
            : base(false)
        {
            Text = "-";
        }
    }
}
