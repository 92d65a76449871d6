/*
 * Renames the typed login recorder table's columns to the field names the report uses: Date to
 * EventTimestamp, UserId to UserGuid, Login to LoginTime and Logout to LogoutTime.
 */
namespace Lantedor.Synergis.Reporting.AutoVu
{
    using System;
    using System.Data;
    using Lantedor.Sentinel.Common.DataSet;

    public class LoginsPerPatrollerReportResult : AutoVuReportResult
    {
        protected override void RenameColumn(DataTable dataTable, DataColumn dataColumn)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable));
            }

            var typedTable = dataTable as AutoVuDataSet.LoginRecorderPerPatrollerReportDataTable;

            // Other tables keep the base naming. Typed-table columns matching none of the four
            // checks keep their names, with no call to the base.
            if (typedTable == null)
            {
                base.RenameColumn(dataTable, dataColumn);
                return;
            }

            var columnName = dataColumn.ColumnName;

            if (columnName == typedTable.DateColumn.ColumnName)
            {
                dataColumn.ColumnName = "EventTimestamp";
                return;
            }

            if (columnName == typedTable.UserIdColumn.ColumnName)
            {
                dataColumn.ColumnName = "UserGuid";
                return;
            }

            if (columnName == typedTable.LoginColumn.ColumnName)
            {
                dataColumn.ColumnName = "LoginTime";
                return;
            }

            if (columnName == typedTable.LogoutColumn.ColumnName)
            {
                dataColumn.ColumnName = "LogoutTime";
            }
        }
    }
}
