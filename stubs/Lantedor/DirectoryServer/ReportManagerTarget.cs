// Stand-in for the directory client (the directory server is not rebuilt here): answers the report manager's members.
// A query runs on a worker thread against the in-process directory (the report query's Execute); its results and then
// its end are raised under the id that BeginReportQuery returned, unless it was cancelled. A query the directory
// cannot answer, or that fails, ends unsuccessfully.
using System;
using System.Collections.Generic;
using System.Threading;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.DirectoryServer
{
    public sealed class ReportManagerTarget
    {
        readonly DirectoryClient m_client;
        readonly HashSet<int> m_cancelled = new HashSet<int>();
        int m_lastId;

        public ReportManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public event EventHandler<ReportQueryResultReceivedEventArgs> ReportQueryResultReceived;

        public event EventHandler<ReportQueryCompletedEventArgs> ReportQueryCompleted;

        public int BeginReportQuery(IQuery query, TimeSpan timeout)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            int id = Interlocked.Increment(ref m_lastId);
            ThreadPool.QueueUserWorkItem(_ => Run(id, query));
            return id;
        }

        public void CancelQuery(int messageId)
        {
            lock (m_cancelled)
            {
                m_cancelled.Add(messageId);
            }
        }

        void Run(int id, IQuery query)
        {
            object sender = m_client.Proxy.ReportManager;
            ReportQueryCompletedEventArgs completed;
            try
            {
                var reportQuery = query as ReportQueryBase;
                if (reportQuery == null)
                {
                    throw new NotSupportedException("The in-process directory answers only report queries.");
                }
                System.Data.DataSet result = reportQuery.Execute(m_client.Directory);
                if (!IsCancelled(id))
                {
                    ReportQueryResultReceived?.Invoke(sender, new ReportQueryResultReceivedEventArgs(id, result));
                }
                completed = new ReportQueryCompletedEventArgs(id, ReportError.None, Severity.Success, null);
            }
            catch (Exception ex)
            {
                completed = new ReportQueryCompletedEventArgs(id, ReportError.QueryFailed, Severity.Critical, ex);
            }
            if (!IsCancelled(id))
            {
                ReportQueryCompleted?.Invoke(sender, completed);
            }
        }

        bool IsCancelled(int id)
        {
            lock (m_cancelled)
            {
                return m_cancelled.Contains(id);
            }
        }
    }
}
