// Stand-in for the directory client (the directory server is not rebuilt here): answers the access of the logged-on
// user. The administrator has every access; another user has access to an entity in no partition, or in a partition
// the user is a member of; nobody has access while logged off. The privileges of a user are those its element lists
// (attribute privileges: Privilege names or privilege ids, comma separated), those it is denied are in deniedPrivileges,
// and a partition grants its member users, on its entities, the privileges its own element lists.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.DirectoryServer
{
    public sealed class SecurityManagerTarget
    {
        readonly DirectoryClient m_client;

        public SecurityManagerTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public bool AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel accessLevel, Guid entity)
        {
            if (!m_client.IsLoggedOn)
            {
                return false;
            }
            if (m_client.Proxy.IsAdministrator)
            {
                return true;
            }
            Guid user = m_client.CurrentUser?.Guid ?? Guid.Empty;
            var partitions = m_client.Directory.OfType(EntityType.Partition.ToString()).Where(p => p.Members.Contains(entity)).ToList();
            return m_client.Directory.Find(entity) != null && (partitions.Count == 0 || partitions.Any(p => p.Members.Contains(user)));
        }

        public bool AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel accessLevel, EntityType entityType)
        {
            return m_client.IsLoggedOn && (m_client.Proxy.IsAdministrator || m_client.Directory.OfType(entityType.ToString()).Any(e => AreAccessLevelsOnLoggedOnUserSufficient(accessLevel, e.Guid)));
        }

        public bool IsPrivilegeGranted(Privilege privilege)
        {
            return GetPrivilegeInfo(privilege.Id).IsGranted;
        }

        public bool IsPrivilegeGranted(Privilege privilege, Guid user, Guid entity)
        {
            return IsPrivilegeGranted(privilege.Id, user, entity);
        }

        public bool IsPrivilegeGranted(Guid privilege, Guid user, Guid entity)
        {
            if (!m_client.IsLoggedOn)
            {
                return false;
            }
            if (user == m_client.Proxy.CurrentUserGuid && m_client.Proxy.IsAdministrator)
            {
                return true;
            }
            DirectoryEntity userEntity = m_client.Directory.Find(user);
            return userEntity != null && (Lists(userEntity, "privileges", privilege)
                || Partitions().Any(p => p.Members.Contains(user) && p.Members.Contains(entity) && Lists(p, "privileges", privilege)));
        }

        public PrivilegeInfo GetPrivilegeInfo(Guid privilege)
        {
            if (!m_client.IsLoggedOn)
            {
                return new PrivilegeInfo(false, false);
            }
            if (m_client.Proxy.IsAdministrator)
            {
                return new PrivilegeInfo(true, false);
            }
            DirectoryEntity user = m_client.CurrentUser;
            bool granted = user != null && Lists(user, "privileges", privilege);
            return new PrivilegeInfo(granted, !granted && (user == null || !Lists(user, "deniedPrivileges", privilege)));
        }

        public ICollection<Guid> GetAllPartitions(Guid privilege)
        {
            if (!m_client.IsLoggedOn)
            {
                return new List<Guid>();
            }
            Guid user = m_client.Proxy.CurrentUserGuid;
            bool administrator = m_client.Proxy.IsAdministrator;
            return Partitions().Where(p => administrator || (p.Members.Contains(user) && Lists(p, "privileges", privilege))).Select(p => p.Guid).ToList();
        }

        public bool HasAccess(EntityAccessLevel accessLevel, EntityType entityType)
        {
            return AreAccessLevelsOnLoggedOnUserSufficient(accessLevel, entityType);
        }

        public bool AreAccessLevelsOnLoggedOnUserSufficient(ReportQueryType queryType)
        {
            DirectoryEntity user = m_client.CurrentUser;
            return m_client.IsLoggedOn && (m_client.Proxy.IsAdministrator || (user != null && Names(user, "privileges").Contains(queryType.ToString(), StringComparer.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Whether the logged-on user sees the entities of the type: a type the client shows, that the user's attribute
        /// "hiddenEntityTypes" does not name (an administrator sees them all).
        /// </summary>
        public bool IsEntityTypeDisplayed(EntityType entityType)
        {
            return m_client.IsLoggedOn && Lantedor.Sentinel.Common.Config.Define.GlobalTypes.GetEntityDefinition(entityType).IsDisplayed
                && (m_client.Proxy.IsAdministrator || !NamedByUser("hiddenEntityTypes", entityType.ToString()));
        }

        /// <summary>
        /// Whether the logged-on user sees the events of the type: those that the user's attribute "hiddenEvents" does
        /// not name (an administrator sees them all).
        /// </summary>
        public bool IsEventDisplayed(EventType eventType)
        {
            return m_client.IsLoggedOn && (m_client.Proxy.IsAdministrator || !NamedByUser("hiddenEvents", eventType.ToString()));
        }

        /// <summary>
        /// Whether the logged-on user sees the actions of the type: those that the user's attribute "hiddenActions" does
        /// not name (an administrator sees them all).
        /// </summary>
        public bool IsActionDisplayed(ActionType actionType)
        {
            return m_client.IsLoggedOn && (m_client.Proxy.IsAdministrator || !NamedByUser("hiddenActions", actionType.ToString()));
        }

        /// <summary>
        /// Whether the logged-on user may send actions of the type: an administrator may, another user when the user's
        /// "privileges" name the action type.
        /// </summary>
        public bool AreAccessLevelsOnLoggedOnUserSufficient(ActionType actionType)
        {
            return m_client.IsLoggedOn && (m_client.Proxy.IsAdministrator || NamedByUser("privileges", actionType.ToString()));
        }

        /// <summary>
        /// Whether the logged-on user may send an action of the type to the recipient (the recipient must be reachable too).
        /// </summary>
        public bool AreAccessLevelsOnLoggedOnUserSufficient(Guid recipient, ActionType actionType)
        {
            return AreAccessLevelsOnLoggedOnUserSufficient(actionType) && (recipient == Guid.Empty || AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, recipient));
        }

        /// <summary>
        /// Whether the logged-on user may send the action to all its recipients.
        /// </summary>
        public bool AreAccessLevelsOnLoggedOnUserSufficient(Lantedor.Synergis.Routables.Actions.RoutableAction action)
        {
            return action != null && action.AllRecipients.DefaultIfEmpty(Guid.Empty).All(recipient => AreAccessLevelsOnLoggedOnUserSufficient(recipient, action.ActionType));
        }

        /// <summary>
        /// The partitions among the given ones on which the logged-on user holds the privilege.
        /// </summary>
        public IList<Guid> GetAcceptedPartitions(IEnumerable<Guid> partitions, Privilege privilege)
        {
            ICollection<Guid> granted = GetAllPartitions(privilege.Id);
            return partitions.Where(partition => granted.Contains(partition)).ToList();
        }

        bool NamedByUser(string attribute, string name)
        {
            DirectoryEntity user = m_client.CurrentUser;
            return user != null && Names(user, attribute).Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        IEnumerable<DirectoryEntity> Partitions()
        {
            return m_client.Directory.OfType(EntityType.Partition.ToString());
        }

        /// <summary>
        /// Whether the attribute of the entity lists the privilege, by its id or by the name of a Privilege.
        /// </summary>
        static bool Lists(DirectoryEntity entity, string attribute, Guid privilege)
        {
            foreach (string name in Names(entity, attribute))
            {
                if ((Guid.TryParse(name, out Guid id) && id == privilege) || (Enum.TryParse(name, out Privilege named) && named.Id == privilege))
                {
                    return true;
                }
            }
            return false;
        }

        static IEnumerable<string> Names(DirectoryEntity entity, string attribute)
        {
            return (entity[attribute] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim());
        }
    }
}
