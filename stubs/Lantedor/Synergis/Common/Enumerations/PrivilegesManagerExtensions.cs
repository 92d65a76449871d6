// Stand-in for the client workspace's privilege helpers (the host framework is not here): the privilege questions asked
// with a Privilege rather than its id.
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Privileges;

namespace Lantedor.Synergis.Common.Enumerations
{
    public static class PrivilegesManagerExtensions
    {
        /// <summary>
        /// The privilege an access level on an entity type requires; false (and Privilege.None) when none does.
        /// </summary>
        public static bool GetAccessLevelOnEntityType(this IPrivilegesManager manager, EntityAccessLevel accessLevel, EntityType entityType, out Privilege requiredPrivilege)
        {
            Guid privilegeId;
            bool found = manager.GetAccessLevelOnEntityType(accessLevel, entityType, out privilegeId);
            requiredPrivilege = PrivilegeExtensions.FromId(privilegeId);
            return found;
        }

        public static bool GetAccessLevelOnEntityType(this IPrivilegesManager manager, EntityAccessLevel accessLevel, EntityTypeData entityType, out Privilege requiredPrivilege)
        {
            return GetAccessLevelOnEntityType(manager, accessLevel, entityType.Type, out requiredPrivilege);
        }

        /// <summary>
        /// The partitions in which the user holds the privilege; false when there is none.
        /// </summary>
        public static bool GetPartitionsWithPrivilege(this IPrivilegesManager manager, Privilege privilege, out ICollection<Guid> partitions)
        {
            return manager.GetPartitionsWithPrivilege(privilege.Id, out partitions);
        }
    }
}
