/*
 * Feeds hand-built AutoVu data sets straight into two report results, with no directory or query,
 * and checks the rows, columns and totals they build. AddHit fills the columns of a hit and its
 * first read, and the tests add a second read or vary the flags; Stats turns arrays of counts into
 * per-rule statistics rows.
 */
using System;
using System.Data;
using System.Linq;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Reporting.AutoVu;
using Xunit;

namespace Lantedor.Tests.ReportingAutoVu
{
    public class ReportResultTests
    {
        static readonly Guid Read1User = Guid.NewGuid();
        static readonly Guid Read2User = Guid.NewGuid();
        static readonly Guid Rule = Guid.NewGuid();
        static readonly Guid Zone = Guid.NewGuid();

        /// <summary>
        /// The hit has one read until the caller sets the Read2 columns; hit type and processed
        /// flag are passed in so rows can differ in them.
        /// </summary>
        static AutoVuDataSet.HitsRow AddHit(AutoVuDataSet.HitsDataTable table, string plate, int hitType, int processedFlag)
        {
            AutoVuDataSet.HitsRow row = table.NewHitsRow();
            row.HitId = Guid.NewGuid();
            row.HitType = hitType;
            row.UserActionType = 0;
            row.TimestampUtc = new DateTime(2026, 1, 5, 10, 6, 0, DateTimeKind.Utc);
            row.LprRuleId = Rule;
            row.IsProtected = false;
            row.ProcessedFlag = processedFlag;
            row.Read1Id = Guid.NewGuid();
            row.Read1Plate = plate;
            row.Read1UserId = Read1User;
            row.Read1ZoneId = Zone;
            row.Read1TimestampUtc = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);
            row.Read1X = -73.1;
            row.Read1Y = 45.1;
            row.Read1Street = "Main St|First Ave|Second Ave";
            table.AddHitsRow(row);
            return row;
        }

        [Fact]
        public void LprHitsReportResult_MergeBuildsHitReadsAndTheirColumns()
        {
            var data = new AutoVuDataSet();
            AutoVuDataSet.HitsRow twoReads = AddHit(data.Hits, "ABC123", 0, 0);
            twoReads.Read2Id = Guid.NewGuid();
            twoReads.Read2Plate = "ABC123";
            twoReads.Read2UserId = Read2User;
            twoReads.Read2TimestampUtc = new DateTime(2026, 1, 5, 10, 5, 0, DateTimeKind.Utc);
            twoReads.Read2X = -73.2;
            twoReads.Read2Y = 45.2;
            twoReads.Read2CivicNumber = 12;
            twoReads.Read2Street = "Main St|First Ave|Second Ave";
            // A hit with only its first read, another hit type and a processed flag of 0x10; its
            // row is expected to show IsPostMatched true, the first row false.
            AddHit(data.Hits, "XYZ789", 2, 0x10);
            var result = new LprHitsReportResult();

            result.MergeResult(data.Hits);

            DataRow[] rows = result.Data.Rows.Cast<DataRow>().ToArray();
            Assert.Equal(2, rows.Length);
            Assert.Equal("ABC123", rows[0]["LprPlate"]);
            // With a second read present, the row takes the user, address and position of read 2;
            // the one-read hit shows read 1's user.
            Assert.Equal(Read2User, rows[0]["UserGuid"]);
            Assert.Equal(Read1User, rows[1]["UserGuid"]);
            // Civic number 12 followed by the first part of the street.
            Assert.Equal("12 Main St", rows[0]["Address"]);
            Assert.Equal(-73.2, rows[0]["Longitude"]);
            Assert.Equal(45.2, rows[0]["Latitude"]);
            Assert.False((bool)rows[0]["IsPostMatched"]);
            Assert.True((bool)rows[1]["IsPostMatched"]);

            var hit = (HitRead)rows[0]["HitRead"];
            Assert.Equal(2, hit.PlatesRead.Length);
            Assert.Equal(Rule, hit.PlatesRead[0].RuleId);
            Assert.Equal(Zone, hit.PlatesRead[0].ZoneId);
            Assert.Equal("Main St", hit.PlatesRead[0].Location.StreetName);
            // PlateRead1 is the very object at PlatesRead[0], not a copy.
            Assert.Same(hit.PlatesRead[0], rows[0]["PlateRead1"]);
            Assert.Single(((HitRead)rows[1]["HitRead"]).PlatesRead);
        }

        /// <summary>
        /// Each array is a rule id followed by five counts in order: reads, hits, enforced, not
        /// enforced, rejected.
        /// </summary>
        static AutoVuDataSet.ReadsHitsStatsPerRuleDataTable Stats(params object[][] rules)
        {
            var data = new AutoVuDataSet();
            foreach (object[] rule in rules)
            {
                AutoVuDataSet.ReadsHitsStatsPerRuleRow row = data.ReadsHitsStatsPerRule.NewReadsHitsStatsPerRuleRow();
                row.RuleId = (Guid)rule[0];
                row.NbReads = (int)rule[1];
                row.NbHits = (int)rule[2];
                row.NbHitsEnforced = (int)rule[3];
                row.NbHitsNotEnforced = (int)rule[4];
                row.NbHitsRejected = (int)rule[5];
                data.ReadsHitsStatsPerRule.AddReadsHitsStatsPerRuleRow(row);
            }
            return data.ReadsHitsStatsPerRule;
        }

        [Fact]
        public void ReadsHitsPerZoneReportResult_AddsTheCountsOfARuleAcrossMergesAndTotalsThem()
        {
            Guid ruleA = Guid.NewGuid();
            Guid ruleB = Guid.NewGuid();
            var result = new ReadsHitsPerZoneReportResult();
            // Prepares the result's tables before the first merge.
            result.InitializeDataTable();

            result.MergeResult(Stats(new object[] { ruleA, 3, 2, 1, 1, 0 }));
            // ruleA appears again in this merge and is added to, not duplicated: reads 3+1=4, hits
            // 2+1=3, enforced 1+0=1, not enforced 1+0=1, rejected 0+1=1.
            result.MergeResult(Stats(new object[] { ruleA, 1, 1, 0, 0, 1 }, new object[] { ruleB, 2, 0, 0, 0, 0 }));

            DataRow a = result.Data.Rows.Cast<DataRow>().Single(r => (Guid)r["ZoneGuid"] == ruleA);
            Assert.Equal(new object[] { 4, 3, 1, 1, 1 }, new[] { "ReadCount", "HitCount", "EnforcedHitsCount", "NotEnforcedHitsCount", "RejectedHitsCount" }.Select(c => a[c]));
            Assert.Equal(2, result.Data.Rows.Count);
            DataRow footer = result.FooterData.Rows.Cast<DataRow>().Single();
            // Footers sum over both rules as doubles: reads 4+2=6, hits 3+0=3, rejected 1+0=1.
            Assert.Equal(6.0, footer["FooterTotalReadCount"]);
            Assert.Equal(3.0, footer["FooterTotalHitCount"]);
            Assert.Equal(1.0, footer["FooterTotalRejectedHitsCount"]);
        }
    }
}
