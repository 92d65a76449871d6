/*
 * Builds and launches the reads-and-hits-per-zone statistics query and passes the returned data to
 * the report result. Execute relies on Filter and ReportQuery being the types made by
 * CreateReportFilter and CreateReportQuery. It copies each filter criterion onto the
 * ReadsHitsStatsPerRuleReportQuery and starts the query through the report manager, keeping the
 * returned cookie. MergeQueryResult hands each ReadsHitsStatsPerRule table it receives to the
 * result object, which sums rows per rule. The default and footer fields declared here are the
 * columns that result object fills.
 */
using System;
using System.Data;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.LicensePlateManagement.Resources;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Security.PasswordStrengthEstimation;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AutoVu.Enumerations;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Synergis.Windows.Data.Report;

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Generates a report on License plate reads and hits by zone.
    /// </summary>
    [Report("{35225AB3-50AF-45c6-96AD-420F55E1DAAB}",
        4640, "{789E8929-5211-47bc-B834-2F27513D332C}",
        Sentinel.Common.Enumerations.Images.SmallImage.CameraLprReport,
        LicensePlateManagement.Resources.Images.LargeImage.Reports,
        3645,
        7056,
        TechnologyType.AutoVu)]
    [ReportPageLayout(PageLayout.Portrait)]
    [ExportFullReport(false)]
    [DrillDown(EntityType.AutoVuLprRule)]
    [FeatureAvailability("64436af5-fefd-42f4-a618-9d6c8c564d99")]
    [PrivilegeSecurity("{6214650b-ec4a-44ba-880d-b062516f71a2}")]
    public class ReadsHitsPerZoneReport : AutoVuStatsReport
    {
        /// <summary>
        /// Returns false, so this report offers no chart view.
        /// </summary>
        public override bool SupportCharts
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Executes the report.
        /// </summary>
        public override void Execute()
        {
            // The base implementation runs first; the casts below assume Filter and ReportQuery
            // are the instances built by the factory overrides further down.
            base.Execute();
            var filter = Filter as ReadsHitsPerZoneReportFilter;

            var query = ReportQuery as ReadsHitsStatsPerRuleReportQuery;
            if (filter.Sources != null)
            {
                // When the criteria need expansion, the included and excluded sets go to the query
                // whole instead of being resolved here one by one.
                if (filter.Sources.RequiresExpansion)
                {
                    query.SetExpansion(filter.Sources.IncludedEntities, filter.Sources.ExcludedEntities);
                }
                else
                {
                    // Otherwise each included GUID is looked up so the query gets its entity type;
                    // GUIDs with no known entity are skipped without error.
                    foreach (Guid guid in filter.Sources.IncludedEntities)
                    {
                        var be = Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                        if (be != null)
                        {
                            query.AddEntityToQuery(guid, be.Type);
                        }
                    }
                }
            }

            if (filter.TimeRange != null)
            {
                // FlattenTime turns the filter's time criteria into the value assigned to the
                // query's TimeRange.
                query.TimeRange = FlattenTime(filter.TimeRange);
            }

            if (filter.Users != null)
            {
                // Only included users are read here, and GUIDs with no known entity are dropped.
                foreach (Guid guid in filter.Users.IncludedEntities)
                {
                    var be = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (be != null)
                    {
                        query.AddEntityToQuery(guid, be.Type);
                    }
                }
            }

            if (filter.HitTypes?.ItemsList != null)
            {
                foreach (HitType hitType in filter.HitTypes.ItemsList)
                {
                    // Hit types that the converter maps to null are left out of the query.
                    var tempReportHitType = HitTypeConverter(hitType);

                    if (tempReportHitType != null)
                        query.HitTypes.Add(tempReportHitType.Value);
                }
            }

            // Only the first entry of Value is sent to the query, even when several reject reasons
            // are listed.
            if (filter.RejectReason != null && filter.RejectReason.ItemsList.Count > 0)
            {
                query.RejectReason = filter.RejectReason.Value[0];
            }

            // The rules, zones and groups picked in the LprRules criteria are added through the
            // base helper.
            AddEntityToQuery(filter.LprRules, query);

            // The query is started with the report's Timeout, and the returned cookie is stored
            // for the running query.
            Cookie = Proxy.ReportManager.BeginReportQuery(query, Timeout);
        }

        protected override ReportFilterBase CreateReportFilter()
        {
            return new ReadsHitsPerZoneReportFilter();
        }
        
        protected override ReportResultBase CreateReportResult()
        {
            return new ReadsHitsPerZoneReportResult();
        }

        protected override IQuery CreateReportQuery()
        {
            var filter = Filter as ReadsHitsPerZoneReportFilter;
            // Device time zones are used only when the user's setting is on and the range is
            // absolute; a relative range, or a missing filter or range, gives false.
            bool queryingUsingDeviceTimeZone = Proxy.EntityManager.CurrentUser.QueryUsingDeviceTimeZones &&
                                               filter != null && filter.TimeRange != null && filter.TimeRange.IsAbsolute;
            return new ReadsHitsStatsPerRuleReportQuery(queryingUsingDeviceTimeZone);
        }

        protected override void InsertDefaultFields()
        {
            InsertField(ZoneName, true);
            InsertField(ReadCount, true);
            InsertField(HitCount, true);
            InsertField(EnforcedHitsCount, true);
            InsertField(NotEnforcedHitsCount, true);
            InsertField(RejectedHitsCount, true);
            // Footer totals are added after the default grid fields.
            InsertFooterFields();
        }

        private void InsertFooterFields()
        {
            // Each footer prompt joins a per-column localized string, a line break, then the
            // shared string 4664 in parentheses; every footer field is typed double to hold the
            // sums.
            string prompt = $"{TLanguage.GetString(4666)}\r\n({TLanguage.GetString(4664)})";
            IField field = new Field(FooterTotalReadCount, typeof(double), true, prompt);
            FooterFields.Add(field);

            prompt = $"{TLanguage.GetString(4668)}\r\n({TLanguage.GetString(4664)})";
            field = new Field(FooterTotalHitCount, typeof(double), true, prompt);
            FooterFields.Add(field);

            prompt = $"{TLanguage.GetString(4605)}\r\n({TLanguage.GetString(4664)})";
            field = new Field(FooterTotalEnforcedHitsCount, typeof(double), true, prompt);
            FooterFields.Add(field);

            prompt = $"{TLanguage.GetString(4669)}\r\n({TLanguage.GetString(4664)})";
            field = new Field(FooterTotalNotEnforcedHitsCount, typeof(double), true, prompt);
            FooterFields.Add(field);

            prompt = $"{TLanguage.GetString(4670)}\r\n({TLanguage.GetString(4664)})";
            field = new Field(FooterTotalRejectedHitsCount, typeof(double), true, prompt);
            FooterFields.Add(field);
        }

        protected override void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            // The cast assumes each query result is an AutoVuDataSet; results lacking the
            // ReadsHitsStatsPerRule table are ignored.
            var result = (AutoVuDataSet)e.Result;

            if (result.ReadsHitsStatsPerRule == null)
                return;

            Result.MergeResult(result.ReadsHitsStatsPerRule);

            // The incoming table is disposed once its rows have been merged, so it must not be
            // used after this call.
            result.ReadsHitsStatsPerRule.Dispose();
        }
    }
}
