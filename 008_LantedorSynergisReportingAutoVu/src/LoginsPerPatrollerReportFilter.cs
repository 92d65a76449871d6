/*
 * XML-serializable filter for the logins-per-patroller report, holding a default patroller
 * criterion, a time range and an optional users criterion.
 */
namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System;
    using System.Xml.Serialization;
    using Lantedor.Platform.Resources;
    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.Filters;

    [XmlRoot]
    public class LoginsPerPatrollerReportFilter : AutoVuReportFilter
    {
        public LoginsPerPatrollerReportFilter()
        {
            // A new filter starts with an empty time criterion, so TimeRange has a value before
            // any selection.
            TimeRange = new DateTimeCriteria();
        }

        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter(4235, true, typeof(EntityFilter), 0, typeof(PatrollerFilterConfig))]
        public EntityCriteria Patroller { get; set; }

        [XmlElement(IsNullable = false)]
        [ReportFilter(685, true, typeof(DateTimeFilter))]
        public DateTimeCriteria TimeRange { get; set; }

        /// <summary>
        /// Users is the only criterion marked nullable in XML; Execute skips it when it is null.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(150, false, typeof(EntityFilter), EntityType.UserGroup, EntityType.User, EntityFilter.Flags.Users | EntityFilter.Flags.NotSortedByEntityTypeId, default(WarningMode))]
        public EntityCriteria Users { get; set; }
    }
}
