// Stand-in for the SDK's query contract (the framework assembly is not here): a query that finds entities.
namespace Lantedor.Sentinel.Common.Interfaces
{
    public interface IEntityQuery : Lantedor.Sentinel.Common.Interfaces.ReportQuery.IQuery
    {
    }
}
