using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AutoVu.PatternAnalysis
{
    /// <summary>
    /// Multi region Hit report filter
    /// </summary>
    [XmlRoot]
    public class MultiRegionHitReportFilter : MultiRegionReportFilter
    {
        /// <summary>
        /// Is post match filter.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(13094, false, typeof(IsPostMatchedCriterionFilter))]
        public BooleanCriteria IsPostMatchedCriterion { get; set; }

        /// <summary>
        /// List of entity types.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(4239, false, typeof(EntityFilter), 1,
            typeof(EntityBrowserFlatView), EntityType.InCarLprAction, EntityType.OutCarLprAction, EntityType.PostMatchAction, EntityType.MapPointTransition, EntityType.TimeLimitedParkingRule, default(WarningMode))]
        public EntityCriteria Rules { get; set; }
    }
}
