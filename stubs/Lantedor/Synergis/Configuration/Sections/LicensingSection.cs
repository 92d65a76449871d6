// Stand-in for the framework's application settings (the framework assembly is not here): when the configuration tool
// warns about the licence and the maintenance agreement (<ApplicationSettings><Licensing .../></ApplicationSettings>
// in the program's configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.Sections
{
    [ConfigurationClass(DefaultName = "Licensing")]
    public class LicensingSection
    {
        /// <summary>
        /// How many days before the licence expires the warning shows.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 14)]
        public int LicenseExpirationThreshold { get; set; }

        /// <summary>
        /// How many days before the maintenance agreement expires the warning shows.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 30)]
        public int SmaExpirationThreshold { get; set; }

        /// <summary>
        /// The days before the agreement's end past which its warning is not shown.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 180)]
        public int IgnoreSmaExpirationThreshold { get; set; }

        /// <summary>
        /// Whether the licence's own agreement number stands in when the server does not give one.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool SmaFallbackOnLicense { get; set; }

        [ConfigurationProperty(DefaultValue = true)]
        public bool ShowNotifications { get; set; }
    }
}
