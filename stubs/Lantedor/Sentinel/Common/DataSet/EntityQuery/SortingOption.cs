// Stand-in for the SDK's entity queries (the framework assembly is not here): how a query orders its results.
namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public enum SortingOption
    {
        None,
        Ascending,
        Descending,
        SortBy_RessourceName_Desc
    }
}
