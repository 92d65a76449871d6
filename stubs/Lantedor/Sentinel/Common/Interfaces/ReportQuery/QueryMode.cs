// Stand-in for the SDK's query contract (the framework assembly is not here): how a report runs its query.
namespace Lantedor.Sentinel.Common.Interfaces.ReportQuery
{
    public enum QueryMode
    {
        Normal,
        Preview
    }
}
