// Stand-in for the SDK's entity queries (the framework assembly is not here): the top of the roles' tree: the roles (of
// some external system types when given, read from a role's attribute "subType") and the entities held by no role.
using System.Collections.Generic;
using System.Globalization;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class RoleRootEntitiesPageQuery : RootEntitiesPageQuery
    {
        public RoleRootEntitiesPageQuery()
        {
            RoleTypes = new List<ExternalSystemType>();
        }

        /// <summary>
        /// The external system types of the roles found; none means every role.
        /// </summary>
        public List<ExternalSystemType> RoleTypes { get; }

        protected override IEnumerable<EntityType> HolderTypes => new[] { EntityType.Role };

        protected override bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            if (RoleTypes.Count > 0 && GetEntityType(entity) == EntityType.Role
                && !(byte.TryParse(entity["subType"], NumberStyles.Integer, CultureInfo.InvariantCulture, out byte subType) && RoleTypes.Contains((ExternalSystemType)subType)))
            {
                return false;
            }
            return base.IsInScope(directory, entity);
        }
    }
}
