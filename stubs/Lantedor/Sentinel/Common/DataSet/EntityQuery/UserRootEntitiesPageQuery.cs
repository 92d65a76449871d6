// Stand-in for the SDK's entity queries (the framework assembly is not here): the users and user groups held by no user group.
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class UserRootEntitiesPageQuery : RootEntitiesPageQuery
    {
        public UserRootEntitiesPageQuery()
        {
            EntityTypes.Add(EntityType.UserGroup);
            EntityTypes.Add(EntityType.User);
        }

        protected override IEnumerable<EntityType> HolderTypes => new[] { EntityType.UserGroup };
    }
}
