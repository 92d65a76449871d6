// Stand-in for the reporting framework (the framework assembly is not here): marks a static method
// (proxy, report, table, column) that adds the columns associated with a result column of this name (see
// ReportMergingMethods).
using System;

namespace Lantedor.Synergis.Windows.Data.Report
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MergeAssociatedColumnsAttribute : Attribute
    {
        public MergeAssociatedColumnsAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; }
    }
}
