// Stand-in for the reporting framework (the framework assembly is not here): an error a report's query ended with.
using System.Collections.Generic;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Reporting
{
    public class ReportQueryError
    {
        public ReportQueryError(Severity severity, ReportError error, string message, IEnumerable<SubReportQueryResult> subResults)
        {
            Severity = severity;
            Error = error;
            Message = message;
            SubResults = new List<SubReportQueryResult>(subResults ?? new SubReportQueryResult[0]);
        }

        public Severity Severity { get; }

        public ReportError Error { get; }

        public string Message { get; }

        public IList<SubReportQueryResult> SubResults { get; }
    }
}
