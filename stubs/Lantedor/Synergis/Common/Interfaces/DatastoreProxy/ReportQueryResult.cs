// Stand-in for the directory client (the framework assembly is not here): everything a report query gave, as
// EndReportQuery returns it.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public class ReportQueryResult
    {
        public List<ReportQueryResultReceivedEventArgs> Results { get; } = new List<ReportQueryResultReceivedEventArgs>();

        /// <summary>
        /// Why the query failed; null when it succeeded.
        /// </summary>
        public Exception Error { get; internal set; }
    }
}
