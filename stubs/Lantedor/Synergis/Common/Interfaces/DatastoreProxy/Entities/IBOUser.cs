// Stand-in for the directory client's user entity (the framework assembly is not here): the logged-on user's settings.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOUser : IBOPrivilegedEntity
    {
        /// <summary>
        /// The time zone the user chose to see times in; null for the time zone of this machine.
        /// </summary>
        TimeZoneInfo SelectedTimeZone { get; }

        /// <summary>
        /// Whether the user's report queries take their times in the time zones of the devices.
        /// </summary>
        bool QueryUsingDeviceTimeZones { get; }

        /// <summary>The user's layouts (UserLayouts XML), among them the private tasks.</summary>
        string XmlLayouts { get; set; }

        /// <summary>The user's settings (User XML).</summary>
        string XmlData { get; set; }

        /// <summary>The partition the user last put an entity in.</summary>
        Guid LastSelectedPartition { get; set; }

        /// <summary>Whether the default options were imported for the user (once per user).</summary>
        bool IsOptionsAlreadyImported { get; set; }

        string FirstName { get; }

        /// <summary>
        /// Whether the user may see the entity: an administrator sees all, another user the entities of his partitions.
        /// </summary>
        bool HasAccess(Guid entity);

        /// <summary>
        /// The map (or the area whose map) the user sees first.
        /// </summary>
        Guid DefaultMapId { get; }

        string LastName { get; }

        /// <summary>The user's display settings (time zones).</summary>
        UserSpecificConfigData UserSpecificConfigData { get; }

        /// <summary>
        /// The email address of the recipient (empty when it has none).
        /// </summary>
        string EmailAddress { get; }

        /// <summary>
        /// The days a password lasts; 0 when it never expires.
        /// </summary>
        int PasswordExpiration { get; }

        /// <summary>
        /// How long the user may stay idle before the workspace logs him off; zero for ever.
        /// </summary>
        TimeSpan AutoLogOffDuration { get; }

        /// <summary>
        /// When the password was last changed (UTC).
        /// </summary>
        DateTime PasswordLastModified { get; }

        /// <summary>
        /// The time left before the password expires (negative once it has); TimeSpan.MaxValue when it never expires.
        /// </summary>
        TimeSpan GetTimespanBeforePasswordExpires();

        bool IsGranted(Lantedor.Synergis.Common.Enumerations.Privilege privilege);

        /// <summary>
        /// Changes the user's password; false when the old password is not the user's.
        /// </summary>
        bool ChangePassword(System.Security.SecureString oldPassword, System.Security.SecureString newPassword);
    }
}
