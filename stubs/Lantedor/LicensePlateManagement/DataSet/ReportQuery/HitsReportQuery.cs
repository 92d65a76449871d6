// Stand-in for the LPR server's report queries (not available here): the hits, filtered by time, entities (units and
// patrollers of their first read, users, rules), hit types, user actions, plates, regions (of their last read),
// metadata, reasons and flags. The in-process directory answers it from its hits and the reads they are made of.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.LicensePlateManagement.Common.Collections;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria;
using Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public class HitsReportQuery : ReportQueryBase
    {
        const int PostMatchManuallyVerified = 0x10;

        public HitsReportQuery(bool useDeviceTimeZones)
        {
            UseDeviceTimeZones = useDeviceTimeZones;
        }

        public bool UseDeviceTimeZones { get; }

        public List<HitType> HitTypes { get; } = new List<HitType>();

        public List<HitUserAction> UserActions { get; } = new List<HitUserAction>();

        public List<Lantedor.Sentinel.Common.Interfaces.CustomFields.ICustomFieldRange> CustomFields { get; } = new List<Lantedor.Sentinel.Common.Interfaces.CustomFields.ICustomFieldRange>();

        public List<string> Plates { get; } = new List<string>();

        public bool PartialMatchPlates { get; set; }

        public Dictionary<Guid, string> CustomFieldFilters { get; set; }

        public Dictionary<string, string> AnnotationFieldFilters { get; set; }

        public Collection<string> RejectReasons { get; set; }

        /// <summary>
        /// The accept reasons (attribute values of the hits' metadata) to keep.
        /// </summary>
        public List<string> MetaFields { get; set; }

        public PolygonCollection Locations { get; set; } = new PolygonCollection();

        public DataRange<DateTime> ImportedTimeRange { get; set; }

        public FilterByIsProtectedCriterion IsProtectedCriterion { get; set; }

        public FilterByIsPostMatchedCriterion IsPostMatchedCriterion { get; set; }

        public RetrieveImagesOptions RetrieveImagesOptions { get; set; }

        public override System.Data.DataSet Execute(InProcessDirectory directory)
        {
            var result = new AutoVuDataSet();
            LprData.EntityFilter entities = LprData.GetEntityFilter(directory, this);
            var hits = new List<XElement>();
            foreach (XElement hit in LprData.Hits(directory))
            {
                XElement read1 = LprData.FindRead(directory, LprData.GetGuid(hit, "read1"));
                XElement read2 = LprData.FindRead(directory, LprData.GetGuid(hit, "read2"));
                if (hits.Count < MaxResultsCount && Matches(entities, hit, read1, read2 ?? read1))
                {
                    hits.Add(hit);
                    if (!GetOnlyTotalCount)
                    {
                        result.Hits.AddHitsRow(NewRow(result.Hits, hit, read1, read2));
                    }
                }
            }
            if (GetOnlyTotalCount)
            {
                result.Statistics.Rows.Add(hits.Count);
            }
            return result;
        }

        bool Matches(LprData.EntityFilter entities, XElement hit, XElement read1, XElement lastRead)
        {
            HitType type = (HitType)Enum.Parse(typeof(HitType), (string)hit.Attribute("type") ?? "Hotlist", true);
            HitUserAction action = (HitUserAction)Enum.Parse(typeof(HitUserAction), (string)hit.Attribute("userAction") ?? "None", true);
            string acceptReasons = AcceptReasonsOf(hit);
            return IsInRange(TimeRange, LprData.GetTime(hit, "timestamp"))
                && (ImportedTimeRange == null || IsInRange(ImportedTimeRange, LprData.GetTime(hit, "imported")))
                && entities.Matches(LprData.GetGuid(read1, "user"), LprData.GetGuid(read1, "unit"), LprData.GetGuid(read1, "patroller"), LprData.GetGuid(hit, "rule"))
                && (HitTypes.Count == 0 || HitTypes.Contains(type))
                && (UserActions.Count == 0 || UserActions.Contains(action))
                && LprData.MatchesPlate(Plates, PartialMatchPlates, (string)read1?.Attribute("plate"))
                && LprData.IsInside(Locations, LprData.GetDouble(lastRead, "x"), LprData.GetDouble(lastRead, "y"))
                && LprData.MatchesMetadata(hit, AnnotationFieldFilters, CustomFieldFilters)
                && (RejectReasons == null || RejectReasons.Count == 0 || RejectReasons.Contains((string)hit.Attribute("rejectReason") ?? string.Empty))
                && (MetaFields == null || MetaFields.Count == 0 || MetaFields.Any(m => acceptReasons.Split(',').Contains(m)))
                && (IsProtectedCriterion == null || LprData.GetBool(hit, "protected") == IsProtectedCriterion.IsProtected)
                && (IsPostMatchedCriterion == null || ((LprData.GetInt(hit, "processedFlag") & PostMatchManuallyVerified) != 0) == IsPostMatchedCriterion.IsPostMatched);
        }

        /// <summary>
        /// The accept reasons of a hit: the values of the attributes of its metadata whose name ends with AcceptReasons.
        /// </summary>
        static string AcceptReasonsOf(XElement hit)
        {
            return string.Join(",", hit.Descendants().Where(e => (((string)e.Attribute("name")) ?? string.Empty).EndsWith("AcceptReasons", StringComparison.OrdinalIgnoreCase)).Select(e => e.Value));
        }

        static AutoVuDataSet.HitsRow NewRow(AutoVuDataSet.HitsDataTable table, XElement hit, XElement read1, XElement read2)
        {
            AutoVuDataSet.HitsRow row = table.NewHitsRow();
            row.HitId = LprData.GetGuid(hit, "id");
            row.HitType = (int)(HitType)Enum.Parse(typeof(HitType), (string)hit.Attribute("type") ?? "Hotlist", true);
            row.UserActionType = (int)(HitUserAction)Enum.Parse(typeof(HitUserAction), (string)hit.Attribute("userAction") ?? "None", true);
            row.TimestampUtc = LprData.GetTime(hit, "timestamp");
            LprData.Set(row, table.TimestampUtcImportedColumn, hit, "imported");
            if (hit.Attribute("imported") != null)
            {
                row.TimestampImported = row.TimestampUtcImported.ToLocalTime();
            }
            LprData.Set(row, table.LprRuleIdColumn, hit, "rule");
            LprData.Set(row, table.RejectReasonColumn, hit, "rejectReason");
            row.IsProtected = LprData.GetBool(hit, "protected");
            LprData.Set(row, table.ProtectionExpirationUtcColumn, hit, "protectionExpiration");
            row.ProcessedFlag = LprData.GetInt(hit, "processedFlag");
            string attributes = LprData.GetAttributesXml(hit);
            if (attributes != null)
            {
                row.AttributesXml = attributes;
            }
            FillRead(row, "Read1", read1);
            FillRead(row, "Read2", read2);
            return row;
        }

        static void FillRead(AutoVuDataSet.HitsRow row, string prefix, XElement read)
        {
            if (read == null)
            {
                return;
            }
            var columns = new Dictionary<string, string>
            {
                { "Id", "id" }, { "Plate", "plate" }, { "PlateState", "state" }, { "TimestampUtc", "timestamp" }, { "X", "x" }, { "Y", "y" },
                { "CivicNumber", "civicNumber" }, { "Street", "street" }, { "PatrollerId", "patroller" }, { "UnitId", "unit" }, { "UserId", "user" },
                { "IsManualRead", "manual" }, { "IsEditedRead", "edited" }, { "ZoneId", "zone" }, { "LotId", "lot" },
                { "PermitCategoryId", "permitCategory" }
            };
            foreach (KeyValuePair<string, string> column in columns)
            {
                LprData.Set(row, row.Table.Columns[prefix + column.Key], read, column.Value);
            }
            row[prefix + "LprCameraDeviceId"] = LprData.GetGuid(read, "camera");
            string attributes = LprData.GetAttributesXml(read);
            if (attributes != null)
            {
                row[prefix + "AttributesXml"] = attributes;
            }
        }
    }
}
