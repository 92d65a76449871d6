// Stand-in for the directory client (the framework assembly is not here): runs a report query as one asynchronous call
// over the report manager's events: its results are gathered under the query's id until its end.
using System;
using System.Threading;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public static class ReportManagerExtensions
    {
        /// <summary>
        /// How long a query may run before EndReportQuery gives up on it.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromMinutes(2);

        public static IAsyncResult BeginReportQuery(this IReportManager reportManager, IQuery query)
        {
            var asyncResult = new AsyncResult<ReportQueryResult>(null, null);
            var result = new ReportQueryResult();
            int id = -1;
            var started = new ManualResetEvent(false);
            EventHandler<ReportQueryResultReceivedEventArgs> onResult = null;
            EventHandler<ReportQueryCompletedEventArgs> onCompleted = null;
            onResult = (sender, e) =>
            {
                started.WaitOne();
                if (e.MessageId == id)
                {
                    lock (result)
                    {
                        result.Results.Add(e);
                    }
                }
            };
            onCompleted = (sender, e) =>
            {
                started.WaitOne();
                if (e.MessageId != id)
                {
                    return;
                }
                reportManager.ReportQueryResultReceived -= onResult;
                reportManager.ReportQueryCompleted -= onCompleted;
                result.Error = e.Exception;
                asyncResult.Complete(result);
            };
            reportManager.ReportQueryResultReceived += onResult;
            reportManager.ReportQueryCompleted += onCompleted;
            id = reportManager.BeginReportQuery(query, DefaultTimeout);
            started.Set();
            return asyncResult;
        }

        /// <summary>
        /// Waits for the query and gives its results; a query that failed or did not end in time throws.
        /// </summary>
        public static ReportQueryResult EndReportQuery(this IReportManager reportManager, IAsyncResult asyncResult)
        {
            var queryResult = (AsyncResult<ReportQueryResult>)asyncResult;
            if (!queryResult.AsyncWaitHandle.WaitOne(DefaultTimeout))
            {
                throw new TimeoutException("The report query did not end in time.");
            }
            ReportQueryResult result = queryResult.EndInvoke();
            if (result.Error != null)
            {
                throw result.Error;
            }
            return result;
        }
    }
}
