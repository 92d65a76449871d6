// Stand-in for the platform's drill-down contract (the framework assembly is not here): a view that details an entity.
using System.Collections.ObjectModel;

namespace Lantedor.Platform.Interfaces.DrillDown
{
    public interface IDrillDown
    {
        /// <summary>
        /// The node of the detailed entity.
        /// </summary>
        IDrillDownTreeNode Root { get; }

        /// <summary>
        /// The categories of the entities related to the detailed entity.
        /// </summary>
        ObservableCollection<IDrillDownTreeNode> Nodes { get; }
    }
}
