// Stand-in for the framework's application settings (the framework assembly is not here): the settings of the
// configuration tool, each group read from the program's configuration file.
using Lantedor.Configuration;
using Lantedor.Synergis.Configuration.Sections;

namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public class ConfigToolSettings : UiApplicationConfigurationBase
    {
        public ConfigToolSettings()
        {
            Licensing = GlobalConfigurationManager.GetConfigurationSection<LicensingSection>(SectionName);
        }

        public LicensingSection Licensing { get; set; }
    }
}
