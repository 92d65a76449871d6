// Stand-in for the LPR server's report queries (not available here): the plate reads, filtered by time, entities (units
// and patrollers, users, rules), plates, regions, metadata, flags, inventories and lots. The in-process directory answers
// it from its reads (see LprData).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.LicensePlateManagement.Common.Collections;
using Lantedor.LicensePlateManagement.DataSet.ReportQuery.Criteria;
using Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.LicensePlateManagement.DataSet.ReportQuery
{
    public class ReadsReportQuery : ReportQueryBase
    {
        public ReadsReportQuery(bool useDeviceTimeZones)
        {
            UseDeviceTimeZones = useDeviceTimeZones;
        }

        /// <summary>
        /// Whether the time range is in the time zone of the units that read the plates.
        /// </summary>
        public bool UseDeviceTimeZones { get; }

        public List<Lantedor.Sentinel.Common.Interfaces.CustomFields.ICustomFieldRange> CustomFields { get; } = new List<Lantedor.Sentinel.Common.Interfaces.CustomFields.ICustomFieldRange>();

        public List<string> Plates { get; } = new List<string>();

        public bool PartialMatchPlates { get; set; }

        public PolygonCollection Locations { get; set; } = new PolygonCollection();

        public DataRange<DateTime> ImportedTimeRange { get; set; }

        public Dictionary<Guid, string> CustomFieldFilters { get; set; }

        public Dictionary<string, string> AnnotationFieldFilters { get; set; }

        public FilterByIsHitCriterion IsHitCriterion { get; set; }

        public FilterByIsProtectedCriterion IsProtectedCriterion { get; set; }

        public RetrieveImagesOptions RetrieveImagesOptions { get; set; }

        public List<short> InventoryIndexes { get; } = new List<short>();

        public List<Guid> LotIds { get; } = new List<Guid>();

        /// <summary>
        /// Only the reads removed by hand (true), only the others (false), or both (null).
        /// </summary>
        public bool? ManuallyRemovedReads { get; set; }

        public override System.Data.DataSet Execute(InProcessDirectory directory)
        {
            var result = new AutoVuDataSet();
            LprData.EntityFilter entities = LprData.GetEntityFilter(directory, this);
            List<XElement> reads = LprData.Reads(directory).Where(r => Matches(entities, r)).Take(MaxResultsCount).ToList();
            if (GetOnlyTotalCount)
            {
                result.Statistics.Rows.Add(reads.Count);
                return result;
            }
            foreach (XElement read in reads)
            {
                AutoVuDataSet.ReadsRow row = result.Reads.NewReadsRow();
                FillRow(row, read, RetrieveImagesOptions);
                result.Reads.AddReadsRow(row);
            }
            return result;
        }

        bool Matches(LprData.EntityFilter entities, XElement read)
        {
            const int wasManuallyRemoved = 0x40;
            return IsInRange(TimeRange, LprData.GetTime(read, "timestamp"))
                && (ImportedTimeRange == null || IsInRange(ImportedTimeRange, LprData.GetTime(read, "imported")))
                && entities.Matches(LprData.GetGuid(read, "user"), LprData.GetGuid(read, "unit"), LprData.GetGuid(read, "patroller"), LprData.GetGuid(read, "zone"))
                && LprData.MatchesPlate(Plates, PartialMatchPlates, (string)read.Attribute("plate"))
                && LprData.IsInside(Locations, LprData.GetDouble(read, "x"), LprData.GetDouble(read, "y"))
                && LprData.MatchesMetadata(read, AnnotationFieldFilters, CustomFieldFilters)
                && (IsHitCriterion == null || LprData.GetBool(read, "hit") == IsHitCriterion.IsHit)
                && (IsProtectedCriterion == null || LprData.GetBool(read, "protected") == IsProtectedCriterion.IsProtected)
                && (InventoryIndexes.Count == 0 || InventoryIndexes.Contains((short)LprData.GetInt(read, "inventoryIndex")))
                && (LotIds.Count == 0 || LotIds.Contains(LprData.GetGuid(read, "lot")))
                && (ManuallyRemovedReads == null || ((LprData.GetInt(read, "processedFlag") & wasManuallyRemoved) != 0) == ManuallyRemovedReads.Value);
        }

        /// <summary>
        /// Fills a row of the reads table from a read of the directory.
        /// </summary>
        public static void FillRow(AutoVuDataSet.ReadsRow row, XElement read, RetrieveImagesOptions images)
        {
            var table = (AutoVuDataSet.ReadsDataTable)row.Table;
            row.ReadId = LprData.GetGuid(read, "id");
            row.Plate = (string)read.Attribute("plate") ?? string.Empty;
            row.PlateState = (string)read.Attribute("state") ?? string.Empty;
            row.TimestampUtc = LprData.GetTime(read, "timestamp");
            LprData.Set(row, table.TimestampUtcImportedColumn, read, "imported");
            if (read.Attribute("imported") != null)
            {
                row.TimestampImported = row.TimestampUtcImported.ToLocalTime();
            }
            LprData.Set(row, table.XColumn, read, "x");
            LprData.Set(row, table.YColumn, read, "y");
            LprData.Set(row, table.CivicNumberColumn, read, "civicNumber");
            LprData.Set(row, table.StreetColumn, read, "street");
            LprData.Set(row, table.PatrollerIdColumn, read, "patroller");
            LprData.Set(row, table.UnitIdColumn, read, "unit");
            LprData.Set(row, table.UserIdColumn, read, "user");
            row.LprCameraDeviceId = LprData.GetGuid(read, "camera");
            row.IsManualRead = LprData.GetBool(read, "manual");
            row.IsEditedRead = LprData.GetBool(read, "edited");
            row.IsHit = LprData.GetBool(read, "hit");
            row.IsProtected = LprData.GetBool(read, "protected");
            LprData.Set(row, table.ProtectionExpirationUtcColumn, read, "protectionExpiration");
            LprData.Set(row, table.ZoneIdColumn, read, "zone");
            LprData.Set(row, table.LotIdColumn, read, "lot");
            LprData.Set(row, table.PermitCategoryIdColumn, read, "permitCategory");
            row.InventoryIndex = (short)LprData.GetInt(read, "inventoryIndex");
            row.TimeSpanParked = LprData.GetInt(read, "timeSpanParked");
            row.ProcessedFlag = LprData.GetInt(read, "processedFlag");
            string attributes = LprData.GetAttributesXml(read);
            if (attributes != null)
            {
                row.AttributesXml = attributes;
            }
        }
    }
}
