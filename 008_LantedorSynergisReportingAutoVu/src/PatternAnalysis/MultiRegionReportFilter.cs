using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AutoVu.PatternAnalysis
{
    /// <summary>
    /// Multi region report filter
    /// </summary>
    [XmlRoot]
    public class MultiRegionReportFilter : ProxyReportFilter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MultiRegionReportFilter()
        {
            Patrollers = new EntityCriteria();
            EventTime = new DateTimeCriteria();
            Regions = new RegionCriteria();
        }

        /// <summary>
        /// Range of dates of the reads
        /// </summary>
        [XmlElement(IsNullable = false)]
        [ReportFilter(914, true, typeof(DateTimeFilter), 2)]
        public DateTimeCriteria EventTime { get; set; }

        /// <summary>
        /// Executes a filter on the IsProtected column (column must exist)
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(6914, false, typeof(IsProtectedCriterionFilter))]
        public BooleanCriteria IsProtectedCriterion { get; set; }

        /// <summary>
        /// Patroller filter
        /// </summary>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter(4691, true, typeof(EntityFilter),
                      typeof(PatrollerLprUnitFilterConfig))]
        public EntityCriteria Patrollers { get; set; }

        /// <summary>
        /// Plate filter
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(4365, false, typeof(PlateFilter))]
        public PlateCriteria Plate { get; set; }

        /// <summary>
        /// Regions filter
        /// </summary>
        [XmlElement(IsNullable = false)]
        [ReportFilter(4548, true, typeof(RegionFilter))]
        public RegionCriteria Regions { get; set; }
    }



    internal class QueryInfo<T>
    {
        public ReportQueryCompletedEventArgs Arguments;
        public bool Completed;
        public readonly List<T> Tables = new List<T>();
    }
}
