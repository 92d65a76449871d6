// Stand-in for the framework's application settings (the framework assembly is not here): where the map tiles are
// cached and how maps are zoomed (<ApplicationSettings><Maps .../></ApplicationSettings> in the program's
// configuration file).
using Lantedor.Configuration;

namespace Lantedor.Synergis.Configuration.ApplicationSettings.Maps
{
    [ConfigurationClass(DefaultName = "Maps")]
    public class MapsSettings
    {
        /// <summary>
        /// The folder of the tiles cache; empty for the default folder.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "")]
        public string CacheFolder { get; set; }

        /// <summary>
        /// The zoom level a map is shown at when it is zoomed on a single place.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 3)]
        public int LocalZoomLevel { get; set; }

        /// <summary>
        /// The largest size, in pixels, of the thumbnail of a vector map (0: no limit).
        /// </summary>
        [ConfigurationProperty(DefaultValue = 0)]
        public int MaximumImageSizeInPixel { get; set; }

        /// <summary>
        /// The most entities a map may show for the events of the entities inside its clusters to be listened to (-1:
        /// no limit).
        /// </summary>
        [ConfigurationProperty(DefaultValue = -1)]
        public int MaxEntitiesForEventMonitoringUnderClusters { get; set; }

        /// <summary>
        /// The margin, as a ratio of the item's size, kept around an item the map zooms on (0 or less: 0.2).
        /// </summary>
        [ConfigurationProperty(DefaultValue = 0.2)]
        public double ViewAreaZoomRatio { get; set; }

        /// <summary>
        /// Whether the maps show the live events of their entities.
        /// </summary>
        [ConfigurationProperty(DefaultValue = true)]
        public bool EnableMonitoring { get; set; }
    }
}
