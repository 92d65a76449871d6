// Stand-in for the directory client's report queries (the framework assembly is not here): the results of a report query.
using System;
using System.Data;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class ReportQueryCompletedEventArgs : System.EventArgs
    {
        public ReportQueryCompletedEventArgs(DataSet data, Exception error)
        {
            Data = data;
            Exception = error;
            Error = error == null ? Lantedor.Synergis.Common.Enumerations.ReportError.None : Lantedor.Synergis.Common.Enumerations.ReportError.QueryFailed;
            ErrorSeverity = error == null ? Lantedor.Sentinel.Common.Config.Enumerations.Severity.Success : Lantedor.Sentinel.Common.Config.Enumerations.Severity.Critical;
        }

        /// <summary>
        /// How the report query with this id ended (the exception that ended it, if any).
        /// </summary>
        public ReportQueryCompletedEventArgs(int messageId, Lantedor.Synergis.Common.Enumerations.ReportError error, Lantedor.Sentinel.Common.Config.Enumerations.Severity errorSeverity, Exception exception)
        {
            MessageId = messageId;
            Error = error;
            ErrorSeverity = errorSeverity;
            Exception = exception;
        }

        public DataSet Data { get; }

        /// <summary>
        /// The exception that ended the query, or null.
        /// </summary>
        public Exception Exception { get; }

        public int MessageId { get; }

        public Lantedor.Synergis.Common.Enumerations.ReportError Error { get; }

        public Lantedor.Sentinel.Common.Config.Enumerations.Severity ErrorSeverity { get; }

        public bool Successful => Error == Lantedor.Synergis.Common.Enumerations.ReportError.None;

        /// <summary>
        /// How the parts of the query (the servers it ran on) ended.
        /// </summary>
        public System.Collections.Generic.List<SubReportQueryResult> SubResults { get; } = new System.Collections.Generic.List<SubReportQueryResult>();
    }
}
