/*
 * Search provider base whose BuildQuery returns a new instance of the given query type on each
 * call.
 */
using Lantedor.Sentinel.Common.DataSet.EntityQuery;

namespace Lantedor.Platform.Windows.Controls.Search.Providers
{
    public abstract class SearchProvider<TProvider> : SearchProviderBase
        where TProvider : EntityPageQuery, new()
    {
        protected override EntityPageQuery BuildQuery()
        {
            return new TProvider();
        }
    }
}
