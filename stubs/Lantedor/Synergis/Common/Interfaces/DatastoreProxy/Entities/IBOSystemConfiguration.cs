// Stand-in for the directory client's system configuration entity (the framework assembly is not here): the
// system-wide settings, among them the custom events.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOSystemConfiguration : Lantedor.Sentinel.DSProxy.BO.TBOSystemConfig
    {
        IList<ICustomEvent> CustomEvents { get; }

        /// <summary>
        /// Returns the custom event whose id is <paramref name="eventId"/>, or null.
        /// </summary>
        ICustomEvent GetCustomEvent(int eventId);

        /// <summary>
        /// The custom fields defined on the system's entity types.
        /// </summary>
        IList<ICustomField> CustomFields { get; }

        /// <summary>
        /// The custom field with this id, or null.
        /// </summary>
        ICustomField GetCustomField(Guid customFieldGuid);

        /// <summary>
        /// The days before a password expires during which its user is asked to change it.
        /// </summary>
        int PasswordExpiryNotificationPeriod { get; }


        /// <summary>
        /// The licence of the system, or null when the system has none.
        /// </summary>
        Lantedor.Sentinel.Common.Interfaces.License.ITLicenseInfo License { get; }

        /// <summary>
        /// The categories an incident may be filed under.
        /// </summary>
        System.Collections.Generic.List<string> GetIncidentCategories();

        /// <summary>
        /// When the updater service last reached the update server, and the error it met.
        /// </summary>
        UpdaterServiceData UpdaterServiceData { get; }

        /// <summary>
        /// The largest size of an image that a custom field stores, in kilobytes.
        /// </summary>
        int MaxImageFileSizeInKB { get; }

        IEnumerable<CustomEntityTypeDescriptor> ListCustomEntityTypeDescriptors();

        /// <summary>
        /// Returns the custom entity type whose id is <paramref name="id"/>, or null.
        /// </summary>
        CustomEntityTypeDescriptor GetCustomEntityTypeDescriptor(Guid id);

        /// <summary>The system configuration elements of a kind.</summary>
        System.Collections.Generic.List<SystemConfigData> GetSystemConfigElements(Lantedor.Synergis.Common.Enumerations.SystemConfigurationType type);

        /// <summary>Adds an element of a kind, or replaces the one with the same owner and id.</summary>
        void AddOrUpdateSystemConfigElement(Lantedor.Synergis.Common.Enumerations.SystemConfigurationType type, System.Guid owner, System.Guid id, string data);

        /// <summary>The data of the system configuration element of a kind with an id, or null.</summary>
        string GetSystemConfigElement(Lantedor.Synergis.Common.Enumerations.SystemConfigurationType type, System.Guid id);

        /// <summary>
        /// The role that manages the maps (and serves their tiles).
        /// </summary>
        System.Guid MapManagerId { get; }

        /// <summary>
        /// The partitions at the top of the partition tree.
        /// </summary>
        System.Collections.Generic.List<System.Guid> RootPartitions { get; }

        /// <summary>
        /// The network the system's servers belong to unless placed elsewhere.
        /// </summary>
        System.Guid DefaultNetwork { get; }

        /// <summary>The network of this machine.</summary>
        System.Guid LocalNetwork { get; }

        /// <summary>Where the locators of the system listen.</summary>
        System.Collections.Generic.IEnumerable<System.Net.IPEndPoint> LocatorEndPoints { get; }

        /// <summary>
        /// The ids of the applications whose SDK certificates the system holds.
        /// </summary>
        System.Collections.Generic.ICollection<System.Guid> Certificates { get; }

        /// <summary>
        /// How many connections the application of a certificate has now.
        /// </summary>
        int GetCertificateUsage(System.Guid applicationId);

        /// <summary>
        /// How many of a licence item the system uses now; -1 when it does not count that item.
        /// </summary>
        int GetLicenseItemUsage(Lantedor.Platform.Interfaces.License.LicenseItem item);

        /// <summary>
        /// How many of a licence item the licence allows; -1 for no limit.
        /// </summary>
        int GetLicenseItemMaxUsage(Lantedor.Platform.Interfaces.License.LicenseItem item);
    }
}
