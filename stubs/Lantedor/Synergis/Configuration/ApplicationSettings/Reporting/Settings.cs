// Stand-in for the framework (the framework assembly is not here): the reporting settings of the client (<ApplicationSettings><Reporting .../></ApplicationSettings> in the program's configuration file).
using Lantedor.Configuration;
namespace Lantedor.Synergis.Configuration.ApplicationSettings.Reporting
{
    [ConfigurationClass(DefaultName = "Reporting")]
    public class Settings
    {
        private static Settings s_current;

        /// <summary>
        /// Above how many systems a report asks before it queries them all.
        /// </summary>
        [ConfigurationProperty(Name = "MaxSystemsWarning", DefaultValue = 10)]
        public int MaxSystemsWarningValue { get; set; }

        public static int MaxSystemsWarning => Current.MaxSystemsWarningValue;

        /// <summary>
        /// How many rows a report converts at a time when it prints or exports.
        /// </summary>
        [ConfigurationProperty(Name = "ConversionBuffer", DefaultValue = 100)]
        public int ConversionBufferValue { get; set; }

        public static int ConversionBuffer => Current.ConversionBufferValue;

        private static Settings Current => s_current ?? (s_current = GlobalConfigurationManager.GetConfigurationSection<Settings>(ApplicationConfigurationBase.SectionName));
    }
}
