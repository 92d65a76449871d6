// Stand-in for the reporting framework (the framework assembly is not here): the result of a report answered by the
// directory. The columns associated with a result column are added by the merging methods registered for its name (see
// ReportMergingMethods), else, for a column of ids named <X>Guid, by a column <X>Name with the names of the entities.
using System;
using System.Data;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Report;

namespace Lantedor.Synergis.Reporting
{
    public abstract class ProxyReportResult : ReportResultBase
    {
        const string GuidSuffix = "Guid";

        public IDatastoreProxy Proxy => Report?.Proxy;

        protected override bool MergeAssociatedColumns(DataTable dataTable, DataColumn dataColumn)
        {
            if (ReportMergingMethods.Merge(Proxy, Report, dataTable, dataColumn))
            {
                return true;
            }
            string name = dataColumn.ColumnName;
            if (dataColumn.DataType != typeof(Guid) || !name.EndsWith(GuidSuffix, StringComparison.Ordinal) || name.Length == GuidSuffix.Length || Proxy == null)
            {
                return false;
            }
            string nameColumn = name.Substring(0, name.Length - GuidSuffix.Length) + "Name";
            if (dataTable.Columns.Contains(nameColumn))
            {
                return false;
            }
            DataColumn names = InsertColumn(dataTable, nameColumn, typeof(string));
            foreach (DataRow row in dataTable.Rows)
            {
                if (row[dataColumn] is Guid guid)
                {
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entity != null)
                    {
                        row[names] = entity.Name;
                    }
                }
            }
            return true;
        }
    }
}
