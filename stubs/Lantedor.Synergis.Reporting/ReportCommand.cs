// Stand-in for the reporting framework (the framework assembly is not here): a command of a report on its selected rows;
// the report's page shows it with its icon and text, asks whether it can run and runs it.
using System;
using System.Collections.Generic;
using System.Data;

namespace Lantedor.Synergis.Reporting
{
    public class ReportCommand
    {
        public ReportCommand(ReportBase report, object icon, string text)
        {
            Report = report;
            Icon = icon;
            Text = text;
        }

        public event EventHandler<ReportCommandCanExecuteEventArgs> EvaluateCanExecute;

        public event EventHandler<ReportCommandExecutedEventArgs> Executed;

        public ReportBase Report { get; }

        /// <summary>
        /// The image shown for the command (an image source in the WPF client).
        /// </summary>
        public object Icon { get; }

        public string Text { get; }

        public bool CanExecute(IList<DataRow> selectedRows)
        {
            var e = new ReportCommandCanExecuteEventArgs(selectedRows);
            EvaluateCanExecute?.Invoke(this, e);
            return e.CanExecute;
        }

        public void Execute(IList<DataRow> selectedRows)
        {
            if (CanExecute(selectedRows))
            {
                Executed?.Invoke(this, new ReportCommandExecutedEventArgs(selectedRows));
            }
        }
    }
}
