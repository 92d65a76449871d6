/*
 * Holds the recording server's tunable settings as one configuration section: timeouts, log and
 * dump locations, disk-space thresholds, retention tolerances, playback stream cleanup and archive
 * file chunking. Each setting is a property carrying a ConfigurationProperty attribute with its
 * default value and a required flag. One instance is loaded in the static constructor and shared
 * through Default, so callers read settings from that object rather than building their own. Only
 * CachePath and UnitControlCachePath hold logic, and both derive a path at the time they are read.
 */
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using Lantedor.Configuration;

namespace Lantedor.Archiver.Common
{
    /// <summary>
    /// Marks the class as a configuration class; the section that Default is loaded from is named
    /// separately, in the static constructor.
    /// </summary>
    [ConfigurationClass(DefaultName = "ArchiverAgent")]
    public class ArchiverAgentConfiguration
    {
        /// <summary>
        /// Shared instance for the whole process; the private setter leaves the static constructor
        /// as the only place that assigns it.
        /// </summary>
        public static ArchiverAgentConfiguration Default { get; private set; }

        /// <summary>
        /// Runs once, before the first use of any static member, so Default is already loaded the
        /// first time it is read. If loading throws here, the type fails with a
        /// TypeInitializationException and every later use of it fails as well.
        /// </summary>
        static ArchiverAgentConfiguration()
        {
            Default = GlobalConfigurationManager.GetConfigurationSection<ArchiverAgentConfiguration>("Archiver");
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the archiver dispose timeout.
        /// </summary>
        /// <value>The archiver dispose timeout.</value>
        [ConfigurationProperty(DefaultValue = 10000, IsRequired = true)]
        public int ArchiverDisposeTimeout { get; set; }

        /// <summary>
        /// Gets or sets the log path.
        /// </summary>
        /// <value>The log path.</value>
        [ConfigurationProperty(DefaultValue = @"C:\ArchiverLogs\", IsRequired = true)]
        public string ArchiverLogPath { get; set; }

        /// <summary>
        /// Paired with BackupDiskMinimumFreeSpace below; their defaults of 1024 and 512 match the
        /// DeletionThreshold and DeletionThresholdMinimum pair further down.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 1024L, IsRequired = true)]
        public long BackupFileDeletionThreshold { get; set; }

        [ConfigurationProperty(DefaultValue = 512L, IsRequired = true)]
        public long BackupDiskMinimumFreeSpace { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the archiver application
        /// will brutally kill himself when it is shutting down instead of shutting
        /// down gracefully.
        /// </summary>
        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool BrutalKillProcess { get; set; }

        /// <summary>
        /// Gets or sets the path of the cache directory.
        /// </summary>
        /// <remarks>
        /// Base directory used to store &quot;caching&quot; information. In v5.2, this is mainly used to the "UnitControl" sub-directory used by the UnitControl handle feature. <para/>
        /// If not provided, will default to &lt;StartupPath&gt;/Archiver/Cache
        /// </remarks>
        /// <value>The cache path.</value>
        [ConfigurationProperty]
        public string CachePath
        {
            // Falls back lazily: an unset, null or empty value is replaced on first read and the
            // result is stored, so later reads return the same string until the setter is called
            // again.
            get
            {
                if (string.IsNullOrEmpty(m_cachePath))
                {
                    // Path.Combine inserts the separators, so a startup path of D:\App gives
                    // D:\App\Archiver\Cache.
                    m_cachePath = Path.Combine(Application.StartupPath, "Archiver", "Cache");
                }

                return m_cachePath;
            }
            // Assigning null or an empty string does not clear the path; the next read recomputes
            // the startup-based default.
            set { m_cachePath = value; }
        }
        /// <summary>
        /// Starts empty so the first read of CachePath takes the default branch unless a value was
        /// set first.
        /// </summary>
        private string m_cachePath = string.Empty;

        /// <summary>
        /// Gets the cache path of the UnitControl feature.
        /// </summary>
        public string UnitControlCachePath
        {
            // Rebuilt on every read, so it always follows the current CachePath, fallback
            // included.
            get { return Path.Combine(CachePath, "UnitControl"); }
        }

        [ConfigurationProperty(DefaultValue = 5000, IsRequired = true)]
        public int ConnectToArchivingAuthorizationAgentFrequency { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to <see cref="Dump"/> the Archiver.
        /// </summary>
        /// <value>
        /// <c>true</c> if the Archiver should be <see cref="Dump"/>; otherwise, <c>false</c>.
        /// </value>
        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool Dump { get; set; }

        /// <summary>
        /// Gets or sets the minimum free disk space to allow dump.
        /// </summary>
        /// <value>The minimum free disk space.</value>
        [ConfigurationProperty(DefaultValue = 1000, IsRequired = true)]
        public int DumpMinFreeSpace { get; set; }

        /// <summary>
        /// Gets or sets the path to store the dump.
        /// </summary>
        /// <value>The path to store the dump.</value>
        [ConfigurationProperty(DefaultValue = @"%PROGRAMDATA%\Lantedor\Dumps\", IsRequired = true)]
        public string DumpPath { get; set; }


        /// <summary>
        /// Gets or sets the number of days Archiver's log files will be kept. (0) means that for this attribute, not value was found
        /// </summary>
        [ConfigurationProperty(DefaultValue = 90, IsRequired = true)]
        public int LogDaysToKeep { get; set; }

        /// <summary>
        /// Gets or sets the maximum  number of line that Archiver's log file will </summary>
        [ConfigurationProperty(DefaultValue = 15000, IsRequired = true)]
        public int LogMaxLine { get; set; }

        /// <summary>
        /// Gets or sets the prefix of log file 
        /// </summary>
        [ConfigurationProperty(DefaultValue = "_ARC_", IsRequired = true)]
        public string LogPrefix { get; set; }

        /// <summary>
        /// Gets or sets the unit control log prefix file name.
        /// </summary>
        /// <value>The unit control log prefix.</value>
        [ConfigurationProperty(DefaultValue = "_UC_", IsRequired = true)]
        public string UnitControlLogPrefix { get; set; }

        /// <summary>
        /// Gets or sets wether or not the log in file is active 
        /// </summary>
        [ConfigurationProperty(DefaultValue = true, IsRequired = true)]
        public bool LogWriteLogFile { get; set; }            

        /// <summary>
        /// Gets or sets the max retention hours difference allowed between the excess retention hours and the retention period.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 120, IsRequired = true)]
        public int MaxAllowedExcessRetentionHours { get; set; }

        /// <summary>
        /// The delay during which excess retention hours are accepted.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 24, IsRequired = true)]
        public int HoursBeforeExcessRetentionHoursAreAccepted { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool IncludeProtectedVideoInRetentionPeriod { get; set; }

        /// <summary>
        /// Gets or sets the tiemout during which the stream provider will try to initialize for archiving.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5000, IsRequired = true)]
        public int StreamProviderRetryInitializationTimer { get; set; }

        /// <summary>
        /// The default is written as 1000 * 60, which evaluates to 60000 at compile time.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 1000 * 60, IsRequired = true)]
        public int ThreadTimeout { get; set; }

        /// <summary>
        /// Number of unused unit playback streams in memory. Once the threshold has been reached, the first in unused, will be close after a specific <see cref="UnitPlaybackStreamsCleanupTimeout"/>.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5, IsRequired = true)]
        public int UnitPlaybackStreamsCleanupThreshold { get; set; }

        /// <summary>
        /// Time in minute a unit playback stream remains opened after being unused.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5, IsRequired = true)]
        public int UnitPlaybackStreamsCleanupTimeout { get; set; }

        /// <summary>
        /// With defaults, DeletionThreshold is 1024 and DeletionThresholdMinimum is 512, half of
        /// it.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 1024L, IsRequired = true)]
        public long DeletionThreshold { get; set; }

        [ConfigurationProperty(DefaultValue = 512L, IsRequired = true)]
        public long DeletionThresholdMinimum { get; set; }

        //  in minutes
        [ConfigurationProperty(DefaultValue = 1440, IsRequired = true)]
        public int VideoUnprotectionDelayInMinute { get; set; }

        /// <summary>
        /// Stored as free text with the default "HighRes"; nothing here checks it against a fixed
        /// set of values.
        /// </summary>
        [ConfigurationProperty(DefaultValue = "HighRes", IsRequired = true)]
        public string BackwardUnitPlaybackStreamUsage { get; set; }

        #endregion

        /// <summary>
        /// The archive file settings come in chunk size and padding pairs for video, audio,
        /// metadata and encryption. Video and audio default to a chunk size of 5, metadata and
        /// encryption to 1, and padding is off for all four.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 5, IsRequired = true)]
        public int ArchiveFileVideoChunkSize { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool ArchiveFileVideoPaddingEnabled { get; set; }

        [ConfigurationProperty(DefaultValue = 5, IsRequired = true)]
        public int ArchiveFileAudioChunkSize { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool ArchiveFileAudioPaddingEnabled { get; set; }

        [ConfigurationProperty(DefaultValue = 1, IsRequired = true)]
        public int ArchiveFileMetadataChunkSize { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool ArchiveFileMetadataPaddingEnabled { get; set; }

        [ConfigurationProperty(DefaultValue = 1, IsRequired = true)]
        public int ArchiveFileEncryptionChunkSize { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool ArchiveFileEncryptionPaddingEnabled { get; set; }

        [ConfigurationProperty(DefaultValue = false, IsRequired = true)]
        public bool TriggerRecordingProblemOnTransmissionLost { get; set; }

        /// <summary>
        /// Time in seconds the archiver must wait before checking for an acquisition task that is not assigned to its processor. This can occur if the process instance ID is duplicated.
        /// </summary>
        [ConfigurationProperty(DefaultValue = 45, IsRequired = true)]
        public int ProcessInstanceDuplicateCheckDelayInSeconds { get; set; }
    }
}
