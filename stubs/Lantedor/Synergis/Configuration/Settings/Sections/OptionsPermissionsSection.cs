// Stand-in for the framework (the framework assembly is not here): who may change the options of the client
// (<Synergis><optionsPermissions .../></Synergis> in the program's configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.Settings.Sections
{
    [ConfigurationClass(DefaultName = "optionsPermissions")]
    public class OptionsPermissionsSection
    {
        public const string SectionName = "Synergis";

        private static OptionsPermissionsSection s_current;

        /// <summary>
        /// The section read from the program's configuration file.
        /// </summary>
        public static OptionsPermissionsSection Current => s_current ?? (s_current = GlobalConfigurationManager.GetConfigurationSection<OptionsPermissionsSection>(SectionName));

        /// <summary>
        /// Whether a user without the privilege to change the options may still configure the peripherals.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool AlwaysAllowPeripheralConfiguration { get; set; }
    }
}
