/*
 * Turns AutoVu dataset tables (patroller positions, reads, hits) into the shape the License Plate
 * Management reports bind to. Each FormatDataTable overload first appends object columns built
 * from every row (PlateRead and HitRead), then walks the columns. For each column it renames it to
 * a fixed name and at once runs merge helpers that key off that name to add readable columns:
 * device names, event types, rule names, hit type names and addresses. Rows become PlateRead and
 * HitRead objects, with null cells mapped to Guid.Empty, 0, empty strings or DateTime.MinValue,
 * and hit attribute XML is read through GetAttributeValue. Other helpers read metadata and
 * accept-reason settings from the system configuration to build report fields and text, and
 * WaitAndUseReportViewer lets only one caller at a time use a single shared ReportViewer's
 * LocalReport.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Lantedor.LicensePlateManagement.BusinessObjects;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Interfaces.LicensePlateManagement;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.AutoVu;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Reporting.AutoVu.Converters;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Fields;
using Microsoft.Reporting.WinForms;

#endregion

namespace Lantedor.Synergis.Reporting.AutoVu
{
    /// <summary>
    /// Helper defining some factory tools used to create various parts of the License Plate Management reports.
    /// </summary>
    public static class AutoVuReportHelper
    {

        /// <summary>
        /// Attribute names that ExtractMetadataValues tries first. XML names are case-sensitive, so
        /// the "Name" lookup does not match a lowercase "name" attribute, which is tried
        /// separately.
        /// </summary>
        private static readonly XName XNameAttribute = XName.Get("Name");
        private static readonly XName XGuidAttribute = XName.Get("customFieldGuid");

        /// <summary>
        /// Single-slot semaphore (initial and maximum count 1) that admits one caller at a time
        /// into WaitAndUseReportViewer. A Semaphore is not owned by a thread, so a second WaitOne
        /// on the same thread before Release blocks instead of re-entering.
        /// </summary>
        private static readonly Semaphore s_ReportViewerSemaphore = new Semaphore(1, 1);

        /// <summary>
        /// Shared viewer, created lazily on first use inside WaitAndUseReportViewer and then
        /// reused. It is only read or assigned while the semaphore is held.
        /// </summary>
        private static ReportViewer s_reportViewer;

        #region Public Methods

        /// <summary>
        /// Gets the string inside the usual field tags.
        /// </summary>
        /// <param name="xmldata">The xmlData.</param>
        /// <param name="attributeName">Name of the XML value field.</param>
        public static string GetAttributeValue(XDocument xmldata, string attributeName)
        {
            // A null document yields an empty string instead of an exception, the same result as a
            // document with no matching element.
            if (xmldata != null)
            {
                // Descendants walks elements at any depth in document order, so when several
                // elements carry the same name value, the first one found wins.
                foreach (XElement element in xmldata.Descendants())
                {
                    // The attribute itself must be named exactly lowercase "name", while its value
                    // is compared ignoring case. For example, name="category" matches a request
                    // for "Category".
                    var xAttribute = element.Attribute("name");
                    if (xAttribute != null && string.Compare(xAttribute.Value, attributeName, true) == 0)
                    {
                        // element.Value joins the text of all descendant nodes, so an element with
                        // child elements returns their combined text.
                        return element.Value;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Renames the AutoVu patroller position columns to a consistent naming prefered by our customers.
        /// </summary>
        /// <param name="dtPositions">The dt positions.</param>
        /// <param name="dataColumn">The data column.</param>
        public static void RenameColumn(AutoVuDataSet.PatrollerPositionsDataTable dtPositions, DataColumn dataColumn)
        {
            // The typed column properties return the same DataColumn objects, so after a rename
            // the typed property reports the new name too, and a repeated call just reassigns that
            // name. Columns matching none of the cases keep their names.
            string columnName = dataColumn.ColumnName;

            if (columnName == dtPositions.PatrollerIdColumn.ColumnName)
            {
                // Setting ColumnName throws DuplicateNameException if another column of the table
                // already has the target name, so columns added to these tables must avoid these
                // names.
                dataColumn.ColumnName = "PatrollerGuid";
            }
            else if (columnName == dtPositions.TimestampUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "EventTimestamp";
            }
            else if (columnName == dtPositions.XColumn.ColumnName)
            {
                dataColumn.ColumnName = "Longitude";
            }
            else if (columnName == dtPositions.YColumn.ColumnName)
            {
                dataColumn.ColumnName = "Latitude";
            }
        }

        /// <summary>
        /// Renames the AutoVu reads columns to a consistent naming prefered by our customers.
        /// </summary>
        /// <param name="dtReads">The dt reads.</param>
        /// <param name="dataColumn">The data column.</param>
        public static void RenameColumn(AutoVuDataSet.ReadsDataTable dtReads, DataColumn dataColumn)
        {
            // Same pattern as the positions overload. The new names are what the merge helpers
            // test for when FormatDataTable runs them right after each rename.
            string columnName = dataColumn.ColumnName;

            if (columnName == dtReads.ReadIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprReadId";
            }
            else if (columnName == dtReads.PlateColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprPlate";
            }
            else if (columnName == dtReads.PlateStateColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprPlateState";
            }
            else if (columnName == dtReads.TimestampUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "EventTimestamp";
            }
            else if (columnName == dtReads.XColumn.ColumnName)
            {
                dataColumn.ColumnName = "Longitude";
            }
            else if (columnName == dtReads.YColumn.ColumnName)
            {
                dataColumn.ColumnName = "Latitude";
            }
            else if (columnName == dtReads.PatrollerIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "PatrollerGuid";
            }
            else if (columnName == dtReads.UnitIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprUnitGuid";
            }
            else if (columnName == dtReads.CivicNumberColumn.ColumnName)
            {
                dataColumn.ColumnName = "CivicNumber";
            }
            else if (columnName == dtReads.StreetColumn.ColumnName)
            {
                dataColumn.ColumnName = "StreetName";
            }
            else if (columnName == dtReads.UserIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "UserGuid";
            }
            else if (columnName == dtReads.IsManualReadColumn.ColumnName)
            {
                dataColumn.ColumnName = "IsManualEntry";
            }
            else if (columnName == dtReads.ZoneIdColumn.ColumnName)
            {
                // ZoneId is exposed under the rule name LprRuleGuid, which is the name
                // MergeLprRule matches in the same pass.
                dataColumn.ColumnName = "LprRuleGuid";
            }
            else if (columnName == dtReads.LotIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LotId";
            }
            else if (columnName == dtReads.ProtectionExpirationUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "ProtectionExpiration";
            }
            else if (columnName == dtReads.LprImageColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprPlateImage";
            }
            else if (columnName == dtReads.ContextImageColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprContextImage";
            }
            else if (columnName == dtReads.OverviewOrTireImageColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprTireImage";
            }
            else if (columnName == dtReads.TimestampImportedColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprTimestampImported";
            }
            else if (columnName == dtReads.TimestampUtcImportedColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprTimestampUtcImported";
            }
        }

        /// <summary>
        /// Renames the AutoVu hits columns to a consistent naming prefered by our customers.
        /// </summary>
        /// <param name="dtHits">The dt hits.</param>
        /// <param name="dataColumn">The data column.</param>
        public static void RenameColumn(AutoVuDataSet.HitsDataTable dtHits, DataColumn dataColumn)
        {
            // Same pattern for hits. Only read 1's patroller, unit, user, plate and image columns
            // get the common names. Read 2 keeps its original column names except for its
            // timestamp.
            string columnName = dataColumn.ColumnName;

            if (columnName == dtHits.HitIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprHitId";
            }
            else if (columnName == dtHits.HitTypeColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprHitType";
            }
            else if (columnName == dtHits.TimestampUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "EventTimestamp";
            }
            else if (columnName == dtHits.LprRuleIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprRuleGuid";
            }
            else if (columnName == dtHits.Read1PatrollerIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "PatrollerGuid";
            }
            else if (columnName == dtHits.Read1UnitIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprUnitGuid";
            }
            else if (columnName == dtHits.Read1UserIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "UserGuid";
            }
            else if (columnName == dtHits.Read1PlateColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprPlate";
            }
            else if (columnName == dtHits.Read1PlateStateColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprPlateState";
            }
            else if (columnName == dtHits.RejectReasonColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprRejectReason";
            }
            else if (columnName == dtHits.ProtectionExpirationUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "ProtectionExpiration";
            }
            else if (columnName == dtHits.Read1LprImageColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprPlateImage";
            }
            else if (columnName == dtHits.Read1ContextImageColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprContextImage";
            }
            else if (columnName == dtHits.Read1OverviewOrTireImageColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprTireImage";
            }
            else if (columnName == dtHits.Read1LprCameraDeviceIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprCameraDeviceId";
            }
            else if (columnName == dtHits.TimestampImportedColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprTimestampImported";
            }
            else if (columnName == dtHits.TimestampUtcImportedColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprTimestampUtcImported";
            }
            else if (columnName == dtHits.Read1TimestampUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprRead1Timestamp";
            }
            else if (columnName == dtHits.Read2TimestampUtcColumn.ColumnName)
            {
                dataColumn.ColumnName = "LprRead2Timestamp";
            }
        }

        /// <summary>
        /// Builds a PlateRead object from a read data row.
        /// </summary>
        /// <param name="row">The row.</param>
        public static PlateRead BuildReadData(AutoVuDataSet.ReadsRow row)
        {
            // Maps one reads row to a PlateRead. Each nullable column checked with its Is...Null
            // method falls back to Guid.Empty, 0, an empty string or null. Columns read without a
            // check (ReadId, IsProtected, IsHit, Plate, PlateState, LprCameraDeviceId,
            // IsManualRead, TimestampUtc, InventoryIndex) must hold values, because typed row
            // accessors throw StrongTypingException on DBNull.
            var read = new PlateRead();
            read.Id = row.ReadId;
            // SourceId and UnitId both come from the same UnitId column.
            read.SourceId = row.IsUnitIdNull() ? Guid.Empty : row.UnitId;
            // A standalone read carries no hit type. BuildHitData sets the hit type on reads
            // attached to a hit.
            read.HitType = null;
            read.IsProtected = row.IsProtected;
            read.IsHit = row.IsHit;
            read.LotId = row.IsLotIdNull() ? Guid.Empty : row.LotId;
            read.Plate = new Plate(row.Plate);
            read.Plate.State = row.PlateState;
            read.PatrollerId = row.IsPatrollerIdNull() ? Guid.Empty : row.PatrollerId;
            read.PermitCategoryId = row.IsPermitCategoryIdNull() ? Guid.Empty : row.PermitCategoryId;
            read.UserId = row.IsUserIdNull() ? Guid.Empty : row.UserId;
            read.UnitId = row.IsUnitIdNull() ? Guid.Empty : row.UnitId;
            read.DeviceId = row.LprCameraDeviceId;
            read.ManualRead = row.IsManualRead;
            // EditedRead is false both when the column is null and when it holds false.
            read.EditedRead = !row.IsIsEditedReadNull() && row.IsEditedRead;
            read.Timestamp = row.TimestampUtc;
            read.ZoneId = row.IsZoneIdNull() ? Guid.Empty : row.ZoneId;
            read.RuleId = row.IsZoneIdNull() ? Guid.Empty : row.ZoneId;
            read.AttributesXml = row.IsAttributesXmlNull() ? null : row.AttributesXml;
            read.InventoryIndex = row.InventoryIndex;
            // Missing X and Y are each replaced by 0 independently; for example, a row with X 5
            // and no Y gives (5, 0).
            read.Location = new Location(row.IsXNull() ? 0 : row.X, row.IsYNull() ? 0 : row.Y);
            read.Location.CivicNumber = row.IsCivicNumberNull() ? 0 : row.CivicNumber;
            // A present street is passed through Location.ExtractAddress before it is stored; a
            // null street becomes an empty string.
            read.Location.StreetName = row.IsStreetNull() ? string.Empty : Location.ExtractAddress(row.Street);
            // Each thumbnail column is converted with ReportHelper.ExtractImage only when it holds
            // bytes. Otherwise the image property keeps its default.
            byte[] lprThumbnail = row.IsLprThumbnailImageNull() ? null : row.LprThumbnailImage;
            if (lprThumbnail != null)
            {
                read.LprImage = ReportHelper.ExtractImage(lprThumbnail);
            }
            byte[] contextThumbnail = row.IsContextThumbnailImageNull() ? null : row.ContextThumbnailImage;
            if (contextThumbnail != null)
            {
                read.ContextImage = ReportHelper.ExtractImage(contextThumbnail);
            }
            byte[] overviewOrTireImage = row.IsOverviewOrTireThumbnailImageNull() ? null : row.OverviewOrTireThumbnailImage;
            if (overviewOrTireImage != null)
            {
                read.OverviewOrTireImage = ReportHelper.ExtractImage(overviewOrTireImage);
            }
            if (!row.IsAttributesXmlNull())
            {
                read.AttributesXml = row.AttributesXml;
            }
            return read;
        }

        /// <summary>
        /// Builds the hit data.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="row">The row.</param>
        public static HitRead BuildHitData(IDatastoreProxy proxy, AutoVuDataSet.HitsRow row)
        {
            // Builds a HitRead plus up to two PlateReads from the flattened Read1* and Read2*
            // columns of one hits row. Hit-level fields are copied first so that each read can
            // take its HitType from the hit.
            var hit = new HitRead();
            hit.Id = row.HitId;
            hit.SourceId = row.IsRead1UnitIdNull() ? Guid.Empty : row.Read1UnitId;
            // HitType and UserActionType are stored as integers and cast directly. An integer
            // outside the enum's defined values still casts without error.
            hit.HitType = (HitType)row.HitType;
            hit.ActionTaken = (HitUserAction)row.UserActionType;
            hit.LprRuleId = row.IsLprRuleIdNull() ? Guid.Empty : row.LprRuleId;
            hit.RejectReason = row.IsRejectReasonNull() ? string.Empty : row.RejectReason;
            hit.Timestamp = row.TimestampUtc;

            PlateRead read = null;
            // Read 1 is built only when Read1Id is present. The hit's UserId comes from read 1, so
            // a hit without read 1 keeps HitRead's default UserId.
            if (!row.IsRead1IdNull())
            {
                hit.UserId = row.IsRead1UserIdNull() ? Guid.Empty : row.Read1UserId;
                read = new PlateRead();
                read.Id = row.IsRead1IdNull() ? Guid.Empty : row.Read1Id;
                read.SourceId = row.IsRead1UnitIdNull() ? Guid.Empty : row.Read1UnitId;
                read.HitType = hit.HitType;
                // Both reads take IsProtected from the hit row itself, not from per-read columns.
                read.IsProtected = row.IsProtected;
                read.LotId = row.IsRead1LotIdNull() ? Guid.Empty : row.Read1LotId;
                // A missing plate becomes a plate with empty text. The state is set only when
                // present, so Plate's default state stays otherwise.
                read.Plate = new Plate(row.IsRead1PlateNull() ? string.Empty : row.Read1Plate);
                if (!row.IsRead1PlateStateNull())
                {
                    read.Plate.State = row.Read1PlateState;
                }
                read.PatrollerId = row.IsRead1PatrollerIdNull() ? Guid.Empty : row.Read1PatrollerId;
                read.PermitCategoryId = row.IsRead1PermitCategoryIdNull() ? Guid.Empty : row.Read1PermitCategoryId;
                read.UserId = row.IsRead1UserIdNull() ? Guid.Empty : row.Read1UserId;
                read.UnitId = row.IsRead1UnitIdNull() ? Guid.Empty : row.Read1UnitId;
                read.ManualRead = !row.IsRead1IsManualReadNull() && row.Read1IsManualRead;
                read.EditedRead = !row.IsRead1IsEditedReadNull() && row.Read1IsEditedRead;
                // A missing read timestamp becomes DateTime.MinValue.
                read.Timestamp = row.IsRead1TimestampUtcNull() ? DateTime.MinValue : row.Read1TimestampUtc;
                // RuleId comes from the hit's LprRuleId and is shared by both reads, while ZoneId
                // is taken per read.
                read.RuleId = row.IsLprRuleIdNull() ? Guid.Empty : row.LprRuleId;
                read.ZoneId = row.IsRead1ZoneIdNull() ? Guid.Empty : row.Read1ZoneId;
                read.DeviceId = row.IsRead1LprCameraDeviceIdNull() ? Guid.Empty : row.Read1LprCameraDeviceId;
                read.AttributesXml = row.IsRead1AttributesXmlNull() ? null : row.Read1AttributesXml;
                read.Location = new Location(row.IsRead1XNull() ? 0 : row.Read1X, row.IsRead1YNull() ? 0 : row.Read1Y);
                read.Location.CivicNumber = row.IsRead1CivicNumberNull() ? 0 : row.Read1CivicNumber;
                read.Location.StreetName = row.IsRead1StreetNull() ? string.Empty : Location.ExtractAddress(row.Read1Street);
                byte[] lprThumbnail = row.IsRead1LprThumbnailImageNull() ? null : row.Read1LprThumbnailImage;
                if (lprThumbnail != null)
                {
                    read.LprImage = ReportHelper.ExtractImage(lprThumbnail);
                }
                byte[] contextThumbnail = row.IsRead1ContextThumbnailImageNull() ? null : row.Read1ContextThumbnailImage;
                if (contextThumbnail != null)
                {
                    read.ContextImage = ReportHelper.ExtractImage(contextThumbnail);
                }
                byte[] overviewOrTireThumbnail = row.IsRead1OverviewOrTireThumbnailImageNull() ? null : row.Read1OverviewOrTireThumbnailImage;
                if (overviewOrTireThumbnail != null)
                {
                    read.OverviewOrTireImage = ReportHelper.ExtractImage(overviewOrTireThumbnail);
                }
                if (!row.IsRead1AttributesXmlNull())
                {
                    read.AttributesXml = row.Read1AttributesXml;
                }
            }

            PlateRead read2 = null;
            // Read 2 follows the same mapping from the Read2* columns and does not depend on read
            // 1, so a row can yield read 2 alone.
            if (!row.IsRead2IdNull())
            {
                read2 = new PlateRead();
                read2.Id = row.IsRead2IdNull() ? Guid.Empty : row.Read2Id;
                read2.SourceId = row.IsRead2UnitIdNull() ? Guid.Empty : row.Read2UnitId;
                read2.HitType = hit.HitType;
                read2.IsProtected = row.IsProtected;
                read2.LotId = row.IsRead2LotIdNull() ? Guid.Empty : row.Read2LotId;
                read2.Plate = new Plate(row.IsRead2PlateNull() ? string.Empty : row.Read2Plate);
                if (!row.IsRead2PlateStateNull())
                {
                    read2.Plate.State = row.Read2PlateState;
                }
                read2.PatrollerId = row.IsRead2PatrollerIdNull() ? Guid.Empty : row.Read2PatrollerId;
                read2.PermitCategoryId = row.IsRead2PermitCategoryIdNull() ? Guid.Empty : row.Read2PermitCategoryId;
                read2.UserId = row.IsRead2UserIdNull() ? Guid.Empty : row.Read2UserId;
                read2.UnitId = row.IsRead2UnitIdNull() ? Guid.Empty : row.Read2UnitId;
                read2.ManualRead = !row.IsRead2IsManualReadNull() && row.Read2IsManualRead;
                read2.EditedRead = !row.IsRead2IsEditedReadNull() && row.Read2IsEditedRead;
                read2.Timestamp = row.IsRead2TimestampUtcNull() ? DateTime.MinValue : row.Read2TimestampUtc;
                read2.RuleId = row.IsLprRuleIdNull() ? Guid.Empty : row.LprRuleId;
                read2.ZoneId = row.IsRead2ZoneIdNull() ? Guid.Empty : row.Read2ZoneId;
                read2.DeviceId = row.IsRead2LprCameraDeviceIdNull() ? Guid.Empty : row.Read2LprCameraDeviceId;
                read2.AttributesXml = row.IsRead2AttributesXmlNull() ? null : row.Read2AttributesXml;
                read2.Location = new Location(row.IsRead2XNull() ? 0 : row.Read2X, row.IsRead2YNull() ? 0 : row.Read2Y);
                read2.Location.CivicNumber = row.IsRead2CivicNumberNull() ? 0 : row.Read2CivicNumber;
                read2.Location.StreetName = row.IsRead2StreetNull() ? string.Empty : Location.ExtractAddress(row.Read2Street);
                byte[] lprThumbnail = row.IsRead2LprThumbnailImageNull() ? null : row.Read2LprThumbnailImage;
                if (lprThumbnail != null)
                {
                    read2.LprImage = ReportHelper.ExtractImage(lprThumbnail);
                }
                byte[] contextThumbnail = row.IsRead2ContextThumbnailImageNull() ? null : row.Read2ContextThumbnailImage;
                if (contextThumbnail != null)
                {
                    read2.ContextImage = ReportHelper.ExtractImage(contextThumbnail);
                }
                byte[] overviewOrTireThumbnail = row.IsRead2OverviewOrTireThumbnailImageNull() ? null : row.Read2OverviewOrTireThumbnailImage;
                if (overviewOrTireThumbnail != null)
                {
                    read2.OverviewOrTireImage = ReportHelper.ExtractImage(overviewOrTireThumbnail);
                }
                if (!row.IsRead2AttributesXmlNull())
                {
                    read2.AttributesXml = row.Read2AttributesXml;
                }
            }

            // The attribute XML is parsed only when present and not blank. Malformed XML makes
            // XDocument.Parse throw, and the exception leaves this method and AppendCustomColumns.
            if (!row.IsAttributesXmlNull() && !string.IsNullOrWhiteSpace(row.AttributesXml))
            {
                var xmlData = XDocument.Parse(row.AttributesXml);
                // Category is read for every hit type that has attribute XML.
                hit.Category = GetAttributeValue(xmlData, "Category");

                // Only Holdlist, Zoning and Permit read extra attributes. Other hit types get just
                // Category and MatchPlate.
                switch (hit.HitType)
                {
                    case HitType.Holdlist:
                        hit.State = GetAttributeValue(xmlData, "PlateState");
                        // Accept reasons are resolved to configured labels, so a null proxy yields
                        // empty text rather than a failure.
                        hit.AcceptReason = ExtractAcceptedReason(proxy, xmlData);
                        break;
                    case HitType.Zoning:
                        // Zoning street ranges are written onto the read objects themselves, each
                        // guarded because either read may be absent.
                        if (read != null)
                        {
                            read.StreetFrom = GetAttributeValue(xmlData, "Read1FromStreetName");
                            read.StreetTo = GetAttributeValue(xmlData, "Read1ToStreetName");
                        }
                        if (read2 != null)
                        {
                            read2.StreetFrom = GetAttributeValue(xmlData, "Read2FromStreetName");
                            read2.StreetTo = GetAttributeValue(xmlData, "Read2ToStreetName");
                        }
                        break;
                    case HitType.Permit:
                        hit.PermitId = GetAttributeValue(xmlData, "PermitId");
                        break;
                }

                hit.MatchPlate = GetAttributeValue(xmlData, "MatchPlate");
                hit.AttributesXml = row.AttributesXml;
            }

            // PlatesRead keeps read order: [read1, read2], [read1] or [read2]. With only read 2,
            // index 0 holds read 2. With neither read, the property keeps HitRead's default.
            if (read != null)
            {
                if (read2 != null)
                {
                    hit.PlatesRead = new[] {read, read2};
                }
                else
                {
                    hit.PlatesRead = new[] {read};
                }
            }
            else if (read2 != null)
            {
                hit.PlatesRead = new[] {read2};
            }

            return hit;
        }

        /// <summary>
        /// Builds the accepted reason text from the hit Xml data.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="xmlData">The XML data.</param>
        public static string ExtractAcceptedReason(IDatastoreProxy proxy, XDocument xmlData)
        {
            // Walks every configured accept-reason group and reads the hit attribute named by the
            // group's AttributeKey. It splits that value on commas and appends the label of each
            // configured reason whose AttributeValue equals a token. For example, the value "A,B"
            // with reasons A labelled Towed and B labelled Warned gives "Towed, Warned".
            StringBuilder stringBuilder = new StringBuilder();
            // A null proxy or a missing system configuration returns an empty string.
            if (proxy != null)
            {
                IBOSystemConfiguration systemConfiguration = proxy.EntityManager.SystemConfiguration;
                if (systemConfiguration != null)
                {
                    var groups = systemConfiguration.GetLicensePlateManagementSettings()
                        .AcceptReasonsSettings.AcceptReasonsGroups;
                    foreach (AcceptReasonsGroupXml acceptReasonsGroupXml in groups)
                    {
                        string hitAcceptReasonsString = GetAttributeValue(
                            xmlData, acceptReasonsGroupXml.AttributeKey);
                        // Tokens are not trimmed, so "A, B" yields " B", which matches only a
                        // reason value with the same leading space.
                        string[] hitAcceptReasons = hitAcceptReasonsString.Split(',');
                        foreach (string hitAcceptReason in hitAcceptReasons)
                        {
                            foreach (AcceptReasonXml reasonXml in acceptReasonsGroupXml.AcceptReasons)
                            {
                                // The ordinal comparison is case-sensitive. Labels appear in group
                                // order, then token order, and a token repeated in the attribute
                                // adds its label again.
                                if (string.CompareOrdinal(hitAcceptReason, reasonXml.AttributeValue) == 0)
                                {
                                    // The separator goes only between labels, never before the
                                    // first one.
                                    if (stringBuilder.Length > 0)
                                    {
                                        stringBuilder.Append(", ");
                                    }
                                    stringBuilder.Append(reasonXml.Label);
                                }
                            }
                        }
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Merges the camera device ID guid to a camera device entity name.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        /// <param name="dcColumn">The data column.</param>
        public static bool MergeCameraDeviceId(IDatastoreProxy proxy, DataTable dt, DataColumn dcColumn)
        {
            // Acts only on the column named LprCameraDeviceId. It returns true whenever that
            // column is seen, even if no device resolves, so callers can tell whether the column
            // was handled.
            bool result = false;
            if (dcColumn.ColumnName == "LprCameraDeviceId")
            {
                // Both new columns are added to the table, but they are filled only for rows whose
                // device ID is a Guid that resolves to a device. Other rows keep DBNull.
                DataColumn dcGuid = ReportHelper.InsertColumn(dt, "SourceEntityGuid", typeof(Guid));
                DataColumn dccName = ReportHelper.InsertColumn(dt, "SourceEntityName", typeof(string));
                foreach (DataRow row in dt.Rows)
                {
                    // Reads the cell by column name. A DBNull cell fails the Guid test and is
                    // skipped, so the proxy is touched only for rows that have a device ID.
                    object value = row["LprCameraDeviceId"];
                    if (value is Guid)
                    {
                        Guid deviceId = (Guid)value;
                        // Each row triggers its own entity lookup, so a device ID repeated across
                        // rows is looked up again.
                        IBODevice device = proxy.EntityManager.GetEntity<IBODevice>(deviceId);
                        if (device != null)
                        {
                            row[dcGuid.Ordinal] = deviceId;
                            row[dccName.Ordinal] = device.Name;
                        }
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Merges the hit bool value to a readable ->  Linked to a "Hit" event or a "No Hit" event.
        /// </summary>
        /// <param name="proxy">The proxy usefull to interact with the database.</param>
        /// <param name="dt">The processed data table.</param>
        /// <param name="dcColumn">The processed data column.</param>
        public static bool MergeHit(IDatastoreProxy proxy, DataTable dt, DataColumn dcColumn)
        {
            // Turns the boolean IsHit column into EventType and EventID columns. True maps to
            // LprHitDetected and false to LprReadDetected, with EventID holding the enum's integer
            // value. Rows whose IsHit is null keep both new columns empty.
            var result = false;

            if (dcColumn.ColumnName == "IsHit")
            {
                DataColumn dcEventType = ReportHelper.InsertColumn(dt, "EventType", typeof(EventType));
                DataColumn dcEvenType = ReportHelper.InsertColumn(dt, "EventID", typeof(int));
                foreach (DataRow row in dt.Rows)
                {
                    var value = row["IsHit"];
                    if (value is bool)
                    {
                        EventType eventValue = (bool)value ? EventType.LprHitDetected : EventType.LprReadDetected;
                        row[dcEventType.Ordinal] = eventValue;
                        row[dcEvenType.Ordinal] = (int)eventValue;
                    }
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Merges the LPR rule GUID to an entity name.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        /// <param name="dcColumn">The data column.</param>
        public static bool MergeLprRule(IDatastoreProxy proxy, DataTable dt, DataColumn dcColumn)
        {
            // Matches the column named LprRuleGuid, which for reads is ZoneId after RenameColumn.
            // Each Guid is looked up as a generic entity and its Name is written to LprRuleName.
            // Null or unresolved IDs leave LprRuleName empty.
            bool result = false;
            if (dcColumn.ColumnName == "LprRuleGuid")
            {
                DataColumn dccEntityName = ReportHelper.InsertColumn(dt, "LprRuleName", typeof(string));
                foreach (DataRow row in dt.Rows)
                {
                    // Reads the cell by the column's ordinal, so the lookup does not depend on the
                    // column's current name.
                    var value = row[dcColumn.Ordinal];
                    if (value is Guid)
                    {
                        Guid ruleId = (Guid)value;
                        IBOEntity entity = proxy.EntityManager.GetEntity<IBOEntity>(ruleId);
                        if (entity != null)
                        {
                            row[dccEntityName.Ordinal] = entity.Name;
                        }
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Merges the LPR hit ID to an entity type and an entity ID.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        /// <param name="dcColumn">The data column.</param>
        public static bool MergeLprHitId(IDatastoreProxy proxy, DataTable dt, DataColumn dcColumn)
        {
            // Tags every row of the table as LprHitDetected, whatever its hit ID value. The column
            // name only decides that the step runs, once per table.
            bool result = false;
            if (dcColumn.ColumnName == "LprHitId")
            {
                DataColumn dcEventType = ReportHelper.InsertColumn(dt, "EventType", typeof(EventType));
                DataColumn dcEvenType = ReportHelper.InsertColumn(dt, "EventID", typeof(int));
                foreach (DataRow row in dt.Rows)
                {
                    row[dcEventType.Ordinal] = EventType.LprHitDetected;
                    row[dcEvenType.Ordinal] = (int)EventType.LprHitDetected;
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Merges the LPR hit type ID to a readable LPR hit type name.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        /// <param name="dcColumn">The data column.</param>
        public static bool MergeLprHitType(IDatastoreProxy proxy, DataTable dt, DataColumn dcColumn)
        {
            // The LprHitType column holds the hit type as an integer. Each int cell is cast to the
            // enumeration, and its EnumerationAttribute resource ID is resolved through TLanguage
            // into LprHitTypeName. Non-int cells, and values without the attribute, leave the name
            // empty.
            bool result = false;
            if (dcColumn.ColumnName == "LprHitType")
            {
                DataColumn dccEntityName = ReportHelper.InsertColumn(dt, "LprHitTypeName", typeof(string));
                foreach (DataRow row in dt.Rows)
                {
                    var value = row["LprHitType"];
                    if (value is int)
                    {
                        EnumerationAttribute enumerationAttribute = ((Enumerations.HitType)value).GetEnumerationAttribute();
                        if (enumerationAttribute != null)
                        {
                            row[dccEntityName.Ordinal] = TLanguage.GetString(enumerationAttribute.ResourceId);
                        }
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Merges the LPR address from 2 columns to a single one.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        /// <param name="dcColumn">The data column.</param>
        public static bool MergeLprAddress(IDatastoreProxy proxy, DataTable dt, DataColumn dcColumn)
        {
            // Handles only a ReadsDataTable, and only when the column passed is that table's own
            // StreetColumn object. The check compares references, so renaming the column does not
            // affect it. Any other table or column returns false.
            bool result = false;
            if (dt is AutoVuDataSet.ReadsDataTable)
            {
                AutoVuDataSet.ReadsDataTable reads = (AutoVuDataSet.ReadsDataTable)dt;
                if (dcColumn == reads.StreetColumn)
                {
                    DataColumn addressColumn = ReportHelper.InsertColumn(dt, "Address", typeof(string));
                    foreach (AutoVuDataSet.ReadsRow row in reads.Rows)
                    {
                        // Both civic number and street must be non-null; a row with either one
                        // null gets no Address.
                        if (!row.IsCivicNumberNull() && !row.IsStreetNull())
                        {
                            // A row is skipped only when the civic number is 0 and the street is
                            // blank. For example, 12 and "Oak" gives "12 " followed by the
                            // ExtractAddress result. With 0, the first slot is empty, so the text
                            // starts with the separating space.
                            if (row.CivicNumber != 0 || !string.IsNullOrWhiteSpace(row.Street))
                            {
                                row[addressColumn.Ordinal] = string.Format(
                                    "{0} {1}",
                                    (row.CivicNumber == 0 ? string.Empty : row.CivicNumber.ToString()),
                                    Location.ExtractAddress(row.Street));
                            }
                        }
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Appends the custom columns.
        /// </summary>
        /// <param name="dt">The dt.</param>
        public static void AppendCustomColumns(AutoVuDataSet.ReadsDataTable dt)
        {
            // Stores the PlateRead built from each row in a PlateRead1 object column, so report
            // expressions can reach the whole read. Rows with null values in the columns
            // BuildReadData reads without checks make it throw.
            DataColumn dcRead1 = ReportHelper.InsertColumn(dt, "PlateRead1", typeof(PlateRead));
            foreach (AutoVuDataSet.ReadsRow row in dt.Rows)
            {
                PlateRead read1 = BuildReadData(row);
                row[dcRead1] = read1;
            }
        }

        /// <summary>
        /// Appends the custom columns.
        /// </summary>
        public static void AppendCustomColumns(IDatastoreProxy proxy, AutoVuDataSet.HitsDataTable dt)
        {
            // Adds object and derived columns, then fills each row from BuildHitData: the rule ID,
            // the HitRead, the one or two PlateReads, coordinates, accept-reason text and address.
            DataColumn dcGuid = ReportHelper.InsertColumn(dt, "SourceEntityGuid", typeof(Guid));
            DataColumn dcHitRead = ReportHelper.InsertColumn(dt, "HitRead", typeof(HitRead));
            DataColumn dcRead1 = ReportHelper.InsertColumn(dt, "PlateRead1", typeof(PlateRead));
            DataColumn dcRead2 = ReportHelper.InsertColumn(dt, "PlateRead2", typeof(PlateRead));
            DataColumn dccLongitude = ReportHelper.InsertColumn(dt, "Longitude", typeof(double));
            DataColumn dccLatitude = ReportHelper.InsertColumn(dt, "Latitude", typeof(double));
            DataColumn dccAcceptReason = ReportHelper.InsertColumn(dt, "LprAcceptReason", typeof(string));
            DataColumn dccAddress = ReportHelper.InsertColumn(dt, "Address", typeof(string));

            foreach (AutoVuDataSet.HitsRow row in dt.Rows)
            {
                // SourceEntityGuid here holds the LPR rule ID. A null rule leaves the cell empty.
                if (!row.IsLprRuleIdNull())
                {
                    row[dcGuid] = row.LprRuleId;
                }
                HitRead hit = BuildHitData(proxy, row);
                // Read, coordinate and address columns are filled only when the hit has at least
                // one read. Read 2 is assigned even when it is null.
                if ((hit != null) && (hit.PlatesRead.Length != 0))
                {
                    row[dccAcceptReason] = hit.AcceptReason;
                    PlateRead read1 = hit.PlatesRead[0];
                    PlateRead read2 = hit.PlatesRead.Length > 1 ? hit.PlatesRead[1] : null;

                    row[dcRead1] = read1;
                    row[dcRead2] = read2;

                    // Location and address come from the last read: read 2 when there are two,
                    // otherwise the single read. For example, reads at (1, 2) and (3, 4) give
                    // Longitude 3 and Latitude 4.
                    PlateRead bestRead = hit.PlatesRead.Length > 1 ? hit.PlatesRead[1] : hit.PlatesRead[0];
                    if (bestRead != null)
                    {
                        row[dccLongitude] = bestRead.Location.X;
                        row[dccLatitude] = bestRead.Location.Y;
                        // The address is the civic number plus a space when the number is above 0,
                        // followed by the street passed through Location.ExtractAddress. For
                        // example, 45 and Pine gives "45 " then the extracted street; civic number
                        // 0 gives the street text alone.
                        row[dccAddress] =
                            string.Format("{0}", bestRead.Location.CivicNumber > 0
                                ? string.Format("{0} ", bestRead.Location.CivicNumber)
                                : string.Empty) +
                            string.Format("{0}",
                                Location.ExtractAddress(bestRead.Location.StreetName));
                    }
                }
                // The accept reason is written for every row, with an empty string when no hit was
                // built. The HitRead is stored even when it has no reads.
                row[dccAcceptReason] = hit != null ? hit.AcceptReason : string.Empty;
                row[dcHitRead] = hit;
            }
        }

        /// <summary>
        /// Extracts the metadata values from the Xml into a Dictionary
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <param name="proxy"></param>
        public static Dictionary<string, string> ExtractMetadataValues(string xml, IDatastoreProxy proxy)
        {
            // Parses a metadata XML fragment whose child elements each carry a name and optionally
            // a customFieldGuid. It returns their values keyed as MD_ plus the CLS-compliant form
            // of the name. When a custom field resolves, tick values of date and time fields are
            // turned into formatted text.
            Dictionary<string, string> metadataValues = new Dictionary<string, string>();
            // Null or empty XML returns an empty dictionary. Any other text must be well-formed,
            // or XElement.Parse throws.
            if (string.IsNullOrEmpty(xml))
            {
                return metadataValues;
            }

            XElement rootElement = XElement.Parse(xml);
            // Only direct children of the root are read; deeper elements are ignored.
            IEnumerable<XElement> mdElements = rootElement.Elements();
            foreach (XElement mdElement in mdElements)
            {
                XAttribute nameAttribute = mdElement.Attribute(XNameAttribute);
                // Elements with neither a non-empty "Name" nor a non-empty "name" attribute are
                // skipped.
                if ((nameAttribute == null) || string.IsNullOrEmpty(nameAttribute.Value))
                {
                    nameAttribute = mdElement.Attribute("name");
                    if ((nameAttribute == null) || string.IsNullOrEmpty(nameAttribute.Value))
                    {
                        continue;
                    }
                }

                var guidAttribute = mdElement.Attribute(XGuidAttribute);
                if ((guidAttribute == null) || string.IsNullOrEmpty(guidAttribute.Value))
                {
                    guidAttribute = mdElement.Attribute("customFieldGuid");
                }

                string cleanExtractedName = Field.ConvertToCLSCompliant(nameAttribute.Value);
                string mdValueKeyName = string.Format("MD_{0}", cleanExtractedName);

                // For duplicate keys, including two names that convert to the same CLS-compliant
                // form, only the first element's value is kept.
                if (!metadataValues.ContainsKey(mdValueKeyName))
                {
                    ICustomField cf = null;

                    // A name that parses as a Guid identifies the custom field directly. Otherwise
                    // the customFieldGuid attribute is used, and new Guid throws FormatException
                    // on a malformed value outside any try block, so it reaches the caller.
                    if (Guid.TryParse(nameAttribute.Value, out Guid customFieldId))
                    {
                        cf = CustomFieldHelper.GetCustomField(proxy, customFieldId);
                    }
                    else if ((guidAttribute != null) && !string.IsNullOrEmpty(guidAttribute.Value))
                    {
                        cf = CustomFieldHelper.GetCustomField(proxy, new Guid(guidAttribute.Value));
                    }

                    if (cf != null)
                    {
                        switch (cf.ValueType)
                        {
                            case CustomFieldType.TimeAndDate:
                            {
                                try
                                {
                                    // The value is read as UTC ticks, and TimeAndDate keeps only
                                    // the current culture's short date pattern ("d"). Non-numeric
                                    // text throws FormatException and the raw text is kept. An
                                    // OverflowException from Convert, or an
                                    // ArgumentOutOfRangeException for ticks beyond DateTime's
                                    // range, passes to the caller.
                                    Int64 ticks = Convert.ToInt64(mdElement.Value);
                                    metadataValues.Add(mdValueKeyName, new DateTime(ticks, DateTimeKind.Utc)
                                                                           .ToString("d"));
                                }
                                catch (FormatException)
                                {
                                    metadataValues.Add(mdValueKeyName, mdElement.Value);
                                }

                                break;
                            }
                            case CustomFieldType.Time:
                            {
                                try
                                {
                                    Int64 ticks = Convert.ToInt64(mdElement.Value);
                                    // Passing the culture's DateTimeFormatInfo as the format
                                    // provider selects the general "G" pattern, so Time values
                                    // show date and time. The value stays in UTC, with no
                                    // conversion to local time.
                                    metadataValues.Add(mdValueKeyName, new DateTime(ticks, DateTimeKind.Utc)
                                                                           .ToString(CultureInfo.CurrentCulture.DateTimeFormat));
                                }
                                catch (FormatException)
                                {
                                    metadataValues.Add(mdValueKeyName, mdElement.Value);
                                }

                                break;
                            }
                            default:
                            {
                                metadataValues.Add(mdValueKeyName, mdElement.Value);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // When no custom field resolves, the raw element text is stored.
                        metadataValues.Add(mdValueKeyName, mdElement.Value);
                    }
                }
            }

            return metadataValues;
        }

        /// <summary>
        /// Formats the data table.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        public static void FormatDataTable(IDatastoreProxy proxy, AutoVuDataSet.PatrollerPositionsDataTable dt)
        {
            // Patroller position tables are only renamed, with no appended or merged columns.
            var dataColumns = ReportHelper.GetColumnsEnumerator((DataTable)dt);
            foreach (DataColumn dataColumn in dataColumns)
            {
                RenameColumn(dt, dataColumn);
            }
        }

        /// <summary>
        /// Formats the data table.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        public static void FormatDataTable(IDatastoreProxy proxy, AutoVuDataSet.ReadsDataTable dt)
        {
            // Object columns are appended before the column loop. In the loop the rename runs
            // first for each column, because MergeLprRule tests for LprRuleGuid, the name ZoneId
            // receives in that same step. MergeHit tests IsHit, which no rename changes.
            AppendCustomColumns(dt);

            var dataColumns = ReportHelper.GetColumnsEnumerator(dt);
            foreach (DataColumn dataColumn in dataColumns)
            {
                RenameColumn(dt, dataColumn);
                MergeCameraDeviceId(proxy, dt, dataColumn);
                MergeHit(proxy, dt, dataColumn);
                MergeLprRule(proxy, dt, dataColumn);
            }
        }

        /// <summary>
        /// Formats the data table.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="dt">The data table.</param>
        public static void FormatDataTable(IDatastoreProxy proxy, AutoVuDataSet.HitsDataTable dt)
        {
            // HitId becomes LprHitId and HitType becomes LprHitType just before MergeLprHitId and
            // MergeLprHitType test for those names. Running the merges before the rename would
            // make both tests miss.
            AppendCustomColumns(proxy, dt);

            var dataColumns = ReportHelper.GetColumnsEnumerator((DataTable)dt);
            foreach (DataColumn dataColumn in dataColumns)
            {
                RenameColumn(dt, dataColumn);
                MergeLprHitId(proxy, dt, dataColumn);
                MergeLprHitType(proxy, dt, dataColumn);
                MergeLprAddress(proxy, dt, dataColumn);
            }
        }

        /// <summary>
        /// Retrieves metadata fields defined in the system configuration.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        public static List<IField> RetrieveMetadataFields(IDatastoreProxy proxy)
        {
            // Unlike the workspace overloads, this one wraps every configured metadata entry in a
            // plain MetadataField, with no custom-field lookup and no type filter. A missing
            // system configuration gives an empty list.
            if (proxy == null)
            {
                throw new ArgumentNullException("proxy");
            }

            List<IField> metadataFields = new List<IField>();
            IBOSystemConfiguration systemConfiguration = proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                SystemConfigurationXml systemConfigurationXml = systemConfiguration.GetLicensePlateManagementSettings();
                if (systemConfigurationXml.ReportSettings.MetadataValues != null)
                {
                    foreach (Metadata metadata in systemConfigurationXml.ReportSettings.MetadataValues)
                    {
                        MetadataField mdField = new MetadataField(metadata);
                        metadataFields.Add(mdField);
                    }
                }
            }

            return metadataFields;
        }

        /// <summary>
        /// Gets if a reason should be shown even if it was filtered from the system settings.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        public static bool RequireReason(IDatastoreProxy proxy)
        {
            // A null proxy or a missing system configuration returns false.
            bool result = false;
            IBOSystemConfiguration systemConfiguration = proxy != null ? proxy.EntityManager.SystemConfiguration : null;
            if (systemConfiguration != null)
            {
                result = (systemConfiguration.GetLicensePlateManagementSettings()).ReportSettings.RequireReason;
            }
            return result;
        }

        /// <summary>
        /// Retrieves metadata fields defined in the system configuration for a certain type.
        /// </summary>
        /// <param name="workspace"/>
        /// <param name="type"></param>
        public static List<IField> RetrieveMetadataFields(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace,
            MetadataType type)
        {
            // Throws ArgumentNullException named "proxy" both for a null workspace and for a
            // workspace without a proxy.
            if ((workspace == null) || (workspace.Proxy == null))
            {
                throw new ArgumentNullException("proxy");
            }

            List<IField> metadataFields = new List<IField>();
            IBOSystemConfiguration systemConfiguration = workspace.Proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                SystemConfigurationXml systemConfigurationXml = systemConfiguration.GetLicensePlateManagementSettings();

                if (systemConfigurationXml.ReportSettings.MetadataValues != null)
                {
                    foreach (Metadata metadata in systemConfigurationXml.ReportSettings.MetadataValues)
                    {
                        bool addFieldCf = false;
                        // Entries bound to a custom field are dropped entirely when that field no
                        // longer exists. When it exists they are built through
                        // ReportHelper.BuildMetadataField, but only if their Type matches.
                        if (metadata.CustomFieldGuid != Guid.Empty)
                        {
                            var cf = systemConfiguration.GetCustomField(metadata.CustomFieldGuid);
                            if (cf == null)
                            {
                                continue;
                            }

                            if (metadata.Type == type)
                            {
                                metadataFields.Add(ReportHelper.BuildMetadataField(workspace, cf, metadata));
                                addFieldCf = true;
                            }
                        }

                        // Entries of another type are never added, including custom-field entries
                        // whose type did not match. A matching entry without a custom field
                        // becomes a plain MetadataField, except FieldName "Speed".
                        if (metadata.Type == type && !addFieldCf)
                        {
                            switch (metadata.FieldName)
                            {
                                case "Speed":
                                    // Speed is typed as VehicleSpeed and formatted by
                                    // VehicleSpeedToStringConverter both on screen and in print.
                                    var vehicleSpeedField =
                                        new MetadataField(metadata, typeof(Items.VehicleSpeed))
                                        {
                                            DisplayValueConverter = new VehicleSpeedToStringConverter(),
                                            PrintValueConverter = new VehicleSpeedToStringConverter()
                                        };
                                    metadataFields.Add(vehicleSpeedField);
                                    break;
                                default:
                                    var mdField = new MetadataField(metadata);
                                    metadataFields.Add(mdField);
                                    break;
                            }
                        }
                    }
                }
            }

            return metadataFields;
        }

        /// <summary>
        /// Retrieves all metadata fields defined in the system configuration.
        /// </summary>
        /// <param name="workspace"/>
        public static List<IField> RetrieveMetadataFields(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // Works like the typed overload but keeps entries of every type and has no Speed case.
            // It also tolerates a null settings object.
            if ((workspace == null) || (workspace.Proxy == null))
            {
                throw new ArgumentNullException("proxy");
            }

            List<IField> metadataFields = new List<IField>();
            IBOSystemConfiguration systemConfiguration = workspace.Proxy.EntityManager.SystemConfiguration;
            if (systemConfiguration != null)
            {
                SystemConfigurationXml systemConfigurationXml = systemConfiguration.GetLicensePlateManagementSettings();
                if (systemConfigurationXml != null)
                {
                    ReportSettings reportSettings = systemConfigurationXml.ReportSettings;
                    if (reportSettings.MetadataValues != null)
                    {
                        foreach (Metadata metadata in reportSettings.MetadataValues)
                        {
                            bool addFieldCf = false;
                            if (metadata.CustomFieldGuid != Guid.Empty)
                            {
                                var cf = systemConfiguration.GetCustomField(metadata.CustomFieldGuid);
                                if (cf == null)
                                {
                                    continue;
                                }

                                metadataFields.Add(
                                    ReportHelper.BuildMetadataField(workspace, cf, metadata));
                                addFieldCf = true;
                            }

                            if (!addFieldCf)
                            {
                                var mdField = new MetadataField(metadata);
                                metadataFields.Add(mdField);
                            }
                        }
                    }
                }
            }

            return metadataFields;
        }


        /// <summary>
        /// Replaces some images in rows when the column for full images is null.
        /// </summary>
        /// <param name="dt">The data table.</param>
        /// <param name="dcFullImage">The full image column.</param>
        /// <param name="dcThumbnailImage">The thumbnail image column.</param>
        public static void SynchronizeImagesRows(DataTable dt, DataColumn dcFullImage, DataColumn dcThumbnailImage)
        {
            // If either column is null, the table is left unchanged. Otherwise each row whose full
            // image is DBNull receives the thumbnail value, so images bound to the full column
            // fall back to the thumbnail. Rows that already have a full image are untouched.
            if (dcFullImage != null && dcThumbnailImage != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row[dcFullImage] is DBNull)
                    {
                        row[dcFullImage] = row[dcThumbnailImage];
                    }
                }
            }
        }

        /// <summary>
        /// Returns the letter report size.
        /// </summary>
        /// <param name="orientation">The orientation.</param>
        public static SizeF GetLetterReportPaperSize(Routables.Actions.LayoutOrientation orientation)
        {
            // Landscape swaps the portrait dimensions, returning width 1100 and height 850.
            // Portrait returns 850 by 1100.
            return orientation == Routables.Actions.LayoutOrientation.Landscape
                ? new SizeF(s_portraitPageHeight, s_portraitPageWidth)
                : new SizeF(s_portraitPageWidth, s_portraitPageHeight);
        }

        /// <summary>
        /// Use the local report instance.
        /// In case this instance is already in use, this method will block until it is available.
        /// </summary>
        /// <param name="method">The method.</param>
        public static void WaitAndUseReportViewer(Action<LocalReport> method)
        {
            // hasLock is set only after WaitOne returns, so the finally block releases the
            // semaphore only when it was acquired.
            bool hasLock = false;

            try
            {
                s_ReportViewerSemaphore.WaitOne();
                hasLock = true;

                // The viewer is created once and then reused by every later caller.
                if (s_reportViewer == null)
                {
                    s_reportViewer = new ReportViewer();
                }

                // The callback receives the viewer's LocalReport. Afterwards its data sources are
                // cleared and the report refreshed, and the using block disposes the LocalReport.
                // If the callback throws, the clear and refresh are skipped but the semaphore is
                // still released. The callback must not call this method again, or the single-slot
                // semaphore blocks forever.
                using (var current = s_reportViewer.LocalReport)
                {
                    method(current);
                    s_reportViewer.LocalReport?.DataSources?.Clear();
                    s_reportViewer?.LocalReport?.Refresh();
                }
            }
            finally
            {
                if (hasLock)
                {
                    s_ReportViewerSemaphore.Release();
                }
            }
        }

        #endregion

        /// <summary>
        /// Portrait page dimensions used by GetLetterReportPaperSize. Static initializers run
        /// before any static member of the class is used, so their place after the methods does not
        /// matter.
        /// </summary>
        public static readonly int s_portraitPageHeight = 1100;
        public static readonly int s_portraitPageWidth = 850;
    }
}
