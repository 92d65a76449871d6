using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.WeekTimesSelector
{
    /// <summary>
    /// Enumeration for the type of days a selection applies to
    /// </summary>
    public enum AplicableDaySelectionType
    {
        /// <summary>
        /// Selection applies to all days
        /// </summary>
        [Enumeration(ResourceId = 38)]
        Always,
        /// <summary>
        /// Selection applies only to week days
        /// </summary>
        [Enumeration(ResourceId = 46)]
        Week,
        /// <summary>
        /// Selection applies to week-end days
        /// </summary>
        [Enumeration(ResourceId = 47)]
        Weekend,
        /// <summary>
        /// The selection applies to a custom selection of days
        /// </summary>
        [Enumeration(ResourceId = 4332)]
        Custom
    }
}
