// Stand-in for the directory client's helper assembly (not available here): the privileges the access levels on
// entities require.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.Proxy.Privileges
{
    public static class SecurityManager
    {
        /// <summary>
        /// The id of the privilege an access level on the entity requires (the EntityTypeAccess attribute of its type), or
        /// Guid.Empty.
        /// </summary>
        public static Guid GetPrivilegeId(IBOEntity entity, EntityAccessLevel accessLevel)
        {
            foreach (EntityTypeAccessAttribute attribute in entity.Type.GetFieldAttributes<EntityTypeAccessAttribute>())
            {
                if (attribute.AccessLevel == accessLevel)
                {
                    return attribute.RequiredPrivilege;
                }
            }
            return Guid.Empty;
        }
    }
}
