// Stand-in for the directory client (the framework assembly is not here; the directory server is not rebuilt): runs the
// report queries. A query is started under an id; its results and its end are told by the two events, under that id.
// The in-process directory answers it (see ReportManagerTarget).
using System;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface IReportManager
    {
        event EventHandler<ReportQueryResultReceivedEventArgs> ReportQueryResultReceived;

        event EventHandler<ReportQueryCompletedEventArgs> ReportQueryCompleted;

        int BeginReportQuery(IQuery query, TimeSpan timeout);

        void CancelQuery(int messageId);
    }
}
