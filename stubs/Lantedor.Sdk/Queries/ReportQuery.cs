// Stand-in for the directory server's client API (not available here): a report query that runs against the in-process directory.
namespace Lantedor.Sdk.Queries
{
    public abstract class ReportQuery
    {
        public abstract QueryCompletedEventArgs Query();
    }
}
