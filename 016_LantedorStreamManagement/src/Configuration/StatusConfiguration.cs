using Lantedor.Configuration;

namespace Lantedor.StreamManagement.Configuration
{
    /// <summary>
    /// The stream status general settings
    /// </summary>
    [ConfigurationClass(DefaultName = "statusConfiguration")]
    public class StatusConfiguration
    {
        /// <summary>
        /// Gets the stream status settings loaded from the general settings section
        /// </summary>
        public static StatusConfiguration Instance { get; private set; }

        /// <summary>
        /// Gets or sets a boolean to control if the non-personal information about the machine are being logged/shown
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool ShowMachineInfo { get; set; }

        static StatusConfiguration()
        {
            Instance = GlobalConfigurationManager.GetConfigurationSection<StatusConfiguration>("GeneralSettings");
        }
    }
}
