/*
 * Runs InventoryReport over a test directory of plate reads from two inventories of one rule, then
 * checks the query it builds, the rows it returns and the footer totals. CreateDirectory supplies
 * the reads described in its comment plus one read of inventory 7 from an earlier day.
 * CreateReport selects inventory 2, compares it against inventory 1 and keeps only the actions it
 * is given. RunAndWait executes the report, after which the tests read ReportQuery, Result.Data
 * and Result.FooterData. Action turns the Action column into an MlpiAction name, or into a dash
 * when the column is DBNull.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Synergis.Reporting.AutoVu;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Xunit;

namespace Lantedor.Tests.ReportingAutoVu
{
    public class InventoryReportTests
    {
        // Inventory 1 (08:00-08:30): ABC in row 1, DEF in row 1, GHI in row 2.
        // Inventory 2 (12:00-12:30): ABC still parked in row 1 since 08:05, DEF now in row 2, JKL new in row 1.
        static LprTestDirectory CreateDirectory()
        {
            return new LprTestDirectory(
                LprTestDirectory.Read("ABC", "2026-01-05T08:05:00Z", 1, LprTestDirectory.Row1, 0),
                LprTestDirectory.Read("DEF", "2026-01-05T08:10:00Z", 1, LprTestDirectory.Row1, 0),
                LprTestDirectory.Read("GHI", "2026-01-05T08:15:00Z", 1, LprTestDirectory.Row2, 0),
                LprTestDirectory.Read("ABC", "2026-01-05T12:05:00Z", 2, LprTestDirectory.Row1, 4 * 3600),
                LprTestDirectory.Read("DEF", "2026-01-05T12:10:00Z", 2, LprTestDirectory.Row2, 600),
                LprTestDirectory.Read("JKL", "2026-01-05T12:20:00Z", 2, LprTestDirectory.Row1, 60, new XAttribute("manual", true)),
                LprTestDirectory.Read("ABC", "2026-01-04T12:05:00Z", 7, LprTestDirectory.Row1, 0));
        }

        static InventoryReport CreateReport(LprTestDirectory directory, params MlpiAction[] actions)
        {
            var report = new InventoryReport();
            report.Initialize(directory.Workspace);
            var filter = (InventoryReportFilter)report.Filter;
            filter.Source.MlpiRule = LprTestDirectory.Rule;
            filter.Source.SourceType = InventorySourceType.Specific;
            filter.Source.Inventory = 2;
            filter.Comparison = new InventoryComparisonCriteria(1);
            filter.Comparison.Actions.AddRange(actions);
            return report;
        }

        static string Action(DataRow row)
        {
            return row["Action"] is DBNull ? "-" : ((MlpiAction)Convert.ToInt32(row["Action"])).ToString();
        }

        [Fact]
        public void Execute_QueriesBothInventoriesAndComparesThem()
        {
            LprTestDirectory directory = CreateDirectory();
            InventoryReport report = CreateReport(directory, MlpiAction.Added, MlpiAction.Removed, MlpiAction.Moved, MlpiAction.NoAction);

            LprTestDirectory.RunAndWait(report);

            var query = (ReadsReportQuery)report.ReportQuery;
            // The selected inventory comes first, then the one it is compared against.
            Assert.Equal(new short[] { 2, 1 }, query.InventoryIndexes);
            // The expected range, 07:55 to 12:35, runs from before the first read of inventory 1
            // at 08:05 to after the last read of inventory 2 at 12:20, and leaves out the read of
            // inventory 7.
            Assert.Equal(new DateTime(2026, 1, 5, 7, 55, 0), query.TimeRange.LowerBound);
            Assert.Equal(new DateTime(2026, 1, 5, 12, 35, 0), query.TimeRange.UpperBound);
            Assert.Empty(report.Errors);

            // Rows are keyed by plate and inventory index, for example ABC2; GHI appears as GHI1
            // because it is missing from inventory 2, so its removal is reported with inventory 1.
            var rows = report.Result.Data.Rows.Cast<DataRow>().ToDictionary(r => (string)r["LprPlate"] + (short)r["InventoryIndex"]);
            Assert.Equal(new[] { "ABC2", "DEF2", "GHI1", "JKL2" }, rows.Keys.OrderBy(k => k));
            // ABC stays in row 1 (NoAction), DEF moves to row 2 (Moved), GHI disappears (Removed)
            // and JKL is new (Added).
            Assert.Equal("NoAction", Action(rows["ABC2"]));
            Assert.Equal("Moved", Action(rows["DEF2"]));
            Assert.Equal("Removed", Action(rows["GHI1"]));
            Assert.Equal("Added", Action(rows["JKL2"]));
            Assert.Equal("Zone A", rows["DEF2"]["MlpiZoneName"]);
            Assert.Equal("Row 2", rows["DEF2"]["MlpiRowName"]);
            // Arrival equals the time of ABC's read in inventory 1.
            Assert.Equal(new DateTime(2026, 1, 5, 8, 5, 0), rows["ABC2"]["Arrival"]);
            Assert.Equal("Car 12", rows["JKL2"]["PatrollerName"]);

            DataRow footer = report.Result.FooterData.Rows[0];
            Assert.Equal(1L, footer["FooterTotalAdded"]);
            Assert.Equal(1L, footer["FooterTotalRemoved"]);
            Assert.Equal(1L, footer["FooterTotalMoved"]);
            // JKL's read carries the manual attribute and is the one manual entry; this total is a
            // double while the other totals are long.
            Assert.Equal(1.0, footer["FooterManualEntries"]);
        }

        [Fact]
        public void CompareInventories_ShowsOnlyTheActionsOfTheFilterAndDropsManualRemovals()
        {
            LprTestDirectory directory = CreateDirectory();
            // MNO appears only in inventory 2 and carries a processedFlag value; with Added as the
            // only kept action, it produces no row and is counted as one manual removal instead of
            // an addition.
            directory.Directory.Document.Root.Add(
                LprTestDirectory.Read("MNO", "2026-01-05T12:25:00Z", 2, LprTestDirectory.Row2, 0, new XAttribute("processedFlag", 0x40)));
            InventoryReport report = CreateReport(directory, MlpiAction.Added);

            LprTestDirectory.RunAndWait(report);

            DataRow added = Assert.Single(report.Result.Data.Rows.Cast<DataRow>());
            Assert.Equal("JKL", added["LprPlate"]);
            DataRow footer = report.Result.FooterData.Rows[0];
            // With only Added requested, the removed and moved totals are 0 although GHI and DEF
            // would qualify, so the totals follow the filter's actions.
            Assert.Equal(1L, footer["FooterTotalAdded"]);
            Assert.Equal(0L, footer["FooterTotalRemoved"]);
            Assert.Equal(0L, footer["FooterTotalMoved"]);
            Assert.Equal(1L, footer["FooterTotalManuallyRemoved"]);
        }

        [Fact]
        public void CompareInventories_WithoutComparisonLeavesTheLatestInventoryUnmatched()
        {
            LprTestDirectory directory = CreateDirectory();
            var report = new InventoryReport();
            report.Initialize(directory.Workspace);
            var filter = (InventoryReportFilter)report.Filter;
            filter.Source.MlpiRule = LprTestDirectory.Rule;
            // No comparison criteria are set, so only the latest inventory is queried.
            filter.Source.SourceType = InventorySourceType.Latest;

            LprTestDirectory.RunAndWait(report);

            var query = (ReadsReportQuery)report.ReportQuery;
            // Inventory 7 exists but its read is older, and the expected latest inventory is 2,
            // not the highest index.
            Assert.Equal(new short[] { 2 }, query.InventoryIndexes);
            Assert.Equal(new[] { "ABC", "DEF", "JKL" }, report.Result.Data.Rows.Cast<DataRow>().Select(r => (string)r["LprPlate"]).OrderBy(p => p));
            // Without a comparison, no row gets an action.
            Assert.All(report.Result.Data.Rows.Cast<DataRow>(), row => Assert.Equal("-", Action(row)));
        }
    }
}
