/*
 * Default page-query search provider. After the base setup, it sets the Running valid flag on the
 * query when any requested entity type supports running.
 */
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Search.Providers
{
    public sealed class DefaultSearchProvider : SearchProvider<EntityPageQuery>
    {
        protected override void InitializeQueryParameters(EntityPageQuery query)
        {
            base.InitializeQueryParameters(query);

            foreach (EntityType eEntityType in query.EntityTypes)
            {
                if (GlobalTypes.DoesSupportRunning(eEntityType))
                {
                    // The OR is idempotent, so several supporting types still set the flag only
                    // once.
                    query.ValidFlag |= ValidFlags.Running;
                }
            }
        }
    }
}
