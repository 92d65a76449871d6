// Stand-in for the framework's application settings (the framework assembly is not here): the settings of the running
// client application. The application sets them at its start; until then they are read from the program's
// configuration file (section "ApplicationSettings", see Lantedor.Configuration.GlobalConfigurationManager).
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public abstract class ApplicationConfigurationBase
    {
        public const string SectionName = "ApplicationSettings";

        private static ApplicationConfigurationBase s_current;

        public static ApplicationConfigurationBase GetCurrentConfiguration()
        {
            if (s_current == null)
            {
                s_current = new UiApplicationConfigurationBase();
            }
            return s_current;
        }

        public static void SetCurrentConfiguration(ApplicationConfigurationBase configuration)
        {
            s_current = configuration;
        }
    }
}
