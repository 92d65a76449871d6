// Stand-in for the reporting framework (the framework assembly is not here): a report has ended, with how its query ended.
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Reporting
{
    public class ReportCompletedEventArg : EventArgs
    {
        public ReportCompletedEventArg(ReportQueryCompletedEventArgs queryCompleted)
        {
            QueryCompleted = queryCompleted;
        }

        public ReportQueryCompletedEventArgs QueryCompleted { get; }
    }
}
