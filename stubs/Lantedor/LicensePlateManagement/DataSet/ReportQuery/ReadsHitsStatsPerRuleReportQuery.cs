// Stand-in for the LPR server's report queries (not available here): per rule (zone), how many plates were read and how
// many hits it gave, enforced, not enforced and rejected, filtered by time, entities (rules, units, users), hit types and
// reject reason. The in-process directory answers it from its reads (their zone) and hits (their rule).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;
using Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public class ReadsHitsStatsPerRuleReportQuery : ReportQueryBase
    {
        public ReadsHitsStatsPerRuleReportQuery(bool useDeviceTimeZones)
        {
            UseDeviceTimeZones = useDeviceTimeZones;
        }

        public bool UseDeviceTimeZones { get; }

        public List<HitType> HitTypes { get; } = new List<HitType>();

        public string RejectReason { get; set; }

        public override System.Data.DataSet Execute(InProcessDirectory directory)
        {
            var result = new AutoVuDataSet();
            LprData.EntityFilter entities = LprData.GetEntityFilter(directory, this);
            var rows = new Dictionary<Guid, AutoVuDataSet.ReadsHitsStatsPerRuleRow>();
            AutoVuDataSet.ReadsHitsStatsPerRuleRow RowOf(Guid rule)
            {
                if (!rows.TryGetValue(rule, out AutoVuDataSet.ReadsHitsStatsPerRuleRow row))
                {
                    row = result.ReadsHitsStatsPerRule.NewReadsHitsStatsPerRuleRow();
                    row.RuleId = rule;
                    row.NbReads = row.NbHits = row.NbHitsEnforced = row.NbHitsNotEnforced = row.NbHitsRejected = 0;
                    rows.Add(rule, row);
                }
                return row;
            }
            foreach (XElement read in LprData.Reads(directory).Where(r => r.Attribute("zone") != null && IsInRange(TimeRange, LprData.GetTime(r, "timestamp"))
                && entities.Matches(LprData.GetGuid(r, "user"), LprData.GetGuid(r, "unit"), LprData.GetGuid(r, "patroller"), LprData.GetGuid(r, "zone"))))
            {
                RowOf(LprData.GetGuid(read, "zone")).NbReads++;
            }
            foreach (XElement hit in LprData.Hits(directory).Where(h => h.Attribute("rule") != null && IsInRange(TimeRange, LprData.GetTime(h, "timestamp"))))
            {
                XElement read1 = LprData.FindRead(directory, LprData.GetGuid(hit, "read1"));
                var type = (HitType)Enum.Parse(typeof(HitType), (string)hit.Attribute("type") ?? "Hotlist", true);
                var action = (HitUserAction)Enum.Parse(typeof(HitUserAction), (string)hit.Attribute("userAction") ?? "None", true);
                if ((HitTypes.Count > 0 && !HitTypes.Contains(type))
                    || (!string.IsNullOrEmpty(RejectReason) && RejectReason != (string)hit.Attribute("rejectReason"))
                    || !entities.Matches(LprData.GetGuid(read1, "user"), LprData.GetGuid(read1, "unit"), LprData.GetGuid(read1, "patroller"), LprData.GetGuid(hit, "rule")))
                {
                    continue;
                }
                AutoVuDataSet.ReadsHitsStatsPerRuleRow row = RowOf(LprData.GetGuid(hit, "rule"));
                row.NbHits++;
                if (action == HitUserAction.Enforced)
                {
                    row.NbHitsEnforced++;
                }
                else if (action == HitUserAction.NotEnforced)
                {
                    row.NbHitsNotEnforced++;
                }
                else if (action == HitUserAction.Rejected)
                {
                    row.NbHitsRejected++;
                }
            }
            foreach (AutoVuDataSet.ReadsHitsStatsPerRuleRow row in rows.Values.Take(MaxResultsCount))
            {
                result.ReadsHitsStatsPerRule.AddReadsHitsStatsPerRuleRow(row);
            }
            return result;
        }
    }
}
