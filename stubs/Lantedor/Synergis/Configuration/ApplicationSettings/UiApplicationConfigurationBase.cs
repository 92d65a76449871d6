// Stand-in for the framework's application settings (the framework assembly is not here): the settings of a client
// application with a user interface, each group read from the program's configuration file.
using Lantedor.Configuration;
using Lantedor.Synergis.Configuration.ApplicationSettings.Presentation;

namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public class UiApplicationConfigurationBase : ApplicationConfigurationBase
    {
        public UiApplicationConfigurationBase()
        {
            Presentation = GlobalConfigurationManager.GetConfigurationSection<PresentationSettings>(SectionName);
            Animations = GlobalConfigurationManager.GetConfigurationSection<AnimationSettings>(SectionName);
            Tiles = GlobalConfigurationManager.GetConfigurationSection<Lantedor.Synergis.Configuration.ApplicationSettings.Tiles.TilesSettings>(SectionName);
            Maps = GlobalConfigurationManager.GetConfigurationSection<Lantedor.Synergis.Configuration.ApplicationSettings.Maps.MapsSettings>(SectionName);
            Workspace = GlobalConfigurationManager.GetConfigurationSection<WorkspaceSettings>(SectionName);
            Security = GlobalConfigurationManager.GetConfigurationSection<SecuritySettings>(SectionName);
        }

        public PresentationSettings Presentation { get; set; }

        public AnimationSettings Animations { get; set; }

        public Lantedor.Synergis.Configuration.ApplicationSettings.Tiles.TilesSettings Tiles { get; set; }

        public Lantedor.Synergis.Configuration.ApplicationSettings.Maps.MapsSettings Maps { get; set; }

        public WorkspaceSettings Workspace { get; set; }

        public SecuritySettings Security { get; set; }
    }
}
