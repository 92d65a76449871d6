// Stand-in for the reporting framework (the framework assembly is not here): the methods that add the columns associated
// with a result column (a name for an id...), found by their MergeAssociatedColumns attribute on the types a report
// module hands in; the report results run them for each column of the data they merge.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Reporting;

namespace Lantedor.Synergis.Windows.Data.Report
{
    public static class ReportMergingMethods
    {
        public delegate void MergingMethod(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn);

        static readonly Dictionary<string, List<MergingMethod>> s_methods = new Dictionary<string, List<MergingMethod>>();

        /// <summary>
        /// Registers the merging methods of a type (its static methods with a MergeAssociatedColumns attribute).
        /// </summary>
        public static void Discover(Type type)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (MergeAssociatedColumnsAttribute attribute in method.GetCustomAttributes<MergeAssociatedColumnsAttribute>())
                {
                    var merging = (MergingMethod)Delegate.CreateDelegate(typeof(MergingMethod), method);
                    lock (s_methods)
                    {
                        if (!s_methods.TryGetValue(attribute.ColumnName, out List<MergingMethod> list))
                        {
                            s_methods.Add(attribute.ColumnName, list = new List<MergingMethod>());
                        }
                        if (!list.Any(m => m.Method == method))
                        {
                            list.Add(merging);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the merging methods registered for a column; false when there are none.
        /// </summary>
        public static bool Merge(IDatastoreProxy proxy, IReport report, DataTable dataTable, DataColumn dataColumn)
        {
            List<MergingMethod> methods;
            lock (s_methods)
            {
                if (!s_methods.TryGetValue(dataColumn.ColumnName, out methods))
                {
                    return false;
                }
                methods = methods.ToList();
            }
            foreach (MergingMethod method in methods)
            {
                method(proxy, report, dataTable, dataColumn);
            }
            return true;
        }

        /// <summary>
        /// The column of this name of a table, added (of this type) when the table has none.
        /// </summary>
        public static DataColumn InsertColumn(DataTable dataTable, string columnName, Type type)
        {
            return dataTable.Columns[columnName] ?? dataTable.Columns.Add(columnName, type);
        }
    }
}
