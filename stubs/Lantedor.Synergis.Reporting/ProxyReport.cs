// Stand-in for the reporting framework (the framework assembly is not here): a report answered by the directory. Execute
// makes the report's query (CreateReportQuery); the derived report fills it and starts it with the proxy's report manager,
// keeping the id it returns (Cookie). What the query answers under that id is merged (MergeQueryResult), and its end ends
// the report (OnProxyReportQueryCompleted), both after Run has returned.
using System;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Reporting
{
    public abstract class ProxyReport : ReportBase
    {
        IReportManager m_reportManager;

        public ReportQueryBase ReportQuery { get; private set; }

        /// <summary>
        /// The id of the running query, as the report manager returned it.
        /// </summary>
        public int Cookie { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(5);

        /// <summary>
        /// How many results the user asks for at most.
        /// </summary>
        public int MaximumResultCount { get; set; } = 10000;

        /// <summary>
        /// How many results a query may answer at most.
        /// </summary>
        public int CriticalMaximumResultCount { get; set; } = 100000;

        public QueryMode QueryMode { get; set; }

        /// <summary>
        /// The user the query runs as, or Guid.Empty for the logged-on user.
        /// </summary>
        public Guid UserToImpersonate { get; set; }

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_reportManager = Proxy.ReportManager;
            m_reportManager.ReportQueryResultReceived += OnProxyReportQueryResultReceived;
            m_reportManager.ReportQueryCompleted += OnReportQueryCompleted;
        }

        /// <summary>
        /// Makes the report's query for the filters set.
        /// </summary>
        public override void Execute()
        {
            ReportQuery = (ReportQueryBase)CreateReportQuery();
            ReportQuery.QueryMode = QueryMode;
            ReportQuery.GetOnlyTotalCount = IsReportCountOnly;
            ReportQuery.UserToImpersonate = UserToImpersonate;
        }

        public override void Cancel()
        {
            Proxy.ReportManager.CancelQuery(Cookie);
            base.Cancel();
        }

        /// <summary>
        /// The field of this name that any report of the directory has: the time of the event, ids (hidden), flags and names.
        /// </summary>
        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                return null;
            }
            if (fieldName == "EventTimestamp")
            {
                var timestamp = new Field(fieldName, typeof(DateTime), true, 1821);
                timestamp.DisplayValueConverter = timestamp.PrintValueConverter = new UtcTimeToStringConverter(workspace, fieldName);
                return timestamp;
            }
            if (fieldName.EndsWith("Guid", StringComparison.Ordinal) || fieldName.EndsWith("Id", StringComparison.Ordinal))
            {
                return new Field(fieldName, typeof(Guid), false);
            }
            if (fieldName.StartsWith("Is", StringComparison.Ordinal) && fieldName.Length > 2 && char.IsUpper(fieldName[2]))
            {
                var flag = new Field(fieldName, typeof(bool), true);
                flag.DisplayValueConverter = flag.PrintValueConverter = new BooleanToTextConverter(fieldName);
                return flag;
            }
            return new Field(fieldName, typeof(string), true);
        }

        public override IField CreateField(string fieldName)
        {
            return BuildField(Workspace, fieldName);
        }

        protected abstract IQuery CreateReportQuery();

        protected abstract void MergeQueryResult(ReportQueryResultReceivedEventArgs e);

        /// <summary>
        /// Whether a message of the report manager is about the report's query.
        /// </summary>
        protected virtual bool VerifyCookie(int cookie)
        {
            return IsRunning && cookie == Cookie;
        }

        /// <summary>
        /// Ends the report when its query has ended, with the error it ended with.
        /// </summary>
        protected virtual void OnProxyReportQueryCompleted(object sender, ReportQueryCompletedEventArgs e)
        {
            if (!e.Successful)
            {
                ThrowError(new ReportQueryError(e.ErrorSeverity, e.Error, e.Exception?.Message ?? string.Empty, e.SubResults));
                if (e.Error == ReportError.TimeOut)
                {
                    OnTimeout();
                }
            }
            OnCompleted(new ReportCompletedEventArg(e));
        }

        /// <summary>
        /// The time range of a time filter, in UTC, in the user's time zone.
        /// </summary>
        protected Lantedor.DataRange<DateTime> FlattenTime(DateTimeCriteria criteria)
        {
            return DateTimeCriteria.FlattenTime(Proxy, criteria);
        }

        void OnProxyReportQueryResultReceived(object sender, ReportQueryResultReceivedEventArgs e)
        {
            lock (m_syncRoot)
            {
                if (VerifyCookie(e.MessageId))
                {
                    MergeQueryResult(e);
                }
            }
        }

        void OnReportQueryCompleted(object sender, ReportQueryCompletedEventArgs e)
        {
            lock (m_syncRoot)
            {
                if (VerifyCookie(e.MessageId))
                {
                    OnProxyReportQueryCompleted(sender, e);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_reportManager != null)
            {
                m_reportManager.ReportQueryResultReceived -= OnProxyReportQueryResultReceived;
                m_reportManager.ReportQueryCompleted -= OnReportQueryCompleted;
            }
            base.Dispose(disposing);
        }
    }
}
