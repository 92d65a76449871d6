using Lantedor.Sentinel.Resources.Synergis;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Search.Enumerations
{
    /// <summary>
    /// The assignment states of credentials that are valid in a search.
    /// </summary>
    public enum SearchAssignments
    {
        /// <summary>
        /// Include both assigned and unassigned credentials.
        /// </summary>
        All = 0,

        /// <summary>
        /// Only the credentials assigned to a cardholder or a visitor.
        /// </summary>
        [Enumeration(Priority = 1, ResourceId = (int) StringId.Assigned)]
        Assigned = 1,

        /// <summary>
        /// Only the credentials assigned to no one.
        /// </summary>
        [Enumeration(Priority = 2, ResourceId = (int) StringId.Unassigned)]
        Unassigned = 2
    }
}
