/*
 * Runs the reads, hits and multi-region reports end to end against an in-process directory and
 * checks both the query each filter produces and the rows that come back. CreateDirectory and Day5
 * build the data and time range that the other LPR report test classes reuse: four reads, two hits
 * and one log-on, of which three reads and both hits fall inside Day5. Count-only totals are
 * checked twice, once through a full run and once by merging hand-built data sets through small
 * subclasses that reach the protected merge method. A small square polygon gives the multi-region
 * test its regions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Reporting.AutoVu;
using Lantedor.Synergis.Reporting.AutoVu.Filters;
using Lantedor.Synergis.Reporting.AutoVu.PatternAnalysis;
using Xunit;
using ReportHitType = Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitType;

namespace Lantedor.Tests.ReportingAutoVu
{
    /// <summary>
    /// The reads, hits and multi-region reports, each from its filters to its rows; the data the LPR report tests share.
    /// </summary>
    public class LprReportsTests
    {
        /// <summary>
        /// Id of the hotlist entity named Stolen; the Hotlist hit's rule points to it, and that is
        /// where the hits report takes its rule name.
        /// </summary>
        static readonly Guid Hotlist = new Guid("22222222-0000-0000-0000-000000000040");
        /// <summary>
        /// A second LPR unit, so unit filters have a read to exclude.
        /// </summary>
        static readonly Guid OtherUnit = new Guid("22222222-0000-0000-0000-000000000012");

        /// <summary>
        /// Builds a read with fixed state, patroller, user, zone and position; extra attributes or
        /// elements passed in content are appended, which is how a hit flag or metadata is added.
        /// The street holds three parts split by '|', and the report rows show the civic number
        /// followed by only the first part.
        /// </summary>
        internal static XElement Read(Guid id, string plate, string time, Guid unit, params object[] content)
        {
            return new XElement("lprRead", new XAttribute("id", id), new XAttribute("plate", plate), new XAttribute("state", "QC"),
                new XAttribute("timestamp", time), new XAttribute("unit", unit), new XAttribute("patroller", LprTestDirectory.Patroller),
                new XAttribute("user", LprTestDirectory.Admin), new XAttribute("zone", LprTestDirectory.Rule), new XAttribute("x", -73.5), new XAttribute("y", 45.5),
                new XAttribute("civicNumber", 100), new XAttribute("street", "Rue Peel|A|B"), content);
        }

        /// <summary>
        /// The three Day5 reads share the ABC123 plate on read1 and read3 but differ in unit, and
        /// only read1 carries Colour metadata; the fourth read is on the next day and falls outside
        /// Day5. Each hit names its read through read1: the enforced Hotlist hit points to read2
        /// (ABD999), the rejected Permit hit to read3.
        /// </summary>
        internal static LprTestDirectory CreateDirectory()
        {
            Guid read1 = Guid.NewGuid(), read2 = Guid.NewGuid(), read3 = Guid.NewGuid();
            return new LprTestDirectory(
                LprTestDirectory.Entity(EntityType.LprUnit, OtherUnit, "Unit B"),
                LprTestDirectory.Entity(EntityType.Hotlist, Hotlist, "Stolen"),
                Read(read1, "ABC123", "2026-01-05T10:00:00Z", LprTestDirectory.Unit, new XElement("Metadata", new XElement("MD", new XAttribute("name", "Colour"), "Red"))),
                Read(read2, "ABD999", "2026-01-05T11:00:00Z", LprTestDirectory.Unit, new XAttribute("hit", true)),
                Read(read3, "ABC123", "2026-01-05T11:30:00Z", OtherUnit),
                Read(Guid.NewGuid(), "ABC123", "2026-01-06T10:00:00Z", LprTestDirectory.Unit),
                new XElement("lprHit", new XAttribute("id", Guid.NewGuid()), new XAttribute("type", "Hotlist"), new XAttribute("rule", Hotlist),
                    new XAttribute("timestamp", "2026-01-05T11:00:05Z"), new XAttribute("read1", read2), new XAttribute("userAction", "Enforced")),
                new XElement("lprHit", new XAttribute("id", Guid.NewGuid()), new XAttribute("type", "Permit"), new XAttribute("rule", LprTestDirectory.Rule),
                    new XAttribute("timestamp", "2026-01-05T11:30:05Z"), new XAttribute("read1", read3), new XAttribute("userAction", "Rejected"), new XAttribute("rejectReason", "Wrong plate")),
                new XElement("lprLogin", new XAttribute("patroller", LprTestDirectory.Patroller), new XAttribute("user", LprTestDirectory.Admin),
                    new XAttribute("date", "2026-01-05T07:00:00Z"), new XAttribute("login", "2026-01-05T07:00:00Z"), new XAttribute("logout", "2026-01-05T15:00:00Z")));
        }

        /// <summary>
        /// A whole day up to 23:59:59, built from DateTime values of unspecified kind.
        /// </summary>
        internal static DateTimeCriteria Day5()
        {
            return new DateTimeCriteria(new DateTime(2026, 1, 5), new DateTime(2026, 1, 5, 23, 59, 59));
        }

        [Fact]
        public void LprReadsReport_QueriesTheUnitsPlateAndMetadataAndShowsTheReads()
        {
            // Adds a Speed metadata field to the report settings; the filter below still asks for
            // Colour, which the query carries as an annotation filter.
            LprTestDirectory directory = CreateDirectory().WithLprSettings(
                "<LicensePlateManagement><ReportSettings><MetadataValues><Metadata FieldName=\"Speed\" Type=\"Lpr\" /></MetadataValues></ReportSettings></LicensePlateManagement>");
            var report = new LprReadsReport();
            report.Initialize(directory.Workspace);
            var filter = (LprReadsReportFilter)report.Filter;
            filter.Patrollers.IncludedEntities.Add(LprTestDirectory.Unit);
            filter.EventTime = Day5();
            // A partial plate: AB need only match part of a plate, so both ABC123 and ABD999
            // qualify on plate alone.
            filter.Plate = new PlateCriteria("AB", true);
            filter.Metadata = new MetadataCriteria();
            filter.Metadata.Values.Add(new MetadataItem("Colour", "Red", Guid.Empty));

            LprTestDirectory.RunAndWait(report);

            var query = (ReadsReportQuery)report.ReportQuery;
            Assert.True(query.QueryEntities.ContainsKey(LprTestDirectory.Unit));
            Assert.Equal(new[] { "AB" }, query.Plates);
            Assert.True(query.PartialMatchPlates);
            Assert.Equal("Red", query.AnnotationFieldFilters["Colour"]);
            // Only read1 passes every criterion: read3 is from the other unit, read2 has no Colour
            // metadata and the fourth read is out of range.
            DataRow row = Assert.Single(report.Result.Data.Rows.Cast<DataRow>());
            Assert.Equal("ABC123", row["LprPlate"]);
            Assert.Equal("Unit A", row["LprUnitName"]);
            Assert.Equal("Lot P1", row["LprRuleName"]);
            Assert.Equal("100 Rue Peel", row["Address"]);
            Assert.Equal(EventType.LprReadDetected, (EventType)Convert.ToInt32(row["EventType"]));
            // The row also carries the read as a PlateRead object, not only as columns.
            Assert.Equal("ABC123", ((Lantedor.Synergis.Common.Interfaces.AutoVu.PlateRead)row["PlateRead1"]).Plate.Value);
        }

        [Fact]
        public void LprHitsReport_QueriesTheHitTypesAndActionsAndShowsTheHits()
        {
            LprTestDirectory directory = CreateDirectory();
            var report = new LprHitsReport();
            report.Initialize(directory.Workspace);
            var filter = (LprHitsReportFilter)report.Filter;
            filter.EventTime = Day5();
            filter.HitTypes = new EnumCriteria<ReportHitType>();
            filter.HitTypes.Value.Add(ReportHitType.Hotlist);
            filter.HitTypes.Value.Add(ReportHitType.Permit);
            filter.ActionTakens = new EnumCriteria<Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction>();
            filter.ActionTakens.Value.Add(Lantedor.Synergis.Reporting.AutoVu.Enumerations.HitUserAction.Enforced);

            LprTestDirectory.RunAndWait(report);

            var query = (HitsReportQuery)report.ReportQuery;
            // The report's own HitType and HitUserAction values come back as the query's
            // enumerations of the same names, in the order they were added.
            Assert.Equal(new[] { HitType.Hotlist, HitType.Permit }, query.HitTypes.ToArray());
            Assert.Equal(new[] { HitUserAction.Enforced }, query.UserActions.ToArray());
            // Of the two Day5 hits only the Hotlist one was Enforced, so the single row holds
            // read2's plate and the hotlist's name as rule.
            DataRow row = Assert.Single(report.Result.Data.Rows.Cast<DataRow>());
            Assert.Equal("ABD999", row["LprPlate"]);
            Assert.Equal("Stolen", row["LprRuleName"]);
            Assert.Equal(EventType.LprHitDetected, (EventType)Convert.ToInt32(row["EventType"]));
        }

        [Fact]
        public void CountOnly_AddsTheCountsOfEveryAnswerWithOrWithoutStatistics()
        {
            LprTestDirectory directory = CreateDirectory();
            var reads = new LprReadsReport { IsReportCountOnly = true };
            reads.Initialize(directory.Workspace);
            ((LprReadsReportFilter)reads.Filter).EventTime = Day5();
            var hits = new LprHitsReport { IsReportCountOnly = true };
            hits.Initialize(directory.Workspace);
            ((LprHitsReportFilter)hits.Filter).EventTime = Day5();

            LprTestDirectory.RunAndWait(reads);
            LprTestDirectory.RunAndWait(hits);

            // Three reads fall inside Day5 and are counted, yet no rows are kept in count-only
            // mode.
            Assert.Equal(3, reads.TotalCount);
            Assert.Equal(0, reads.Result.Data.Rows.Count);
            Assert.Equal(2, hits.TotalCount);

            // Answers without statistics add the rows of their own table: one read, two hits each.
            var readsOnly = new CountedReadsReport { IsReportCountOnly = true };
            var hitsOnly = new CountedHitsReport { IsReportCountOnly = true };
            // Receive reaches MergeQueryResult directly, on a report that was never initialized or
            // run.
            readsOnly.Receive(Answer());
            readsOnly.Receive(Answer());
            hitsOnly.Receive(Answer());
            hitsOnly.Receive(Answer());
            // Totals: 2 answers × 1 read = 2, and 2 answers × 2 hits = 4.
            Assert.Equal(2, readsOnly.TotalCount);
            Assert.Equal(4, hitsOnly.TotalCount);
        }

        /// <summary>
        /// Both tables are filled with different row counts so each report's total shows which
        /// table it counted.
        /// </summary>
        static AutoVuDataSet Answer()
        {
            var answer = new AutoVuDataSet();
            answer.Reads.AddReadsRow(answer.Reads.NewReadsRow());
            answer.Hits.AddHitsRow(answer.Hits.NewHitsRow());
            answer.Hits.AddHitsRow(answer.Hits.NewHitsRow());
            return answer;
        }

        /// <summary>
        /// Opens the protected merge step so a hand-built data set can be fed in as if a query had
        /// answered.
        /// </summary>
        sealed class CountedReadsReport : LprReadsReport
        {
            public void Receive(AutoVuDataSet answer) => MergeQueryResult(new ReportQueryResultReceivedEventArgs(0, answer));
        }

        sealed class CountedHitsReport : LprHitsReport
        {
            public void Receive(AutoVuDataSet answer) => MergeQueryResult(new ReportQueryResultReceivedEventArgs(0, answer));
        }

        [Fact]
        public void MultiRegionReadReport_KeepsThePlatesReadInEveryRegion()
        {
            // A fifth ABC123 read inside Day5, half a degree east and south of the others, so that
            // it lies only in the second region.
            XElement farRead = Read(Guid.NewGuid(), "ABC123", "2026-01-05T12:00:00Z", LprTestDirectory.Unit);
            farRead.SetAttributeValue("x", -73.0);
            farRead.SetAttributeValue("y", 45.0);
            LprTestDirectory directory = CreateDirectory();
            // Added straight into the directory's XML after the directory is built.
            directory.Directory.Document.Root.Add(farRead);
            var report = new MultiRegionReadReport();
            report.Initialize(directory.Workspace);
            var filter = (MultiRegionReportFilter)report.Filter;
            filter.EventTime = Day5();
            filter.Regions.Regions.Add(new Square(-73.5, 45.5));
            filter.Regions.Regions.Add(new Square(-73.0, 45.0));

            LprTestDirectory.RunAndWait(report);

            DataRow[] rows = report.Result.Data.Rows.Cast<DataRow>().ToArray();
            // ABC123 is read in both regions (read1 and read3 in the first, farRead in the
            // second), so its three reads stay; ABD999 is only in the first region and is dropped,
            // and the next-day read is outside the time range.
            Assert.Equal(3, rows.Length);
            Assert.All(rows, row => Assert.Equal("ABC123", row["LprPlate"]));
        }

        /// <summary>
        /// A region of 0.2 degrees around a point, as the map draws it.
        /// </summary>
        sealed class Square : IPolygon
        {
            readonly List<XmlCoordinate> m_points;

            public Square(double longitude, double latitude)
            {
                // Corners in order around the square: Square(-73.5, 45.5) spans -73.6 to -73.4 in
                // longitude and 45.4 to 45.6 in latitude, which holds the default read position
                // but not farRead.
                m_points = new List<XmlCoordinate>
                {
                    new XmlCoordinate(longitude - 0.1, latitude - 0.1), new XmlCoordinate(longitude + 0.1, latitude - 0.1),
                    new XmlCoordinate(longitude + 0.1, latitude + 0.1), new XmlCoordinate(longitude - 0.1, latitude + 0.1)
                };
            }

            /// <summary>
            /// A new id per square, so the two regions are told apart; Name is just its text.
            /// </summary>
            public Guid UniqueId { get; } = Guid.NewGuid();

            public string Name => UniqueId.ToString();

            /// <summary>
            /// Returns the same instance, so a clone shares the points and id.
            /// </summary>
            public object Clone() => this;

            public IEnumerator<XmlCoordinate> GetEnumerator() => m_points.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
