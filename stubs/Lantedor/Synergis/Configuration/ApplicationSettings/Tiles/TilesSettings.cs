// Stand-in for the framework's application settings (the framework assembly is not here): how the tiles sequence and
// replace their contents (<ApplicationSettings><Tiles .../></ApplicationSettings> in the program's configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.ApplicationSettings.Tiles
{
    [ConfigurationClass(DefaultName = "Tiles")]
    public class TilesSettings
    {
        /// <summary>
        /// How long, in milliseconds, a content is prepared before it is shown.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 1000)]
        public int PreparationTime { get; set; }

        /// <summary>
        /// Whether a tile prepares a new entity content before it replaces the one it shows.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool PrepareEntityReplacement { get; set; }

        /// <summary>
        /// Whether a paused sequence prepares the contents before and after the one it shows.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool PreparePausedSequenceContents { get; set; }
    }
}
