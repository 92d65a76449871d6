// Stand-in for the framework's application settings (the framework assembly is not here): the settings of the running
// client application, read from the program's configuration file (section "ApplicationSettings", see Lantedor.Configuration.GlobalConfigurationManager).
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
    }
}
