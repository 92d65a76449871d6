// Stand-in for the client's report service (the host is not here): a report has been opened.
using System;

namespace Lantedor.Synergis.Reporting
{
    public class ReportCreatedEventArgs : EventArgs
    {
        public ReportCreatedEventArgs(ReportBase report)
        {
            Report = report;
        }

        public ReportBase Report { get; }
    }
}
