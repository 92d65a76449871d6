// Stand-in for the SDK's entity queries (the framework assembly is not here): the credentials assigned to no cardholder.
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class CredentialRootEntitiesPageQuery : RootEntitiesPageQuery
    {
        public CredentialRootEntitiesPageQuery()
        {
            EntityTypes.Add(EntityType.Credential);
        }

        protected override IEnumerable<EntityType> HolderTypes => new[] { EntityType.Cardholder };
    }
}
