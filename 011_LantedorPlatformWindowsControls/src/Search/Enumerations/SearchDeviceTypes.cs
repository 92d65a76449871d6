using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources.Synergis;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Search.Enumerations
{
    /// <summary>
    /// The device types that can be selected in the search.
    /// </summary>
    public enum SearchDeviceTypes : byte
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0,

        /// <summary>
        /// Card reader
        /// </summary>
        [AccessReservedToAdmin]
        [Enumeration(Priority = 1, ResourceId = (int) StringId.CardReader, SmallImage = SmallImage.CardReader)]
        Reader = 1,

        /// <summary>
        /// Input.
        /// </summary>
        [AccessReservedToAdmin]
        [Enumeration(Priority = 2, ResourceId = (int) StringId.Input, SmallImage = SmallImage.Input)]
        Input = 2,

        /// <summary>
        /// Output.
        /// </summary>
        [AccessReservedToAdmin]
        [Enumeration(Priority = 3, ResourceId = (int) StringId.Output, SmallImage = SmallImage.Output)]
        Output = 3,
    }
}
