using System;
using Lantedor.Configuration;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Settings are read from the "GeneralSettings" configuration section.
    /// </summary>
    [ConfigurationClass(DefaultName = "playbackCacheConfiguration")]
    public class CacheConfiguration
    {
        public static CacheConfiguration Default { get; private set; }

        public CacheConfiguration()
        {

        }

        static CacheConfiguration()
        {
            // Loaded once, when the type is first used. Later changes to configuration are not
            // seen through Default.
            Default = GlobalConfigurationManager.GetConfigurationSection<CacheConfiguration>("GeneralSettings");
        }

        /// <summary>
        /// This value represents what is the minimum length you want for your bucket.
        /// </summary>
        [ConfigurationProperty(Name = "sequenceLengthTolerance", DefaultValue = 2000)]
        public int ConfigOnlyMinimumSequenceLengthDuringSwitch { get; set; }

        /// <summary>
        /// Example: the default of 2000 milliseconds gives 2 seconds.
        /// </summary>
        public TimeSpan MinimumSequenceLengthDuringSwitch
        {
            get { return TimeSpan.FromMilliseconds(ConfigOnlyMinimumSequenceLengthDuringSwitch); }
        }

        /// <summary>
        /// Cache allocation tracking is by default off for performance reasons.
        /// </summary>
        [ConfigurationProperty(Name = "trackCacheItemAllocation", DefaultValue = false)]
        public bool TrackCacheItemAllocation { get; set; }


        /// <summary>
        /// What is the maximum clock drift two machines can have when communicating.
        /// </summary>
        [ConfigurationProperty(Name = "clockDriftsTolerance", DefaultValue = 300)]
        private int ClockDriftToleranceInSecondsInSeconds { get; set; }

        /// <summary>
        /// Example: the default of 300 seconds gives 5 minutes. The backing property is private, so
        /// this TimeSpan is its only public view.
        /// </summary>
        public TimeSpan ClockDriftTolerance
        {
            get { return TimeSpan.FromSeconds(ClockDriftToleranceInSecondsInSeconds); }
        }
    }
}
