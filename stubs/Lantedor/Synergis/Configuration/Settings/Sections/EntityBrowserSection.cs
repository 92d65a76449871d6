// Stand-in for the framework (the framework assembly is not here): the settings of the entity browsers (<Synergis><entityBrowser .../></Synergis> in the program's configuration file).
using Lantedor.Configuration;
namespace Lantedor.Synergis.Configuration.Settings.Sections
{
    [ConfigurationClass(DefaultName = "entityBrowser")]
    public class EntityBrowserSection
    {
        public const string SectionName = "Synergis";

        private static EntityBrowserSection s_current;

        /// <summary>
        /// The section read from the program's configuration file.
        /// </summary>
        public static EntityBrowserSection Current => s_current ?? (s_current = GlobalConfigurationManager.GetConfigurationSection<EntityBrowserSection>(SectionName));

        /// <summary>
        /// Whether the entities may be renamed in the browsers.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool AllowEntityRename { get; set; }
    }
}
