// Stand-in for the reporting framework (the framework assembly is not here): the rows of a report and their footer. Each
// table a query answers is merged: its columns are renamed, the columns associated with them are added (names for ids...),
// and its rows are added to the report's rows; then the result is post-processed (footers...). The rows are shown through
// a sorted view, and converted for printing or export.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Reporting
{
    public abstract class ReportResultBase : IDisposable
    {
        protected bool m_isMergingRows;

        DataTableCollectionView m_dataView;
        DataTableCollectionView m_footerDataView;

        protected ReportResultBase()
        {
            Data = new DataTable("Data");
            FooterData = new DataTable("Footer");
            m_dataView = new DataTableCollectionView(Data);
            m_footerDataView = new DataTableCollectionView(FooterData);
        }

        public event EventHandler<ConversionStartedEventargs> ConversionStarted;

        public event EventHandler ConversionCompleted;

        public ReportBase Report { get; private set; }

        public DataTable Data { get; private set; }

        public DataTable FooterData { get; private set; }

        public ICollectionView DataView => m_dataView;

        public ICollectionView FooterDataView => m_footerDataView;

        public SortDescriptionCollection SortDescriptions => m_dataView.SortDescriptions;

        /// <summary>
        /// Whether the result is busy changing its rows (merging or post-processing them).
        /// </summary>
        public bool IsProcessingData { get; set; }

        protected internal virtual void Initialize(ReportBase report)
        {
            Report = report;
            InitializeDataTable();
        }

        /// <summary>
        /// Empties the result for a new run: no rows, no columns, an empty footer with its columns.
        /// </summary>
        public virtual void InitializeDataTable()
        {
            Data = new DataTable("Data");
            FooterData = new DataTable("Footer");
            InitializeFooterTable();
            m_dataView.SetTable(Data);
            m_footerDataView.SetTable(FooterData);
        }

        protected virtual void InitializeFooterTable()
        {
        }

        /// <summary>
        /// Merges a table that a query answered into the result.
        /// </summary>
        public virtual bool MergeResult(DataTable dt)
        {
            if (dt == null)
            {
                return false;
            }
            List<DataColumn> columns = dt.Columns.Cast<DataColumn>().ToList();
            foreach (DataColumn column in columns)
            {
                RenameColumn(dt, column);
            }
            foreach (DataColumn column in columns.Where(c => dt.Columns.Contains(c.ColumnName)))
            {
                MergeAssociatedColumns(dt, column);
            }
            foreach (DataColumn column in dt.Columns)
            {
                if (!Data.Columns.Contains(column.ColumnName))
                {
                    Data.Columns.Add(column.ColumnName, column.DataType);
                }
            }
            MergeRows(dt);
            PostProcess();
            return true;
        }

        protected virtual void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
        }

        /// <summary>
        /// Adds the columns associated with a column; true when it added some.
        /// </summary>
        protected virtual bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            return false;
        }

        protected virtual void MergeRows(DataTable dt)
        {
            try
            {
                m_isMergingRows = true;
                foreach (DataRow row in dt.Rows)
                {
                    DataRow added = Data.NewRow();
                    foreach (DataColumn column in dt.Columns)
                    {
                        added[column.ColumnName] = row[column];
                    }
                    Data.Rows.Add(added);
                }
            }
            finally
            {
                m_isMergingRows = false;
                InvalidateDataView();
            }
        }

        /// <summary>
        /// Runs after each merge and when the report has ended.
        /// </summary>
        public virtual void PostProcess()
        {
        }

        protected DataColumn InsertColumn(DataTable dataTable, string columnName, Type type)
        {
            return Lantedor.Synergis.Windows.Data.Report.ReportMergingMethods.InsertColumn(dataTable, columnName, type);
        }

        protected void InvalidateDataView()
        {
            m_dataView.Refresh();
        }

        public virtual void ApplySorting()
        {
            m_dataView.Refresh();
        }

        public void RemoveRows(IEnumerable<DataRow> rows)
        {
            foreach (DataRow row in rows.ToList())
            {
                row.Delete();
            }
            Data.AcceptChanges();
            InvalidateDataView();
        }

        /// <summary>
        /// The rows to print, with the report's fields of these names, converted for printing.
        /// </summary>
        public virtual DataTable ConvertForPrinting(IList<string> fields, ReportPrintSettings settings)
        {
            return Convert(Data.Rows.Cast<DataRow>().ToList(), fields, settings);
        }

        /// <summary>
        /// The rows of a table, with the report's visible fields, converted for printing.
        /// </summary>
        public virtual DataTable ConvertForPrinting(DataTable data, ReportPrintSettings settings)
        {
            return Convert(data.Rows.Cast<DataRow>().ToList(), Report.Fields.Where(f => f.IsVisible).Select(f => f.Name).ToList(), settings);
        }

        DataTable Convert(IList<DataRow> source, IList<string> fieldNames, ReportPrintSettings settings)
        {
            List<IField> fields = fieldNames.Select(n => Report.Fields[n]).Where(f => f != null && Data.Columns.Contains(f.Name)).ToList();
            var converted = new DataTable("Print");
            foreach (IField field in fields)
            {
                converted.Columns.Add(field.Name, (field as Field)?.PrintedType ?? typeof(object));
            }
            OnConversionStarted(source.Count);
            bool success = true;
            try
            {
                int buffer = Math.Max(1, settings.ConversionBuffer);
                for (int start = 0; start < source.Count; start += buffer)
                {
                    List<RowConversion> rows = source.Skip(start).Take(buffer).Select(r => new RowConversion(r, fields, settings)).ToList();
                    ConvertRowsForPrinting(rows, settings);
                    foreach (RowConversion row in rows)
                    {
                        converted.Rows.Add(fields.Select(f => row[f.Name].ConvertedValue ?? DBNull.Value).ToArray());
                    }
                }
            }
            catch
            {
                success = false;
                throw;
            }
            finally
            {
                OnConversionCompleted(converted, FooterData, success);
            }
            return converted;
        }

        protected virtual void ConvertRowsForPrinting(IList<RowConversion> rows, ReportPrintSettings settings)
        {
        }

        protected virtual void OnConversionStarted(int totalRows)
        {
            ConversionStarted?.Invoke(this, new ConversionStartedEventargs());
        }

        protected virtual void OnConversionCompleted(DataTable datatable, DataTable footer, bool success)
        {
            ConversionCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Data = null;
                FooterData = null;
            }
        }

        /// <summary>
        /// A row being converted for printing: the printed value of each of its fields.
        /// </summary>
        public class RowConversion
        {
            readonly Dictionary<string, RowValueConversion> m_values = new Dictionary<string, RowValueConversion>();

            public RowConversion(DataRow row, IEnumerable<IField> fields, ReportPrintSettings settings)
            {
                Row = row;
                foreach (IField field in fields)
                {
                    object value = row[field.Name];
                    IValueConverter converter = (field as Field)?.PrintValueConverter;
                    object printed = value is DBNull ? null
                        : converter is FieldConverter fieldConverter ? fieldConverter.ConvertForPrinting(value, row, new FieldConversionSettings())
                        : converter != null ? converter.Convert(value, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)
                        : value;
                    m_values[field.Name] = new RowValueConversion(value) { ConvertedValue = printed };
                }
            }

            public DataRow Row { get; }

            public RowValueConversion this[string columnName] => m_values.TryGetValue(columnName, out RowValueConversion value) ? value : null;
        }

        /// <summary>
        /// A value of a row being converted for printing, and what is printed for it.
        /// </summary>
        public class RowValueConversion
        {
            public RowValueConversion(object value)
            {
                Value = value;
            }

            public object Value { get; }

            public object ConvertedValue { get; set; }
        }
    }
}
