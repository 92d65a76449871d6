// Stand-in for the directory server's client entities (the directory server is not rebuilt here): answers the members
// of a user (IBOUser) from a User entity of the in-process directory. The entity's attributes passwordExpiration (days,
// 0 or none for never) and passwordLastModified (UTC) give the password's expiry; the user's privileges are those
// SecurityManagerTarget finds; the password is the directory's (the data file's user and password). A user who is no
// administrator (administrator="false") sees the entities of the partitions he is a member of.
using System;
using System.Linq;
using System.Net;
using System.Security;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.DirectoryServer
{
    public sealed class UserTarget : DirectoryEntityTarget
    {
        readonly DirectoryClient m_client;

        public UserTarget(DirectoryClient client, DirectoryEntity entity)
            : base(client, entity)
        {
            m_client = client;
        }

        public TimeSpan GetTimespanBeforePasswordExpires()
        {
            int days = (int?)Entity.Element.Attribute("passwordExpiration") ?? 0;
            if (days <= 0)
            {
                return TimeSpan.MaxValue;
            }
            DateTime lastModified = ((DateTime?)Entity.Element.Attribute("passwordLastModified") ?? DateTime.MinValue).ToUniversalTime();
            return lastModified.AddDays(days) - DateTime.UtcNow;
        }

        public bool IsGranted(Privilege privilege)
        {
            return new SecurityManagerTarget(m_client).IsPrivilegeGranted(privilege.Id, Entity.Guid, Guid.Empty);
        }

        public bool HasAccess(Guid entity)
        {
            return !string.Equals(Entity["administrator"], "false", StringComparison.OrdinalIgnoreCase)
                || m_client.Directory.Entities.Any(e => ParseType(e.Type) == EntityType.Partition && e.Members.Contains(Entity.Guid) && e.Members.Contains(entity));
        }

        public bool ChangePassword(SecureString oldPassword, SecureString newPassword)
        {
            if (!m_client.Directory.ChangePassword(Entity.Name, new NetworkCredential(string.Empty, oldPassword ?? new SecureString()).Password,
                new NetworkCredential(string.Empty, newPassword ?? new SecureString()).Password))
            {
                return false;
            }
            Entity.Element.SetAttributeValue("passwordLastModified", DateTime.UtcNow);
            OnChanged(ValidFlags.EntityProperties);
            return true;
        }
    }
}
