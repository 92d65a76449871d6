/*
 * Runs the log-ons per patroller and reads and hits per zone reports over the data of
 * LprReportsTests.CreateDirectory for the Day5 range and checks the query and the rows each one
 * produces.
 */
using System;
using System.Data;
using System.Linq;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.AutoVu;
using Xunit;
using ReportHitType = Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType;

namespace Lantedor.Tests.ReportingAutoVu
{
    /// <summary>
    /// The log-ons per patroller and per-zone reports, each from its filters to its rows.
    /// </summary>
    public class LprStatsReportsTests
    {
        [Fact]
        public void LoginsPerPatrollerReport_ShowsTheLogOnsOfThePatroller()
        {
            LprTestDirectory directory = LprReportsTests.CreateDirectory();
            var report = new LoginsPerPatrollerReport();
            report.Initialize(directory.Workspace);
            var filter = (LoginsPerPatrollerReportFilter)report.Filter;
            filter.Patroller = new EntityCriteria();
            filter.Patroller.IncludedEntities.Add(LprTestDirectory.Patroller);
            filter.TimeRange = LprReportsTests.Day5();

            LprTestDirectory.RunAndWait(report);

            // The patroller included in the filter becomes the query's single patroller id.
            Assert.Equal(LprTestDirectory.Patroller, ((LoginRecorderPerPatrollerQuery)report.ReportQuery).PatrollerId);
            DataRow row = Assert.Single(report.Result.Data.Rows.Cast<DataRow>());
            // The log-out time comes from the lprLogin's logout attribute and the user name from
            // the admin user entity.
            Assert.Equal(new DateTime(2026, 1, 5, 15, 0, 0), row["LogoutTime"]);
            Assert.Equal("admin", row["UserName"]);
        }

        [Fact]
        public void ReadsHitsPerZoneReport_CountsPerZoneWithTheHitTypesAsked()
        {
            LprTestDirectory directory = LprReportsTests.CreateDirectory();
            var report = new ReadsHitsPerZoneReport();
            report.Initialize(directory.Workspace);
            var filter = (ReadsHitsPerZoneReportFilter)report.Filter;
            filter.TimeRange = LprReportsTests.Day5();
            filter.HitTypes = new EnumCriteria<ReportHitType>();
            filter.HitTypes.Value.Add(ReportHitType.Permit);

            LprTestDirectory.RunAndWait(report);

            // Every read from LprReportsTests.Read carries the Lot P1 rule as its zone, so its
            // three Day5 reads count; with only Permit hits asked, the rejected Permit hit on
            // read3 is the one hit, and the footer totals it as a double.
            DataRow zone = report.Result.Data.Rows.Cast<DataRow>().Single(r => (Guid)r["ZoneGuid"] == LprTestDirectory.Rule);
            Assert.Equal("Lot P1", zone["ZoneName"]);
            Assert.Equal(3, zone["ReadCount"]);
            Assert.Equal(1, zone["HitCount"]);
            Assert.Equal(1, zone["RejectedHitsCount"]);
            Assert.Equal(1.0, report.Result.FooterData.Rows[0]["FooterTotalHitCount"]);
        }
    }
}
