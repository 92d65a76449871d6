// Stand-in for the reporting framework (the framework assembly is not here): asks whether a report command can run on the selected rows.
using System;
using System.Collections.Generic;
using System.Data;

namespace Lantedor.Synergis.Reporting
{
    public class ReportCommandCanExecuteEventArgs : EventArgs
    {
        public ReportCommandCanExecuteEventArgs(IList<DataRow> selectedRows)
        {
            SelectedRows = selectedRows ?? new List<DataRow>();
        }

        public IList<DataRow> SelectedRows { get; }

        public bool CanExecute { get; set; }
    }
}
