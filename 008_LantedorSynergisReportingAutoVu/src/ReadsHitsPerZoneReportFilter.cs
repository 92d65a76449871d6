using Lantedor.LicensePlateManagement.Resources;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.AutoVu.Enumerations;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.Filters;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Platform.Windows.Controls;
using System.Linq;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Represention of the filters for a <see cref="ReadsHitsPerZoneReport"/> instance.
    /// </summary>
    [XmlRoot]
    public class ReadsHitsPerZoneReportFilter : AutoVuStatsReportFilter
    {
        #region Properties

        /// <summary>
        /// Gets or sets the sources.
        /// </summary>
        [ReportFilterAttribute(4691, true, typeof(EntityFilter), 0, typeof(ReadsHitsPerZoneFilterConfig))]
        [XmlElement(IsNullable = false)]
        public EntityCriteria Sources { get; set; }

        /// <summary>
        /// Gets or sets the time range.
        /// </summary>
        [DefaultFilter]
        [ReportFilter(685, true, typeof(DateTimeFilter))]
        [XmlElement(IsNullable = false)]
        public DateTimeCriteria TimeRange { get; set; }

        /// <summary>
        /// Gets or sets the types of hit to return lpr units for.
        /// </summary>
        [ReportFilter(4562, false, typeof(EnumerationFilter), typeof(HitType), typeof(HitTypeFilterConfig))]
        [XmlElement(IsNullable = true)]
        public EnumCriteria<HitType> HitTypes { get; set; }

        /// <summary>
        /// Gets or sets the range of Users to include in the report.
        /// </summary>
        [ReportFilter(106, false, typeof(EntityFilter), EntityType.User, EntityFilter.Flags.ShowMembers | EntityFilter.Flags.ShowInactive, WarningMode.None)]
        [XmlElement(IsNullable = true)]
        public EntityCriteria Users { get; set; }

        /// <summary>
        /// Gets or sets the reject reasons to search for.
        /// </summary>
        [ReportFilter(4564, false, typeof(RejectReasonFilter), RejectReasonFilter.FilterDisplay.ComboBox, RejectReasonFilter.RejectLists.OvertimeHit | RejectReasonFilter.RejectLists.PermitHit)]
        [XmlElement(IsNullable = true)]
        public GenericListFilterCriteria<string> RejectReason { get; set; }

        /// <summary>
        /// Gets or sets the entities to search hits for.
        /// </summary>
        [ReportFilter(4239, false, typeof(EntityFilter), typeof(EntityBrowserFlatView), EntityType.AutoVuParkingZone, EntityType.AutoVuLprRuleGroup, EntityType.AutoVuZoneGroup, WarningMode.None)]
        [XmlElement(IsNullable = true)]
        public EntityCriteria LprRules { get; set; }

        #endregion Properties

        public override bool SetDefaultFilter(object value)
        {
            if (value is System.Guid)
            {
                var guid = (System.Guid)value;
                if (guid != System.Guid.Empty)
                {
                    Sources.IncludedEntities.Add(guid);
                    return true;
                }
            }
            return base.SetDefaultFilter(value);
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ReadsHitsPerZoneReportFilter class.
        /// </summary>
        public ReadsHitsPerZoneReportFilter()
        {
            TimeRange = new DateTimeCriteria();
            Sources = new EntityCriteria();
        }

        #endregion Constructors

        #region Private classes

        private sealed class ReadsHitsPerZoneFilterConfig : EntityFilterConfig
        {
            #region Overrides of EntityFilterConfig

            public override IEntityTypeCollection EntityTypes => new EntityTypeCollection() { { EntityType.AutoVuLprRule, new byte[0] } };

            public override IList<EntityType> SelectableEntityTypes => new List<EntityType>() { EntityType.AutoVuLprRule };

            #endregion
        }

        private sealed class HitTypeFilterConfig : EnumerationFilterConfig
        {
            #region Overrides of EnumerationFilterConfig

            public override IList<System.Enum> AcceptedValues
            {
                get
                {
                    var acceptedValues = new List<HitType>{
                        HitType.Overtime,
                        HitType.Permit,
                        HitType.SharedPermit
                    };

                    return acceptedValues.Cast<System.Enum>().ToList();
                }
            }

            #endregion
        }

        #endregion Private classes
    }
}
