// Stand-in for the directory proxy's privilege helpers (the framework assembly is not here): privilege rules of the client.
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.Helpers
{
    /// <summary>
    /// Privilege rules of the client.
    /// </summary>
    public static class PrivilegeHelper
    {
        /// <summary>
        /// Tells whether the logged-on user may not move a privileged entity (user or user group) to a user group: an
        /// administrator is moved only by an administrator, and the user needs the right to assign to the destination
        /// group and, when the entity leaves a group, to unassign from it.
        /// </summary>
        public static bool IsPrivilegedEntityMoveForbidden(IDatastoreProxy proxy, IBOPrivilegedEntity child, IBOUserGroup destination, IBOUserGroup source)
        {
            if (child.IsAdministrator && !proxy.IsAdministrator)
                return true;

            if (!proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Assign, destination.EntityGuid))
                return true;

            return source != null && !proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Unassign, source.EntityGuid);
        }

        /// <summary>
        /// Whether the user sees the events of the type: the system's own health events are shown to administrators
        /// only, every other event type to any user; nobody sees events when no user is logged on.
        /// </summary>
        public static bool IsDisplayed(IBOUser user, EventType eventType)
        {
            if (user == null)
            {
                return false;
            }
            bool isSystemEvent = eventType == EventType.System || eventType == EventType.SystemHealth;
            return !isSystemEvent || user.IsAdministrator;
        }
    }
}
