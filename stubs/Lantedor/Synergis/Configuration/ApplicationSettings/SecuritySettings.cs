// Stand-in for the framework's application settings (the framework assembly is not here): what the client does with
// plug-in code (<ApplicationSettings><Security .../></ApplicationSettings> in the program's configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    [ConfigurationClass(DefaultName = "Security")]
    public class SecuritySettings
    {
        /// <summary>
        /// What the client does with a tile plug-in that is not signed.
        /// </summary>
        [ConfigurationProperty(DefaultValue = SecurityAction.Prompt)]
        public SecurityAction TilePluginsSecurity { get; set; }

        /// <summary>
        /// Whether the log-on panel remembers the user names logged on with.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool EnableUsernamesHistory { get; set; }

        /// <summary>
        /// Whether the log-on panel remembers the directories logged on to.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool EnableServersHistory { get; set; }
    }
}
