// Stand-in for the directory client's user settings (the framework assembly is not here): how a user sees times.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class UserSpecificConfigData
    {
        /// <summary>
        /// Whether times are shown in the time zone of the device that recorded them.
        /// </summary>
        public bool UseDeviceTimezones { get; set; }

        /// <summary>
        /// The id of the time zone times are shown in; empty for this machine's.
        /// </summary>
        public string UseSpecificTimezone { get; set; } = string.Empty;

        /// <summary>
        /// Whether times are followed by their time zone's abbreviation.
        /// </summary>
        public bool UseTimezoneAbbreviations { get; set; }
    }
}
