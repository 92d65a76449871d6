// Stand-in for the directory client's report queries (the framework assembly is not here): results of a report query.
using System.Data;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class ReportQueryResultReceivedEventArgs : System.EventArgs
    {
        public ReportQueryResultReceivedEventArgs(int messageId, DataSet result)
        {
            MessageId = messageId;
            Result = result;
        }

        public int MessageId { get; }

        public DataSet Result { get; }
    }
}
