// Stand-in for the directory client's security contract (the framework assembly is not here): the access the
// logged-on user has on entities.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface ISecurityManager
    {
        /// <summary>
        /// Whether the logged-on user has this access on the entity.
        /// </summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel accessLevel, Guid entity);

        /// <summary>
        /// Whether the logged-on user has this access on the entities of a type.
        /// </summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel accessLevel, EntityType entityType);

        /// <summary>
        /// Whether the logged-on user may send the action (privilege of its type, access to its recipients).
        /// </summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(RoutableAction action);

        /// <summary>
        /// Whether the logged-on user holds the privilege of the action type.
        /// </summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(ActionType actionType);

        /// <summary>
        /// Whether the logged-on user may send an action of the type to the recipient.
        /// </summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(Guid recipient, ActionType actionType);

        /// <summary>
        /// Whether the logged-on user sees the action type (it is not hidden from the user).
        /// </summary>
        bool IsActionDisplayed(ActionType actionType);

        /// <summary>
        /// Whether the logged-on user sees the entities of the type (the type is licensed and not hidden from the user).
        /// </summary>
        bool IsEntityTypeDisplayed(EntityType entityType);

        /// <summary>
        /// Whether the user holds the privilege on the entity (through the partitions the entity belongs to).
        /// </summary>
        bool IsPrivilegeGranted(Privilege privilege, Guid user, Guid entity);

        /// <summary>
        /// Whether the logged on user sees the events of the type.
        /// </summary>
        bool IsEventDisplayed(EventType eventType);

        /// <summary>
        /// The partitions among the given ones on which the logged on user has the privilege.
        /// </summary>
        System.Collections.Generic.IList<Guid> GetAcceptedPartitions(System.Collections.Generic.IEnumerable<Guid> partitions, Privilege privilege);

        /// <summary>
        /// Whether the logged-on user holds the privilege.
        /// </summary>
        bool IsPrivilegeGranted(Privilege privilege);

        /// <summary>
        /// Whether the user holds the privilege (by its id) on the entity.
        /// </summary>
        bool IsPrivilegeGranted(Guid privilege, Guid user, Guid entity);

        /// <summary>
        /// What the logged-on user's own rights say of the privilege (by its id).
        /// </summary>
        PrivilegeInfo GetPrivilegeInfo(Guid privilege);

        /// <summary>
        /// The partitions in which the logged-on user holds the privilege (by its id).
        /// </summary>
        System.Collections.Generic.ICollection<Guid> GetAllPartitions(Guid privilege);

        /// <summary>
        /// Whether the logged-on user has the access level on entities of the type.
        /// </summary>
        bool HasAccess(EntityAccessLevel accessLevel, EntityType entityType);

        /// <summary>
        /// Whether the logged-on user may run report queries of the type.
        /// </summary>
        bool AreAccessLevelsOnLoggedOnUserSufficient(ReportQueryType queryType);
    }
}
