// Stand-in for the directory's report data set (the framework assembly is not here): the typed table of the events
// that the health and activity report queries fill (see Lantedor.Sentinel.Common.DataSet.ReportQuery, answered by the
// in-process directory).
using System;
using System.Data;

namespace Lantedor.Sentinel.Common.DataSet
{
    /// <summary>
    /// Holds one table, SynergisEvents, with source, event type and timestamp columns; overriding
    /// GetRowType and NewRowFromBuilder makes NewRow build SynergisEventsRow, so
    /// AddSynergisEventsRow can cast the new row and fill its typed properties.
    /// </summary>
    public class ReportDataSet : System.Data.DataSet
    {
        public ReportDataSet()
        {
            DataSetName = "ReportDataSet";
            Tables.Add(SynergisEvents = new SynergisEventsDataTable());
        }

        public SynergisEventsDataTable SynergisEvents { get; }

        public class SynergisEventsDataTable : DataTable
        {
            public SynergisEventsDataTable()
                : base("SynergisEvents")
            {
                Columns.Add("SourceGuid", typeof(Guid));
                Columns.Add("EventType", typeof(int));
                Columns.Add("EventTimestamp", typeof(DateTime));
            }

            public SynergisEventsRow AddSynergisEventsRow(Guid sourceGuid, int eventType, DateTime eventTimestamp)
            {
                var row = (SynergisEventsRow)NewRow();
                row.SourceGuid = sourceGuid;
                row.EventType = eventType;
                row.EventTimestamp = eventTimestamp;
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType()
            {
                return typeof(SynergisEventsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SynergisEventsRow(builder);
            }
        }

        public class SynergisEventsRow : DataRow
        {
            protected internal SynergisEventsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public Guid SourceGuid
            {
                get { return (Guid)this["SourceGuid"]; }
                set { this["SourceGuid"] = value; }
            }

            public int EventType
            {
                get { return (int)this["EventType"]; }
                set { this["EventType"] = value; }
            }

            /// <summary>
            /// UTC.
            /// </summary>
            public DateTime EventTimestamp
            {
                get { return (DateTime)this["EventTimestamp"]; }
                set { this["EventTimestamp"] = value; }
            }
        }
    }
}
