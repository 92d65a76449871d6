// Stand-in for the SDK's entity type helpers (the framework assembly is not here): what the EntityType metadata says.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    public static class EntityTypeUtilities
    {
        /// <summary>
        /// The privilege an access level on the entity type requires (its EntityTypeAccess attribute), or Privilege.None.
        /// </summary>
        public static Privilege GetRequiredPrivilege(EntityType entityType, EntityAccessLevel accessLevel)
        {
            foreach (EntityTypeAccessAttribute attribute in entityType.GetFieldAttributes<EntityTypeAccessAttribute>())
            {
                if (attribute.AccessLevel == accessLevel)
                {
                    return PrivilegeExtensions.FromId(attribute.RequiredPrivilege);
                }
            }
            return Privilege.None;
        }
    }
}
