// Stand-in for the SDK's query contract (the framework assembly is not here): a query that the server runs for a report or
// a search.
namespace Lantedor.Sentinel.Common.Interfaces.ReportQuery
{
    public interface IQuery
    {
    }
}
