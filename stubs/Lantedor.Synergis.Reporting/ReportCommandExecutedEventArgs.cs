// Stand-in for the reporting framework (the framework assembly is not here): a report command runs on the selected rows.
using System;
using System.Collections.Generic;
using System.Data;

namespace Lantedor.Synergis.Reporting
{
    public class ReportCommandExecutedEventArgs : EventArgs
    {
        public ReportCommandExecutedEventArgs(IList<DataRow> selectedRows)
        {
            SelectedRows = selectedRows ?? new List<DataRow>();
        }

        public IList<DataRow> SelectedRows { get; }
    }
}
