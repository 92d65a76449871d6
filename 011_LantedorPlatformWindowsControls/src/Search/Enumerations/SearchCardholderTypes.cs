using Lantedor.Sentinel.Resources.Synergis;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Search.Enumerations
{
    /// <summary>
    /// The cardholder types that are valid in a search.
    /// </summary>
    public enum SearchCardholderTypes
    {
        /// <summary>
        /// Include both cardholders and visitors.
        /// </summary>
        All = 0,

        /// <summary>
        /// Only cardholders.
        /// </summary>
        [AccessReservedToAdmin]
        [Enumeration(Priority = 1, ResourceId = (int) StringId.Cardholder, SmallImage = Sentinel.Common.Enumerations.Images.SmallImage.Cardholder)]
        CardholderOnly = 1,

        /// <summary>
        /// Only visitors.
        /// </summary>
        [AccessReservedToAdmin]
        [Enumeration(Priority = 2, ResourceId = (int) StringId.Visitor, SmallImage = Sentinel.Common.Enumerations.Images.SmallImage.VisitorEvent)]
        VisitorOnly = 2
    }
}
