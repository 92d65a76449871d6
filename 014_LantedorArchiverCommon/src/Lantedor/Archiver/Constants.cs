/*
 * Gathers fixed text shared across the archiving server: identifiers for server components and
 * hosting domains, process names used in recovery, advanced-setting and settings-file names,
 * database and folder names, and health-monitoring alert types. Some alert entries are
 * composite-format templates: most take one {0} argument, and HealthMonitoringCantOpenPort takes
 * four, {0} through {3}, so string.Format needs that many arguments or it throws FormatException.
 * Because these are const, C# copies each value into every assembly that uses it, so a changed
 * value reaches callers only after they are rebuilt. Several constants share one text value, such
 * as "Archiver", but are separate names, so changing one leaves the others unchanged.
 */
namespace Lantedor.Archiver
{
    /// <summary>
    /// Defines constants used by the Archiver entity.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Identify NT service gui component for Archiver
        /// </summary>
        public const string AgentDomainPrefix = "ArchiverAgent_";

        /// <summary>
        /// Identify service gui component for agent
        /// </summary>
        public const string AgentServiceId = "Agent";

        /// <summary>
        /// Identify process used in recovery
        /// </summary>
        public const string ArchiverAgentProcessName = "LantedorArchiverAgent";

        /// <summary>
        /// Represents the Agent settings id used by the ArchiverAgent to store settings on LF
        /// </summary>
        public const string ArchiverAgentSettingsOmnicastArchiverConfig = "OmnicastArchiverConfig";

        /// <summary>
        /// Identify service gui component for archiver
        /// </summary>
        public const string ArchiverServiceId = "Archiver";

        /// <summary>
        /// Identify settings used to start the archiver service
        /// </summary>
        /// <remarks>
        /// This is used as a settings file name (file name without extension on server side)
        /// </remarks>
        public const string ArchiverSettingsFileName = "Archiver";

        /// <summary>
        /// Identify AAA service gui component
        /// </summary>
        public const string ArchivingAuthorizationAgentId = "ArchivingAuthorizationAgent";

        /// <summary>
        /// Identify NT service gui component for AAA
        /// </summary>
        public const string ArchivingAuthorizationDomainId = "ArchivingAuthorizationDomain";

        /// <summary>
        /// Identify service gui component for AAA
        /// </summary>
        public const string ArchivingAuthorizationPrefix = "ArchivingAuthorization";

        /// <summary>
        /// Identify process used in recovery
        /// </summary>
        public const string ArchivingAuthorizationProcessName = "LantedorArchivingAuthorization";
        
        /// <summary>
        /// Name of the database used by the archiving service.
        /// </summary>
        public const string DefaultDatabaseName = "Archiver";

        /// <summary>
        /// Name of the database used for the failover service.
        /// </summary>
        public const string DefaultFailoverDatabaseName = "FailoverArchiver";

        /// <summary>
        /// Default archiver backup folder name
        /// </summary>
        public const string DefaultArchiverBackupFolder = "ArchiverBackupFolder";

        /// <summary>
        /// The generic message:
        /// AAA Start : Fail With {0}
        /// </summary>
        public const string HealthMonitoringAAAStart = "ArchivingAuthorizationAgent start {0}";

        /// <summary>
        /// The health monitoring type if the agents are out of sync by more than X hours
        /// </summary>
        public const string HealthMonitoringAgentClock = "Agents clock synchronicity";
        /// <summary>
        /// The generic message:
        /// Database Connected: {0}
        /// </summary>
        public const string HealthMonitoringAgentDatabaseConnected = "Agent Database Connected {0}";

        /// <summary>
        /// The generic message:
        /// Media Router: {0}
        /// </summary>
        public const string HealthMonitoringAgentMediaRouter = "Agent media router {0}";

        /// <summary>
        /// The generic message:
        /// rtsp {0}
        /// </summary>
        public const string HealthMonitoringAgentRtspPort = "Agent rtsp {0}";

        /// <summary>
        /// The generic message:
        /// Start : Fail With {0}
        /// </summary>
        public const string HealthMonitoringAgentstart = "Agent start {0}";

        /// <summary>
        /// The health monitoring type if the archiving doesn't work
        /// </summary>
        public const string HealthMonitoringArchiverNoWrite = "Archiver NoWrite";

        /// <summary>
        /// The health monitoring type if the archiver is no longer expected on this computer
        /// </summary>
        public const string HealthMonitoringArchiverRole = "Archiver role";

        /// <summary>
        /// The generic message:
        /// {0}
        /// </summary>
        public const string HealthMonitoringArchiverRunning = "Archiver running {0}";

        /// <summary>
        /// The health monitoring type if the archiving queue is full.
        /// </summary>
        public const string HealthMonitoringArchivingQueueFull = "Archiving Queue Full";

        /// <summary>
        /// The health monitoring type if a port can't be opened.
        /// </summary>
        public const string HealthMonitoringCantOpenPort = "{0}_UniqueExt{1}_Ext{2}_CantOpenPort{3}";

        /// <summary>
        /// The health monitoring type if the Default Agent Creation fails.
        /// </summary>
        public const string HealthMonitoringDefaultAgentCreation = "Default agent creation";

        /// <summary>
        /// Constant to check if DiskPath match with an existing internal diskgroup
        /// </summary>
        public const string HealthMonitoringDiskGroupConflicts = "DiskGroup Conflicts";

        /// <summary>
        /// The health monitoring profile if database not match the server
        /// </summary>
        public const string HealthMonitoringInvalidDatabaseOwner = "Invalid Database Owner";

        /// <summary>
        /// The health monitoring type if the license limit is reached.
        /// </summary>
        public const string HealthMonitoringLicenseError = "License Error";
        
        /// <summary>
        /// Constant string for the health monitoring dealing with the warning "Total Camera Count Warning"
        /// </summary>
        public const string HealthMonitoringTotalCameraCountWarning = "Total Camera Count Warning";

        /// <summary>
        /// The health monitoring type if the Media router is missing.
        /// </summary>
        public const string HealthMonitoringMediaRouterPresence = "Media router presence";

        /// <summary>
        /// Constant string for the health monitoring dealing with the warning "Recording Camera Count Warning"
        /// </summary>
        public const string HealthMonitoringRecordingCameraCountWarning = "Recording Camera Count Warning";

        /// <summary>
        /// Constant string for the health monitoring dealing with the warning "Restricted Disabled Cameras Warning"
        /// </summary>
        public const string HealthMonitoringRestrictedDisabledCamerasWarning = "Restricted Disabled Cameras Warning";

		/// <summary>
        /// The health monitoring type if the schedule is not deterministic
        /// </summary>
        public const string HealthMonitoringScheduleConflict = "Schedule conflict";

        /// <summary>
        /// The health monitoring profile if an encryption certificate has expired
        /// </summary>
        public const string HealthMonitoringExpiredEncryptionCertificateWarning = "Expired encryption certificate Warning";
        /// <summary>
        /// This is the early-warning companion to
        /// HealthMonitoringExpiredEncryptionCertificateWarning. Its text differs, so "expiring
        /// soon" and "expired" stay two separate alert types that do not overwrite each other. It
        /// has no placeholder, so it is used as is and needs no string.Format.
        /// </summary>
        public const string HealthMonitoringEncryptionCertificateExpiringSoonWarning = "Encryption certificate expiring soon Warning";

        /// <summary>
        /// The health monitoring profile if The archiver so out dated and can't fetch all captured data
        /// </summary>
        public const string HealthMonitoringWrongVersion = "Wrong Version";

        /// <summary>
        /// The generic message:
        /// NotEnough Space for archive transfer, available {0}
        /// </summary>
        public const string HealthMonitoringArchiveTransferNotEnoughSpace = "Archive transfer NotEnoughSpace {0}";

        /// <summary>
        /// The generic message:
        /// Auto: Archive transfer no valid path available, specified path "{0}"
        /// </summary>
        public const string HealthMonitoringArchiveTransferNoPathAvailable = "Archive transfer NoPathAvailable  {0}";

        /// <summary>
        /// Constant string for the health monitoring dealing with the error "BackupFolderIsSameThanDiskGroup"
        /// </summary>
        public const string HealthMonitoringBackupFolderIsSameThanDiskGroup = "BackupFolderIsSameThanDiskGroup";

        /// <summary>
        /// Constant to check if the certificate used by the archiver is valid for encryption
        /// </summary>
        public const string HealthMonitoringCameraInvalidEncryptionConfig = "CameraInvalidEncryptionConfig";

        /// <summary>
        /// This is a one-argument template. For example,
        /// string.Format(HealthMonitoringSqlNativeClientNotInstalled, "A") gives
        /// "SqlNativeClientNotInstalled A". Calling string.Format with no argument throws
        /// FormatException because {0} cannot be filled.
        /// </summary>
        public const string HealthMonitoringSqlNativeClientNotInstalled = "SqlNativeClientNotInstalled {0}";

        /// <summary>
        /// This health alert type has a space in "Unit control". It therefore never equals
        /// UnitControlServiceId ("UnitControl"), and the two must not be swapped in string
        /// comparisons.
        /// </summary>
        public const string HealthMonitoringUnitControl = "Unit control";

        /// <summary>
        /// Unique identifier of the OverlayAgent server component.
        /// </summary>
        public const string OverlayAgentServiceId = "OverlayAgent";

        /// <summary>
        /// Unique identifier of the PtzAgent server component.
        /// </summary>
        public const string PtzAgentServiceId = "PTZ";

        /// <summary>
        /// Unique identifier of the Queryable server component.
        /// </summary>
        public const string QueryableServiceId = "Queryable";

        /// <summary>
        /// Unique identifier of the UnitControl server component.
        /// </summary>
        public const string UnitControlServiceId = "UnitControl";

        /// <summary>
        /// Identify process used in recovery
        /// </summary>
        public const string RoleProcessName = "LantedorArchiver";

        /// <summary>
        /// Name of setting used in agent configuration to refuse basic authentication.
        /// </summary>
        public const string AdvancedSettingRefuseBasicAuthentication = "RefuseBasicAuthentication";

        /// <summary>
        /// VideoFileImporter service id
        /// </summary>
        public const string VideoFileImporterServiceId = "VideoFileImporter";

        /// <summary>
        /// Name of setting used to control the agent loading strategy. True to preload all videounit configuration when starting otherwise use default on demand
        /// </summary>
        public const string AdvancedSettingLoadingStrategy = "ArchiverAgentLoadingStrategy";

        /// <summary>
        /// Name of advanced setting used to unlock file in read only.
        /// </summary>
        public const string AdvancedSettingCloseWithReadOnly = "CloseWithReadOnly";

        /// <summary>
        /// Restart archiver if a camera fails to connect
        /// </summary>
        public const string AdvancedSettingRestartArchiverOnUnitConnectionError = "RestartArchiverOnConnectionError";

		/// <summary>
		/// Prefix of thumbnail generation related settings.
		/// </summary>
		public const string ThumbnailGenerationPrefix = "ThumbnailGeneration";

        /// <summary>
        /// Identify ThumbnailGenerationAgentId
        /// </summary>
        public const string ThumbnailGenerationAgentId = "ThumbnailGenerationAgent";

	    /// <summary>
	    /// Identify ThumbnailGeneration Domain
	    /// </summary>
	    public const string ThumbnailGenerationDomainId = "ThumbnailGenerationDomain";

	    /// <summary>
	    /// Identify thumbnail process used in recovery
	    /// </summary>
	    public const string ThumbnailGenerationProcessName = "LantedorThumbnailGeneration";

        /// <summary>
	    /// The health monitoring type for archiver database errors
	    /// </summary>
	    public const string HealthMonitoringDatabaseError = "Database Errors";
    }
}
