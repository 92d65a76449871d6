// Stand-in for the SDK's query helpers (the framework assembly is not here): the entity types a user may look for: the
// types the directory shows (see GlobalTypes) that the security manager displays to the user; an administrator sees
// every one of them.
using System.Linq;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Sentinel.Common.DataSet.Helper
{
    public static class EntityQueryHelper
    {
        public static EntityType[] GetVisibleEntityTypes(bool isAdministrator, ISecurityManager securityManager)
        {
            return GlobalTypes.ReferencableEntityTypes
                .Where(type => isAdministrator || securityManager == null || securityManager.IsEntityTypeDisplayed(type))
                .ToArray();
        }
    }
}
