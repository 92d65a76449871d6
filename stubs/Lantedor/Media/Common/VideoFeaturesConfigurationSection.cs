// Stand-in for the framework's video settings (not available here): how the NVIDIA decoder behaves when the GPU runs
// out of memory, read from the program's configuration file (section "VideoFeatures", element "videoFeatures").
using Lantedor.Configuration;

namespace Lantedor.Media.Common
{
    [ConfigurationClass(DefaultName = "videoFeatures")]
    public class VideoFeaturesConfigurationSection
    {
        private static VideoFeaturesConfigurationSection s_default;

        public static VideoFeaturesConfigurationSection Default
        {
            get { return s_default ?? (s_default = GlobalConfigurationManager.GetConfigurationSection<VideoFeaturesConfigurationSection>("VideoFeatures")); }
        }

        /// <summary>Frames a decoder must have decoded before an out-of-memory error is retried.</summary>
        [ConfigurationProperty(DefaultValue = 100)]
        public int NvidiaSteadyStateDecodedFrameCount { get; set; }

        /// <summary>How many times an out-of-memory error is retried in steady state.</summary>
        [ConfigurationProperty(DefaultValue = 3)]
        public int NvidiaOutOfMemoryThreshold { get; set; }

        /// <summary>Milliseconds between two tries.</summary>
        [ConfigurationProperty(DefaultValue = 100)]
        public int NvidiaOutOfMemorySleep { get; set; }
    }
}
