// Stand-in for the framework's application settings (the framework assembly is not here): the settings of the
// configuration tool.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public static class ConfigTool
    {
        private static ConfigToolSettings s_settings;

        public static ConfigToolSettings Settings => s_settings ?? (s_settings = new ConfigToolSettings());
    }
}
