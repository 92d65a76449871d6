// Stand-in for the LPR server's result data set (not available here): the typed tables that the LPR report queries fill
// (see the queries of Lantedor.LicensePlateManagement.DataSet.ReportQuery, answered by the in-process directory).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Lantedor.Sentinel.Common.DataSet
{
    /// <summary>
    /// Builds a DataSet of six typed tables, each created in the constructor and added to Tables;
    /// five are also exposed as properties, but PatrollerPositions is reachable only through
    /// Tables. Each table derives from TypedTable, which adds columns and reports TRow as its row
    /// type, and overrides NewRowFromBuilder so that NewRow yields its own row class. Each row
    /// keeps its table when built and reads and writes cells through that table's column properties
    /// by casting the stored object, so reading a cell that holds DBNull throws
    /// InvalidCastException. Where a column has an Is...Null method, that method tests for this
    /// first.
    /// </summary>
    public class AutoVuDataSet : System.Data.DataSet
    {
        public AutoVuDataSet()
        {
            DataSetName = "AutoVuDataSet";
            Tables.Add(Reads = new ReadsDataTable());
            Tables.Add(Hits = new HitsDataTable());
            Tables.Add(new PatrollerPositionsDataTable());
            Tables.Add(LoginRecorderPerPatrollerReport = new LoginRecorderPerPatrollerReportDataTable());
            Tables.Add(ReadsHitsStatsPerRule = new ReadsHitsStatsPerRuleDataTable());
            Tables.Add(Statistics = new StatisticsDataTable());
        }

        public ReadsDataTable Reads { get; }

        public HitsDataTable Hits { get; }

        public LoginRecorderPerPatrollerReportDataTable LoginRecorderPerPatrollerReport { get; }

        public ReadsHitsStatsPerRuleDataTable ReadsHitsStatsPerRule { get; }

        public StatisticsDataTable Statistics { get; }

        /// <summary>
        /// A typed table: its rows are <typeparamref name="TRow"/>.
        /// </summary>
        public abstract class TypedTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
        {
            protected TypedTable(string name)
                : base(name)
            {
            }

            public int Count => Rows.Count;

            public TRow this[int index] => (TRow)Rows[index];

            protected DataColumn AddColumn(string name, Type type)
            {
                return Columns.Add(name, type);
            }

            protected override Type GetRowType()
            {
                return typeof(TRow);
            }

            public new IEnumerator<TRow> GetEnumerator()
            {
                foreach (DataRow row in Rows)
                {
                    yield return (TRow)row;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        public class ReadsDataTable : TypedTable<ReadsRow>
        {
            public ReadsDataTable()
                : base("Reads")
            {
                ReadIdColumn = AddColumn("ReadId", typeof(Guid));
                PlateColumn = AddColumn("Plate", typeof(string));
                PlateStateColumn = AddColumn("PlateState", typeof(string));
                TimestampUtcColumn = AddColumn("TimestampUtc", typeof(DateTime));
                TimestampImportedColumn = AddColumn("TimestampImported", typeof(DateTime));
                TimestampUtcImportedColumn = AddColumn("TimestampUtcImported", typeof(DateTime));
                XColumn = AddColumn("X", typeof(double));
                YColumn = AddColumn("Y", typeof(double));
                CivicNumberColumn = AddColumn("CivicNumber", typeof(int));
                StreetColumn = AddColumn("Street", typeof(string));
                PatrollerIdColumn = AddColumn("PatrollerId", typeof(Guid));
                UnitIdColumn = AddColumn("UnitId", typeof(Guid));
                UserIdColumn = AddColumn("UserId", typeof(Guid));
                LprCameraDeviceIdColumn = AddColumn("LprCameraDeviceId", typeof(Guid));
                IsManualReadColumn = AddColumn("IsManualRead", typeof(bool));
                IsEditedReadColumn = AddColumn("IsEditedRead", typeof(bool));
                IsHitColumn = AddColumn("IsHit", typeof(bool));
                IsProtectedColumn = AddColumn("IsProtected", typeof(bool));
                ProtectionExpirationUtcColumn = AddColumn("ProtectionExpirationUtc", typeof(DateTime));
                ZoneIdColumn = AddColumn("ZoneId", typeof(Guid));
                LotIdColumn = AddColumn("LotId", typeof(Guid));
                PermitCategoryIdColumn = AddColumn("PermitCategoryId", typeof(Guid));
                InventoryIndexColumn = AddColumn("InventoryIndex", typeof(short));
                TimeSpanParkedColumn = AddColumn("TimeSpanParked", typeof(int));
                ProcessedFlagColumn = AddColumn("ProcessedFlag", typeof(int));
                AttributesXmlColumn = AddColumn("AttributesXml", typeof(string));
                LprImageColumn = AddColumn("LprImage", typeof(byte[]));
                ContextImageColumn = AddColumn("ContextImage", typeof(byte[]));
                OverviewOrTireImageColumn = AddColumn("OverviewOrTireImage", typeof(byte[]));
                LprThumbnailImageColumn = AddColumn("LprThumbnailImage", typeof(byte[]));
                ContextThumbnailImageColumn = AddColumn("ContextThumbnailImage", typeof(byte[]));
                OverviewOrTireThumbnailImageColumn = AddColumn("OverviewOrTireThumbnailImage", typeof(byte[]));
            }

            public DataColumn ReadIdColumn { get; }

            public DataColumn PlateColumn { get; }

            public DataColumn PlateStateColumn { get; }

            public DataColumn TimestampUtcColumn { get; }

            public DataColumn TimestampImportedColumn { get; }

            public DataColumn TimestampUtcImportedColumn { get; }

            public DataColumn XColumn { get; }

            public DataColumn YColumn { get; }

            public DataColumn CivicNumberColumn { get; }

            public DataColumn StreetColumn { get; }

            public DataColumn PatrollerIdColumn { get; }

            public DataColumn UnitIdColumn { get; }

            public DataColumn UserIdColumn { get; }

            public DataColumn LprCameraDeviceIdColumn { get; }

            public DataColumn IsManualReadColumn { get; }

            public DataColumn IsEditedReadColumn { get; }

            public DataColumn IsHitColumn { get; }

            public DataColumn IsProtectedColumn { get; }

            public DataColumn ProtectionExpirationUtcColumn { get; }

            public DataColumn ZoneIdColumn { get; }

            public DataColumn LotIdColumn { get; }

            public DataColumn PermitCategoryIdColumn { get; }

            public DataColumn InventoryIndexColumn { get; }

            public DataColumn TimeSpanParkedColumn { get; }

            public DataColumn ProcessedFlagColumn { get; }

            public DataColumn AttributesXmlColumn { get; }

            public DataColumn LprImageColumn { get; }

            public DataColumn ContextImageColumn { get; }

            public DataColumn OverviewOrTireImageColumn { get; }

            public DataColumn LprThumbnailImageColumn { get; }

            public DataColumn ContextThumbnailImageColumn { get; }

            public DataColumn OverviewOrTireThumbnailImageColumn { get; }

            public ReadsRow NewReadsRow()
            {
                return (ReadsRow)NewRow();
            }

            public void AddReadsRow(ReadsRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ReadsRow(builder);
            }
        }

        public class ReadsRow : DataRow
        {
            readonly ReadsDataTable m_table;

            internal ReadsRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (ReadsDataTable)Table;
            }

            public Guid ReadId
            {
                get { return (Guid)this[m_table.ReadIdColumn]; }
                set { this[m_table.ReadIdColumn] = value; }
            }

            public string Plate
            {
                get { return (string)this[m_table.PlateColumn]; }
                set { this[m_table.PlateColumn] = value; }
            }

            public string PlateState
            {
                get { return (string)this[m_table.PlateStateColumn]; }
                set { this[m_table.PlateStateColumn] = value; }
            }

            public DateTime TimestampUtc
            {
                get { return (DateTime)this[m_table.TimestampUtcColumn]; }
                set { this[m_table.TimestampUtcColumn] = value; }
            }

            public DateTime TimestampImported
            {
                get { return (DateTime)this[m_table.TimestampImportedColumn]; }
                set { this[m_table.TimestampImportedColumn] = value; }
            }

            public DateTime TimestampUtcImported
            {
                get { return (DateTime)this[m_table.TimestampUtcImportedColumn]; }
                set { this[m_table.TimestampUtcImportedColumn] = value; }
            }

            public double X
            {
                get { return (double)this[m_table.XColumn]; }
                set { this[m_table.XColumn] = value; }
            }

            public bool IsXNull()
            {
                return IsNull(m_table.XColumn);
            }

            public double Y
            {
                get { return (double)this[m_table.YColumn]; }
                set { this[m_table.YColumn] = value; }
            }

            public bool IsYNull()
            {
                return IsNull(m_table.YColumn);
            }

            public int CivicNumber
            {
                get { return (int)this[m_table.CivicNumberColumn]; }
                set { this[m_table.CivicNumberColumn] = value; }
            }

            public bool IsCivicNumberNull()
            {
                return IsNull(m_table.CivicNumberColumn);
            }

            public string Street
            {
                get { return (string)this[m_table.StreetColumn]; }
                set { this[m_table.StreetColumn] = value; }
            }

            public bool IsStreetNull()
            {
                return IsNull(m_table.StreetColumn);
            }

            public Guid PatrollerId
            {
                get { return (Guid)this[m_table.PatrollerIdColumn]; }
                set { this[m_table.PatrollerIdColumn] = value; }
            }

            public bool IsPatrollerIdNull()
            {
                return IsNull(m_table.PatrollerIdColumn);
            }

            public Guid UnitId
            {
                get { return (Guid)this[m_table.UnitIdColumn]; }
                set { this[m_table.UnitIdColumn] = value; }
            }

            public bool IsUnitIdNull()
            {
                return IsNull(m_table.UnitIdColumn);
            }

            public Guid UserId
            {
                get { return (Guid)this[m_table.UserIdColumn]; }
                set { this[m_table.UserIdColumn] = value; }
            }

            public bool IsUserIdNull()
            {
                return IsNull(m_table.UserIdColumn);
            }

            public Guid LprCameraDeviceId
            {
                get { return (Guid)this[m_table.LprCameraDeviceIdColumn]; }
                set { this[m_table.LprCameraDeviceIdColumn] = value; }
            }

            public bool IsManualRead
            {
                get { return (bool)this[m_table.IsManualReadColumn]; }
                set { this[m_table.IsManualReadColumn] = value; }
            }

            public bool IsEditedRead
            {
                get { return (bool)this[m_table.IsEditedReadColumn]; }
                set { this[m_table.IsEditedReadColumn] = value; }
            }

            public bool IsIsEditedReadNull()
            {
                return IsNull(m_table.IsEditedReadColumn);
            }

            public bool IsHit
            {
                get { return (bool)this[m_table.IsHitColumn]; }
                set { this[m_table.IsHitColumn] = value; }
            }

            public bool IsProtected
            {
                get { return (bool)this[m_table.IsProtectedColumn]; }
                set { this[m_table.IsProtectedColumn] = value; }
            }

            public Guid ZoneId
            {
                get { return (Guid)this[m_table.ZoneIdColumn]; }
                set { this[m_table.ZoneIdColumn] = value; }
            }

            public bool IsZoneIdNull()
            {
                return IsNull(m_table.ZoneIdColumn);
            }

            public Guid LotId
            {
                get { return (Guid)this[m_table.LotIdColumn]; }
                set { this[m_table.LotIdColumn] = value; }
            }

            public bool IsLotIdNull()
            {
                return IsNull(m_table.LotIdColumn);
            }

            public Guid PermitCategoryId
            {
                get { return (Guid)this[m_table.PermitCategoryIdColumn]; }
                set { this[m_table.PermitCategoryIdColumn] = value; }
            }

            public bool IsPermitCategoryIdNull()
            {
                return IsNull(m_table.PermitCategoryIdColumn);
            }

            public short InventoryIndex
            {
                get { return (short)this[m_table.InventoryIndexColumn]; }
                set { this[m_table.InventoryIndexColumn] = value; }
            }

            public int TimeSpanParked
            {
                get { return (int)this[m_table.TimeSpanParkedColumn]; }
                set { this[m_table.TimeSpanParkedColumn] = value; }
            }

            public int ProcessedFlag
            {
                get { return (int)this[m_table.ProcessedFlagColumn]; }
                set { this[m_table.ProcessedFlagColumn] = value; }
            }

            public string AttributesXml
            {
                get { return (string)this[m_table.AttributesXmlColumn]; }
                set { this[m_table.AttributesXmlColumn] = value; }
            }

            public bool IsAttributesXmlNull()
            {
                return IsNull(m_table.AttributesXmlColumn);
            }

            public byte[] LprImage
            {
                get { return (byte[])this[m_table.LprImageColumn]; }
                set { this[m_table.LprImageColumn] = value; }
            }

            public byte[] ContextImage
            {
                get { return (byte[])this[m_table.ContextImageColumn]; }
                set { this[m_table.ContextImageColumn] = value; }
            }

            public byte[] OverviewOrTireImage
            {
                get { return (byte[])this[m_table.OverviewOrTireImageColumn]; }
                set { this[m_table.OverviewOrTireImageColumn] = value; }
            }

            public byte[] LprThumbnailImage
            {
                get { return (byte[])this[m_table.LprThumbnailImageColumn]; }
                set { this[m_table.LprThumbnailImageColumn] = value; }
            }

            public bool IsLprThumbnailImageNull()
            {
                return IsNull(m_table.LprThumbnailImageColumn);
            }

            public byte[] ContextThumbnailImage
            {
                get { return (byte[])this[m_table.ContextThumbnailImageColumn]; }
                set { this[m_table.ContextThumbnailImageColumn] = value; }
            }

            public bool IsContextThumbnailImageNull()
            {
                return IsNull(m_table.ContextThumbnailImageColumn);
            }

            public byte[] OverviewOrTireThumbnailImage
            {
                get { return (byte[])this[m_table.OverviewOrTireThumbnailImageColumn]; }
                set { this[m_table.OverviewOrTireThumbnailImageColumn] = value; }
            }

            public bool IsOverviewOrTireThumbnailImageNull()
            {
                return IsNull(m_table.OverviewOrTireThumbnailImageColumn);
            }
        }

        public class HitsDataTable : TypedTable<HitsRow>
        {
            public HitsDataTable()
                : base("Hits")
            {
                HitIdColumn = AddColumn("HitId", typeof(Guid));
                HitTypeColumn = AddColumn("HitType", typeof(int));
                UserActionTypeColumn = AddColumn("UserActionType", typeof(int));
                TimestampUtcColumn = AddColumn("TimestampUtc", typeof(DateTime));
                TimestampImportedColumn = AddColumn("TimestampImported", typeof(DateTime));
                TimestampUtcImportedColumn = AddColumn("TimestampUtcImported", typeof(DateTime));
                LprRuleIdColumn = AddColumn("LprRuleId", typeof(Guid));
                RejectReasonColumn = AddColumn("RejectReason", typeof(string));
                IsProtectedColumn = AddColumn("IsProtected", typeof(bool));
                ProtectionExpirationUtcColumn = AddColumn("ProtectionExpirationUtc", typeof(DateTime));
                ProcessedFlagColumn = AddColumn("ProcessedFlag", typeof(int));
                AttributesXmlColumn = AddColumn("AttributesXml", typeof(string));
                Read1IdColumn = AddColumn("Read1Id", typeof(Guid));
                Read1PlateColumn = AddColumn("Read1Plate", typeof(string));
                Read1PlateStateColumn = AddColumn("Read1PlateState", typeof(string));
                Read1TimestampUtcColumn = AddColumn("Read1TimestampUtc", typeof(DateTime));
                Read1XColumn = AddColumn("Read1X", typeof(double));
                Read1YColumn = AddColumn("Read1Y", typeof(double));
                Read1CivicNumberColumn = AddColumn("Read1CivicNumber", typeof(int));
                Read1StreetColumn = AddColumn("Read1Street", typeof(string));
                Read1PatrollerIdColumn = AddColumn("Read1PatrollerId", typeof(Guid));
                Read1UnitIdColumn = AddColumn("Read1UnitId", typeof(Guid));
                Read1UserIdColumn = AddColumn("Read1UserId", typeof(Guid));
                Read1LprCameraDeviceIdColumn = AddColumn("Read1LprCameraDeviceId", typeof(Guid));
                Read1IsManualReadColumn = AddColumn("Read1IsManualRead", typeof(bool));
                Read1IsEditedReadColumn = AddColumn("Read1IsEditedRead", typeof(bool));
                Read1ZoneIdColumn = AddColumn("Read1ZoneId", typeof(Guid));
                Read1LotIdColumn = AddColumn("Read1LotId", typeof(Guid));
                Read1PermitCategoryIdColumn = AddColumn("Read1PermitCategoryId", typeof(Guid));
                Read1AttributesXmlColumn = AddColumn("Read1AttributesXml", typeof(string));
                Read1LprImageColumn = AddColumn("Read1LprImage", typeof(byte[]));
                Read1ContextImageColumn = AddColumn("Read1ContextImage", typeof(byte[]));
                Read1OverviewOrTireImageColumn = AddColumn("Read1OverviewOrTireImage", typeof(byte[]));
                Read1LprThumbnailImageColumn = AddColumn("Read1LprThumbnailImage", typeof(byte[]));
                Read1ContextThumbnailImageColumn = AddColumn("Read1ContextThumbnailImage", typeof(byte[]));
                Read1OverviewOrTireThumbnailImageColumn = AddColumn("Read1OverviewOrTireThumbnailImage", typeof(byte[]));
                Read2IdColumn = AddColumn("Read2Id", typeof(Guid));
                Read2PlateColumn = AddColumn("Read2Plate", typeof(string));
                Read2PlateStateColumn = AddColumn("Read2PlateState", typeof(string));
                Read2TimestampUtcColumn = AddColumn("Read2TimestampUtc", typeof(DateTime));
                Read2XColumn = AddColumn("Read2X", typeof(double));
                Read2YColumn = AddColumn("Read2Y", typeof(double));
                Read2CivicNumberColumn = AddColumn("Read2CivicNumber", typeof(int));
                Read2StreetColumn = AddColumn("Read2Street", typeof(string));
                Read2PatrollerIdColumn = AddColumn("Read2PatrollerId", typeof(Guid));
                Read2UnitIdColumn = AddColumn("Read2UnitId", typeof(Guid));
                Read2UserIdColumn = AddColumn("Read2UserId", typeof(Guid));
                Read2LprCameraDeviceIdColumn = AddColumn("Read2LprCameraDeviceId", typeof(Guid));
                Read2IsManualReadColumn = AddColumn("Read2IsManualRead", typeof(bool));
                Read2IsEditedReadColumn = AddColumn("Read2IsEditedRead", typeof(bool));
                Read2ZoneIdColumn = AddColumn("Read2ZoneId", typeof(Guid));
                Read2LotIdColumn = AddColumn("Read2LotId", typeof(Guid));
                Read2PermitCategoryIdColumn = AddColumn("Read2PermitCategoryId", typeof(Guid));
                Read2AttributesXmlColumn = AddColumn("Read2AttributesXml", typeof(string));
                Read2LprImageColumn = AddColumn("Read2LprImage", typeof(byte[]));
                Read2ContextImageColumn = AddColumn("Read2ContextImage", typeof(byte[]));
                Read2OverviewOrTireImageColumn = AddColumn("Read2OverviewOrTireImage", typeof(byte[]));
                Read2LprThumbnailImageColumn = AddColumn("Read2LprThumbnailImage", typeof(byte[]));
                Read2ContextThumbnailImageColumn = AddColumn("Read2ContextThumbnailImage", typeof(byte[]));
                Read2OverviewOrTireThumbnailImageColumn = AddColumn("Read2OverviewOrTireThumbnailImage", typeof(byte[]));
            }

            public DataColumn HitIdColumn { get; }

            public DataColumn HitTypeColumn { get; }

            public DataColumn UserActionTypeColumn { get; }

            public DataColumn TimestampUtcColumn { get; }

            public DataColumn TimestampImportedColumn { get; }

            public DataColumn TimestampUtcImportedColumn { get; }

            public DataColumn LprRuleIdColumn { get; }

            public DataColumn RejectReasonColumn { get; }

            public DataColumn IsProtectedColumn { get; }

            public DataColumn ProtectionExpirationUtcColumn { get; }

            public DataColumn ProcessedFlagColumn { get; }

            public DataColumn AttributesXmlColumn { get; }

            public DataColumn Read1IdColumn { get; }

            public DataColumn Read1PlateColumn { get; }

            public DataColumn Read1PlateStateColumn { get; }

            public DataColumn Read1TimestampUtcColumn { get; }

            public DataColumn Read1XColumn { get; }

            public DataColumn Read1YColumn { get; }

            public DataColumn Read1CivicNumberColumn { get; }

            public DataColumn Read1StreetColumn { get; }

            public DataColumn Read1PatrollerIdColumn { get; }

            public DataColumn Read1UnitIdColumn { get; }

            public DataColumn Read1UserIdColumn { get; }

            public DataColumn Read1LprCameraDeviceIdColumn { get; }

            public DataColumn Read1IsManualReadColumn { get; }

            public DataColumn Read1IsEditedReadColumn { get; }

            public DataColumn Read1ZoneIdColumn { get; }

            public DataColumn Read1LotIdColumn { get; }

            public DataColumn Read1PermitCategoryIdColumn { get; }

            public DataColumn Read1AttributesXmlColumn { get; }

            public DataColumn Read1LprImageColumn { get; }

            public DataColumn Read1ContextImageColumn { get; }

            public DataColumn Read1OverviewOrTireImageColumn { get; }

            public DataColumn Read1LprThumbnailImageColumn { get; }

            public DataColumn Read1ContextThumbnailImageColumn { get; }

            public DataColumn Read1OverviewOrTireThumbnailImageColumn { get; }

            public DataColumn Read2IdColumn { get; }

            public DataColumn Read2PlateColumn { get; }

            public DataColumn Read2PlateStateColumn { get; }

            public DataColumn Read2TimestampUtcColumn { get; }

            public DataColumn Read2XColumn { get; }

            public DataColumn Read2YColumn { get; }

            public DataColumn Read2CivicNumberColumn { get; }

            public DataColumn Read2StreetColumn { get; }

            public DataColumn Read2PatrollerIdColumn { get; }

            public DataColumn Read2UnitIdColumn { get; }

            public DataColumn Read2UserIdColumn { get; }

            public DataColumn Read2LprCameraDeviceIdColumn { get; }

            public DataColumn Read2IsManualReadColumn { get; }

            public DataColumn Read2IsEditedReadColumn { get; }

            public DataColumn Read2ZoneIdColumn { get; }

            public DataColumn Read2LotIdColumn { get; }

            public DataColumn Read2PermitCategoryIdColumn { get; }

            public DataColumn Read2AttributesXmlColumn { get; }

            public DataColumn Read2LprImageColumn { get; }

            public DataColumn Read2ContextImageColumn { get; }

            public DataColumn Read2OverviewOrTireImageColumn { get; }

            public DataColumn Read2LprThumbnailImageColumn { get; }

            public DataColumn Read2ContextThumbnailImageColumn { get; }

            public DataColumn Read2OverviewOrTireThumbnailImageColumn { get; }

            public HitsRow NewHitsRow()
            {
                return (HitsRow)NewRow();
            }

            public void AddHitsRow(HitsRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new HitsRow(builder);
            }
        }

        public class HitsRow : DataRow
        {
            readonly HitsDataTable m_table;

            internal HitsRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (HitsDataTable)Table;
            }

            public Guid HitId
            {
                get { return (Guid)this[m_table.HitIdColumn]; }
                set { this[m_table.HitIdColumn] = value; }
            }

            public int HitType
            {
                get { return (int)this[m_table.HitTypeColumn]; }
                set { this[m_table.HitTypeColumn] = value; }
            }

            public int UserActionType
            {
                get { return (int)this[m_table.UserActionTypeColumn]; }
                set { this[m_table.UserActionTypeColumn] = value; }
            }

            public DateTime TimestampUtc
            {
                get { return (DateTime)this[m_table.TimestampUtcColumn]; }
                set { this[m_table.TimestampUtcColumn] = value; }
            }

            public DateTime TimestampImported
            {
                get { return (DateTime)this[m_table.TimestampImportedColumn]; }
                set { this[m_table.TimestampImportedColumn] = value; }
            }

            public DateTime TimestampUtcImported
            {
                get { return (DateTime)this[m_table.TimestampUtcImportedColumn]; }
                set { this[m_table.TimestampUtcImportedColumn] = value; }
            }

            public Guid LprRuleId
            {
                get { return (Guid)this[m_table.LprRuleIdColumn]; }
                set { this[m_table.LprRuleIdColumn] = value; }
            }

            public bool IsLprRuleIdNull()
            {
                return IsNull(m_table.LprRuleIdColumn);
            }

            public string RejectReason
            {
                get { return (string)this[m_table.RejectReasonColumn]; }
                set { this[m_table.RejectReasonColumn] = value; }
            }

            public bool IsRejectReasonNull()
            {
                return IsNull(m_table.RejectReasonColumn);
            }

            public bool IsProtected
            {
                get { return (bool)this[m_table.IsProtectedColumn]; }
                set { this[m_table.IsProtectedColumn] = value; }
            }

            public int ProcessedFlag
            {
                get { return (int)this[m_table.ProcessedFlagColumn]; }
                set { this[m_table.ProcessedFlagColumn] = value; }
            }

            public string AttributesXml
            {
                get { return (string)this[m_table.AttributesXmlColumn]; }
                set { this[m_table.AttributesXmlColumn] = value; }
            }

            public bool IsAttributesXmlNull()
            {
                return IsNull(m_table.AttributesXmlColumn);
            }

            public Guid Read1Id
            {
                get { return (Guid)this[m_table.Read1IdColumn]; }
                set { this[m_table.Read1IdColumn] = value; }
            }

            public bool IsRead1IdNull()
            {
                return IsNull(m_table.Read1IdColumn);
            }

            public string Read1Plate
            {
                get { return (string)this[m_table.Read1PlateColumn]; }
                set { this[m_table.Read1PlateColumn] = value; }
            }

            public bool IsRead1PlateNull()
            {
                return IsNull(m_table.Read1PlateColumn);
            }

            public string Read1PlateState
            {
                get { return (string)this[m_table.Read1PlateStateColumn]; }
                set { this[m_table.Read1PlateStateColumn] = value; }
            }

            public bool IsRead1PlateStateNull()
            {
                return IsNull(m_table.Read1PlateStateColumn);
            }

            public DateTime Read1TimestampUtc
            {
                get { return (DateTime)this[m_table.Read1TimestampUtcColumn]; }
                set { this[m_table.Read1TimestampUtcColumn] = value; }
            }

            public bool IsRead1TimestampUtcNull()
            {
                return IsNull(m_table.Read1TimestampUtcColumn);
            }

            public double Read1X
            {
                get { return (double)this[m_table.Read1XColumn]; }
                set { this[m_table.Read1XColumn] = value; }
            }

            public bool IsRead1XNull()
            {
                return IsNull(m_table.Read1XColumn);
            }

            public double Read1Y
            {
                get { return (double)this[m_table.Read1YColumn]; }
                set { this[m_table.Read1YColumn] = value; }
            }

            public bool IsRead1YNull()
            {
                return IsNull(m_table.Read1YColumn);
            }

            public int Read1CivicNumber
            {
                get { return (int)this[m_table.Read1CivicNumberColumn]; }
                set { this[m_table.Read1CivicNumberColumn] = value; }
            }

            public bool IsRead1CivicNumberNull()
            {
                return IsNull(m_table.Read1CivicNumberColumn);
            }

            public string Read1Street
            {
                get { return (string)this[m_table.Read1StreetColumn]; }
                set { this[m_table.Read1StreetColumn] = value; }
            }

            public bool IsRead1StreetNull()
            {
                return IsNull(m_table.Read1StreetColumn);
            }

            public Guid Read1PatrollerId
            {
                get { return (Guid)this[m_table.Read1PatrollerIdColumn]; }
                set { this[m_table.Read1PatrollerIdColumn] = value; }
            }

            public bool IsRead1PatrollerIdNull()
            {
                return IsNull(m_table.Read1PatrollerIdColumn);
            }

            public Guid Read1UnitId
            {
                get { return (Guid)this[m_table.Read1UnitIdColumn]; }
                set { this[m_table.Read1UnitIdColumn] = value; }
            }

            public bool IsRead1UnitIdNull()
            {
                return IsNull(m_table.Read1UnitIdColumn);
            }

            public Guid Read1UserId
            {
                get { return (Guid)this[m_table.Read1UserIdColumn]; }
                set { this[m_table.Read1UserIdColumn] = value; }
            }

            public bool IsRead1UserIdNull()
            {
                return IsNull(m_table.Read1UserIdColumn);
            }

            public Guid Read1LprCameraDeviceId
            {
                get { return (Guid)this[m_table.Read1LprCameraDeviceIdColumn]; }
                set { this[m_table.Read1LprCameraDeviceIdColumn] = value; }
            }

            public bool IsRead1LprCameraDeviceIdNull()
            {
                return IsNull(m_table.Read1LprCameraDeviceIdColumn);
            }

            public bool Read1IsManualRead
            {
                get { return (bool)this[m_table.Read1IsManualReadColumn]; }
                set { this[m_table.Read1IsManualReadColumn] = value; }
            }

            public bool IsRead1IsManualReadNull()
            {
                return IsNull(m_table.Read1IsManualReadColumn);
            }

            public bool Read1IsEditedRead
            {
                get { return (bool)this[m_table.Read1IsEditedReadColumn]; }
                set { this[m_table.Read1IsEditedReadColumn] = value; }
            }

            public bool IsRead1IsEditedReadNull()
            {
                return IsNull(m_table.Read1IsEditedReadColumn);
            }

            public Guid Read1ZoneId
            {
                get { return (Guid)this[m_table.Read1ZoneIdColumn]; }
                set { this[m_table.Read1ZoneIdColumn] = value; }
            }

            public bool IsRead1ZoneIdNull()
            {
                return IsNull(m_table.Read1ZoneIdColumn);
            }

            public Guid Read1LotId
            {
                get { return (Guid)this[m_table.Read1LotIdColumn]; }
                set { this[m_table.Read1LotIdColumn] = value; }
            }

            public bool IsRead1LotIdNull()
            {
                return IsNull(m_table.Read1LotIdColumn);
            }

            public Guid Read1PermitCategoryId
            {
                get { return (Guid)this[m_table.Read1PermitCategoryIdColumn]; }
                set { this[m_table.Read1PermitCategoryIdColumn] = value; }
            }

            public bool IsRead1PermitCategoryIdNull()
            {
                return IsNull(m_table.Read1PermitCategoryIdColumn);
            }

            public string Read1AttributesXml
            {
                get { return (string)this[m_table.Read1AttributesXmlColumn]; }
                set { this[m_table.Read1AttributesXmlColumn] = value; }
            }

            public bool IsRead1AttributesXmlNull()
            {
                return IsNull(m_table.Read1AttributesXmlColumn);
            }

            public byte[] Read1LprThumbnailImage
            {
                get { return (byte[])this[m_table.Read1LprThumbnailImageColumn]; }
                set { this[m_table.Read1LprThumbnailImageColumn] = value; }
            }

            public bool IsRead1LprThumbnailImageNull()
            {
                return IsNull(m_table.Read1LprThumbnailImageColumn);
            }

            public byte[] Read1ContextThumbnailImage
            {
                get { return (byte[])this[m_table.Read1ContextThumbnailImageColumn]; }
                set { this[m_table.Read1ContextThumbnailImageColumn] = value; }
            }

            public bool IsRead1ContextThumbnailImageNull()
            {
                return IsNull(m_table.Read1ContextThumbnailImageColumn);
            }

            public byte[] Read1OverviewOrTireThumbnailImage
            {
                get { return (byte[])this[m_table.Read1OverviewOrTireThumbnailImageColumn]; }
                set { this[m_table.Read1OverviewOrTireThumbnailImageColumn] = value; }
            }

            public bool IsRead1OverviewOrTireThumbnailImageNull()
            {
                return IsNull(m_table.Read1OverviewOrTireThumbnailImageColumn);
            }

            public Guid Read2Id
            {
                get { return (Guid)this[m_table.Read2IdColumn]; }
                set { this[m_table.Read2IdColumn] = value; }
            }

            public bool IsRead2IdNull()
            {
                return IsNull(m_table.Read2IdColumn);
            }

            public string Read2Plate
            {
                get { return (string)this[m_table.Read2PlateColumn]; }
                set { this[m_table.Read2PlateColumn] = value; }
            }

            public bool IsRead2PlateNull()
            {
                return IsNull(m_table.Read2PlateColumn);
            }

            public string Read2PlateState
            {
                get { return (string)this[m_table.Read2PlateStateColumn]; }
                set { this[m_table.Read2PlateStateColumn] = value; }
            }

            public bool IsRead2PlateStateNull()
            {
                return IsNull(m_table.Read2PlateStateColumn);
            }

            public DateTime Read2TimestampUtc
            {
                get { return (DateTime)this[m_table.Read2TimestampUtcColumn]; }
                set { this[m_table.Read2TimestampUtcColumn] = value; }
            }

            public bool IsRead2TimestampUtcNull()
            {
                return IsNull(m_table.Read2TimestampUtcColumn);
            }

            public double Read2X
            {
                get { return (double)this[m_table.Read2XColumn]; }
                set { this[m_table.Read2XColumn] = value; }
            }

            public bool IsRead2XNull()
            {
                return IsNull(m_table.Read2XColumn);
            }

            public double Read2Y
            {
                get { return (double)this[m_table.Read2YColumn]; }
                set { this[m_table.Read2YColumn] = value; }
            }

            public bool IsRead2YNull()
            {
                return IsNull(m_table.Read2YColumn);
            }

            public int Read2CivicNumber
            {
                get { return (int)this[m_table.Read2CivicNumberColumn]; }
                set { this[m_table.Read2CivicNumberColumn] = value; }
            }

            public bool IsRead2CivicNumberNull()
            {
                return IsNull(m_table.Read2CivicNumberColumn);
            }

            public string Read2Street
            {
                get { return (string)this[m_table.Read2StreetColumn]; }
                set { this[m_table.Read2StreetColumn] = value; }
            }

            public bool IsRead2StreetNull()
            {
                return IsNull(m_table.Read2StreetColumn);
            }

            public Guid Read2PatrollerId
            {
                get { return (Guid)this[m_table.Read2PatrollerIdColumn]; }
                set { this[m_table.Read2PatrollerIdColumn] = value; }
            }

            public bool IsRead2PatrollerIdNull()
            {
                return IsNull(m_table.Read2PatrollerIdColumn);
            }

            public Guid Read2UnitId
            {
                get { return (Guid)this[m_table.Read2UnitIdColumn]; }
                set { this[m_table.Read2UnitIdColumn] = value; }
            }

            public bool IsRead2UnitIdNull()
            {
                return IsNull(m_table.Read2UnitIdColumn);
            }

            public Guid Read2UserId
            {
                get { return (Guid)this[m_table.Read2UserIdColumn]; }
                set { this[m_table.Read2UserIdColumn] = value; }
            }

            public bool IsRead2UserIdNull()
            {
                return IsNull(m_table.Read2UserIdColumn);
            }

            public Guid Read2LprCameraDeviceId
            {
                get { return (Guid)this[m_table.Read2LprCameraDeviceIdColumn]; }
                set { this[m_table.Read2LprCameraDeviceIdColumn] = value; }
            }

            public bool IsRead2LprCameraDeviceIdNull()
            {
                return IsNull(m_table.Read2LprCameraDeviceIdColumn);
            }

            public bool Read2IsManualRead
            {
                get { return (bool)this[m_table.Read2IsManualReadColumn]; }
                set { this[m_table.Read2IsManualReadColumn] = value; }
            }

            public bool IsRead2IsManualReadNull()
            {
                return IsNull(m_table.Read2IsManualReadColumn);
            }

            public bool Read2IsEditedRead
            {
                get { return (bool)this[m_table.Read2IsEditedReadColumn]; }
                set { this[m_table.Read2IsEditedReadColumn] = value; }
            }

            public bool IsRead2IsEditedReadNull()
            {
                return IsNull(m_table.Read2IsEditedReadColumn);
            }

            public Guid Read2ZoneId
            {
                get { return (Guid)this[m_table.Read2ZoneIdColumn]; }
                set { this[m_table.Read2ZoneIdColumn] = value; }
            }

            public bool IsRead2ZoneIdNull()
            {
                return IsNull(m_table.Read2ZoneIdColumn);
            }

            public Guid Read2LotId
            {
                get { return (Guid)this[m_table.Read2LotIdColumn]; }
                set { this[m_table.Read2LotIdColumn] = value; }
            }

            public bool IsRead2LotIdNull()
            {
                return IsNull(m_table.Read2LotIdColumn);
            }

            public Guid Read2PermitCategoryId
            {
                get { return (Guid)this[m_table.Read2PermitCategoryIdColumn]; }
                set { this[m_table.Read2PermitCategoryIdColumn] = value; }
            }

            public bool IsRead2PermitCategoryIdNull()
            {
                return IsNull(m_table.Read2PermitCategoryIdColumn);
            }

            public string Read2AttributesXml
            {
                get { return (string)this[m_table.Read2AttributesXmlColumn]; }
                set { this[m_table.Read2AttributesXmlColumn] = value; }
            }

            public bool IsRead2AttributesXmlNull()
            {
                return IsNull(m_table.Read2AttributesXmlColumn);
            }

            public byte[] Read2LprThumbnailImage
            {
                get { return (byte[])this[m_table.Read2LprThumbnailImageColumn]; }
                set { this[m_table.Read2LprThumbnailImageColumn] = value; }
            }

            public bool IsRead2LprThumbnailImageNull()
            {
                return IsNull(m_table.Read2LprThumbnailImageColumn);
            }

            public byte[] Read2ContextThumbnailImage
            {
                get { return (byte[])this[m_table.Read2ContextThumbnailImageColumn]; }
                set { this[m_table.Read2ContextThumbnailImageColumn] = value; }
            }

            public bool IsRead2ContextThumbnailImageNull()
            {
                return IsNull(m_table.Read2ContextThumbnailImageColumn);
            }

            public byte[] Read2OverviewOrTireThumbnailImage
            {
                get { return (byte[])this[m_table.Read2OverviewOrTireThumbnailImageColumn]; }
                set { this[m_table.Read2OverviewOrTireThumbnailImageColumn] = value; }
            }

            public bool IsRead2OverviewOrTireThumbnailImageNull()
            {
                return IsNull(m_table.Read2OverviewOrTireThumbnailImageColumn);
            }
        }

        public class PatrollerPositionsDataTable : TypedTable<PatrollerPositionsRow>
        {
            public PatrollerPositionsDataTable()
                : base("PatrollerPositions")
            {
                PatrollerIdColumn = AddColumn("PatrollerId", typeof(Guid));
                TimestampUtcColumn = AddColumn("TimestampUtc", typeof(DateTime));
                XColumn = AddColumn("X", typeof(double));
                YColumn = AddColumn("Y", typeof(double));
            }

            public DataColumn PatrollerIdColumn { get; }

            public DataColumn TimestampUtcColumn { get; }

            public DataColumn XColumn { get; }

            public DataColumn YColumn { get; }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PatrollerPositionsRow(builder);
            }
        }

        public class PatrollerPositionsRow : DataRow
        {
            readonly PatrollerPositionsDataTable m_table;

            internal PatrollerPositionsRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (PatrollerPositionsDataTable)Table;
            }

            public Guid PatrollerId
            {
                get { return (Guid)this[m_table.PatrollerIdColumn]; }
                set { this[m_table.PatrollerIdColumn] = value; }
            }

            public bool IsPatrollerIdNull()
            {
                return IsNull(m_table.PatrollerIdColumn);
            }

            public DateTime TimestampUtc
            {
                get { return (DateTime)this[m_table.TimestampUtcColumn]; }
                set { this[m_table.TimestampUtcColumn] = value; }
            }

            public double X
            {
                get { return (double)this[m_table.XColumn]; }
                set { this[m_table.XColumn] = value; }
            }

            public bool IsXNull()
            {
                return IsNull(m_table.XColumn);
            }

            public double Y
            {
                get { return (double)this[m_table.YColumn]; }
                set { this[m_table.YColumn] = value; }
            }

            public bool IsYNull()
            {
                return IsNull(m_table.YColumn);
            }
        }

        public class LoginRecorderPerPatrollerReportDataTable : TypedTable<LoginRecorderPerPatrollerReportRow>
        {
            public LoginRecorderPerPatrollerReportDataTable()
                : base("LoginRecorderPerPatrollerReport")
            {
                PatrollerIdColumn = AddColumn("PatrollerId", typeof(Guid));
                DateColumn = AddColumn("Date", typeof(DateTime));
                UserIdColumn = AddColumn("UserId", typeof(Guid));
                LoginColumn = AddColumn("Login", typeof(DateTime));
                LogoutColumn = AddColumn("Logout", typeof(DateTime));
            }

            public DataColumn PatrollerIdColumn { get; }

            public DataColumn DateColumn { get; }

            public DataColumn UserIdColumn { get; }

            public DataColumn LoginColumn { get; }

            public DataColumn LogoutColumn { get; }

            public LoginRecorderPerPatrollerReportRow NewLoginRecorderPerPatrollerReportRow()
            {
                return (LoginRecorderPerPatrollerReportRow)NewRow();
            }

            public void AddLoginRecorderPerPatrollerReportRow(LoginRecorderPerPatrollerReportRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LoginRecorderPerPatrollerReportRow(builder);
            }
        }

        public class LoginRecorderPerPatrollerReportRow : DataRow
        {
            readonly LoginRecorderPerPatrollerReportDataTable m_table;

            internal LoginRecorderPerPatrollerReportRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (LoginRecorderPerPatrollerReportDataTable)Table;
            }

            public Guid PatrollerId
            {
                get { return (Guid)this[m_table.PatrollerIdColumn]; }
                set { this[m_table.PatrollerIdColumn] = value; }
            }

            public bool IsPatrollerIdNull()
            {
                return IsNull(m_table.PatrollerIdColumn);
            }

            public DateTime Date
            {
                get { return (DateTime)this[m_table.DateColumn]; }
                set { this[m_table.DateColumn] = value; }
            }

            public Guid UserId
            {
                get { return (Guid)this[m_table.UserIdColumn]; }
                set { this[m_table.UserIdColumn] = value; }
            }

            public bool IsUserIdNull()
            {
                return IsNull(m_table.UserIdColumn);
            }

            public DateTime Login
            {
                get { return (DateTime)this[m_table.LoginColumn]; }
                set { this[m_table.LoginColumn] = value; }
            }
        }

        public class ReadsHitsStatsPerRuleDataTable : TypedTable<ReadsHitsStatsPerRuleRow>
        {
            public ReadsHitsStatsPerRuleDataTable()
                : base("ReadsHitsStatsPerRule")
            {
                RuleIdColumn = AddColumn("RuleId", typeof(Guid));
                NbReadsColumn = AddColumn("NbReads", typeof(int));
                NbHitsColumn = AddColumn("NbHits", typeof(int));
                NbHitsEnforcedColumn = AddColumn("NbHitsEnforced", typeof(int));
                NbHitsNotEnforcedColumn = AddColumn("NbHitsNotEnforced", typeof(int));
                NbHitsRejectedColumn = AddColumn("NbHitsRejected", typeof(int));
            }

            public DataColumn RuleIdColumn { get; }

            public DataColumn NbReadsColumn { get; }

            public DataColumn NbHitsColumn { get; }

            public DataColumn NbHitsEnforcedColumn { get; }

            public DataColumn NbHitsNotEnforcedColumn { get; }

            public DataColumn NbHitsRejectedColumn { get; }

            public ReadsHitsStatsPerRuleRow NewReadsHitsStatsPerRuleRow()
            {
                return (ReadsHitsStatsPerRuleRow)NewRow();
            }

            public void AddReadsHitsStatsPerRuleRow(ReadsHitsStatsPerRuleRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ReadsHitsStatsPerRuleRow(builder);
            }
        }

        public class ReadsHitsStatsPerRuleRow : DataRow
        {
            readonly ReadsHitsStatsPerRuleDataTable m_table;

            internal ReadsHitsStatsPerRuleRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (ReadsHitsStatsPerRuleDataTable)Table;
            }

            public Guid RuleId
            {
                get { return (Guid)this[m_table.RuleIdColumn]; }
                set { this[m_table.RuleIdColumn] = value; }
            }

            public int NbReads
            {
                get { return (int)this[m_table.NbReadsColumn]; }
                set { this[m_table.NbReadsColumn] = value; }
            }

            public int NbHits
            {
                get { return (int)this[m_table.NbHitsColumn]; }
                set { this[m_table.NbHitsColumn] = value; }
            }

            public int NbHitsEnforced
            {
                get { return (int)this[m_table.NbHitsEnforcedColumn]; }
                set { this[m_table.NbHitsEnforcedColumn] = value; }
            }

            public int NbHitsNotEnforced
            {
                get { return (int)this[m_table.NbHitsNotEnforcedColumn]; }
                set { this[m_table.NbHitsNotEnforcedColumn] = value; }
            }

            public int NbHitsRejected
            {
                get { return (int)this[m_table.NbHitsRejectedColumn]; }
                set { this[m_table.NbHitsRejectedColumn] = value; }
            }
        }

        public class StatisticsDataTable : TypedTable<StatisticsRow>
        {
            public StatisticsDataTable()
                : base("Statistics")
            {
                CountColumn = AddColumn("Count", typeof(int));
            }

            public DataColumn CountColumn { get; }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new StatisticsRow(builder);
            }
        }

        public class StatisticsRow : DataRow
        {
            readonly StatisticsDataTable m_table;

            internal StatisticsRow(DataRowBuilder builder)
                : base(builder)
            {
                m_table = (StatisticsDataTable)Table;
            }

            public int Count
            {
                get { return (int)this[m_table.CountColumn]; }
                set { this[m_table.CountColumn] = value; }
            }
        }
    }
}
