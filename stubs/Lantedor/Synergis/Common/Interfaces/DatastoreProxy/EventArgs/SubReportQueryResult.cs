// Stand-in for the directory client's report queries (the framework assembly is not here): how a part of a report query
// (a server it ran on) ended.
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class SubReportQueryResult
    {
        public SubReportQueryResult(ReportError error, Severity errorSeverity)
        {
            Error = error;
            ErrorSeverity = errorSeverity;
        }

        public ReportError Error { get; }

        public Severity ErrorSeverity { get; }
    }
}
