// Stand-in for the client workspace's contract (the host framework is not here; the workspace implements it): the
// privileges of the logged-on user.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Privileges
{
    public interface IPrivilegesManager
    {
        bool HasPrivilege(Privilege privilege);

        bool HasPrivilege(Guid privilege);

        /// <summary>
        /// Whether the user may launch or configure actions of the type.
        /// </summary>
        bool HasPrivilege(ActionType actionType);

        /// <summary>
        /// Whether the user has the privilege on the entity (through its partitions).
        /// </summary>
        bool HasPrivilege(Guid entity, Privilege privilege);

        /// <summary>
        /// Whether the user has the access level on the entity.
        /// </summary>
        bool HasPrivilege(Guid entity, EntityAccessLevel accessLevel);

        /// <summary>
        /// Whether the user may create entities of the type.
        /// </summary>
        bool IsEntityCreationEnabled(EntityType entityType);

        /// <summary>The privilege an access level on an entity type requires; false when none does.</summary>
        bool GetAccessLevelOnEntityType(EntityAccessLevel accessLevel, EntityType entityType, out Guid requiredPrivilege);

        /// <summary>The partitions in which the user holds the privilege; false when there is none.</summary>
        bool GetPartitionsWithPrivilege(Guid privilege, out System.Collections.Generic.ICollection<Guid> partitions);
    }
}
