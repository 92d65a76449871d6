// Stand-in for the directory's licence record (the framework assembly is not here; the licence comes from the directory
// server, whose stand-in holds none unless its data file gives one): the licence the system runs under.
namespace Lantedor.Sentinel.Common.Interfaces.License
{
    public interface ITLicenseInfo
    {
        /// <summary>
        /// The name of the licensed package (edition).
        /// </summary>
        string szPackageName { get; }

        /// <summary>
        /// Whether the system may show the custom branding (its own logo and names).
        /// </summary>
        bool UseCustomBranding { get; }

        int AdfsRolesCount { get; }

        int AuxiliaryArchivers { get; }

        int CCTVKeyboards { get; }

        int CustomCameras { get; }

        int DVRInputs { get; }

        int EdgeAnalyticsCameras { get; }

        int EntitySyncronizers { get; }

        int FailoverArchivers { get; }

        int FailoverDirectories { get; }

        int iAutoVuGeocoding { get; }

        int iAutoVuMapping { get; }

        int iCustomField { get; }

        int iNumAutoVuCityParkingEnforcement { get; }

        int iNumAutoVuExternalSystem { get; }

        int iNumAutoVuFixedSharp { get; }

        int iNumAutoVuLawEnforcement { get; }

        int iNumAutoVuMlpiPatrollers { get; }

        int iNumAutoVuParkingZones { get; }

        int iNumAutoVuPatrollersWithMapInfo { get; }

        int iNumAutoVuUniversityParkingEnforcement { get; }

        int iNumOfActiveDirectories { get; }

        int iNumOfCameras { get; }

        int iNumOfCardholders { get; }

        int iNumOfCashRegisters { get; }

        int iNumOfClient { get; }

        int iNumOfController { get; }

        int iNumOfFederation { get; }

        int iNumOfInputs { get; }

        int iNumOfIntrusionUnits { get; }

        int iNumOfOutputs { get; }

        int iNumOfReaders { get; }

        int iNumOfWebClients { get; }

        int NumberOfIncidentManagers { get; }

        int NumberOfMCDataPoints { get; }

        int NumberOfMCDynamicDocuments { get; }

        int NumberOfMCIncidentTypes { get; }

        int NumberOfMCOperatingProcedures { get; }

        int NumberOfMCOperatorConnections { get; }

        int NumberOfMCWorkflows { get; }

        int NumberOfMobiles { get; }

        int NumberOfMobileServers { get; }

        int NumberOfPrivacyProtectionStreams { get; }

        int NumberOfPromotionCameras { get; }

        int PanoramicCameras { get; }

        int RestrictedCamerasCount { get; }

        int RtspStreams { get; }

        bool ArchiverEncryption { get; }

        bool AssetManagement { get; }

        bool CameraAudio { get; }

        bool CameraBlocking { get; }

        bool Charts { get; }

        bool EdgeRecording { get; }

        bool fAntipassback { get; }

        bool fBadge { get; }

        bool fCSVImport { get; }

        bool fEmail { get; }

        bool fMacro { get; }

        bool fMaxOccupancy { get; }

        bool ForensicSearch { get; }

        bool fPeopleCounting { get; }

        bool fUSBReader { get; }

        bool fVisitors { get; }

        bool fXmlImportModule { get; }

        bool HardwareAcceleration { get; }

        bool MediaSdk { get; }

        bool MissionControlDynamicDocumentManagement { get; }

        bool MissionControlIncidentExport { get; }

        bool MissionControlIncidentLinking { get; }

        bool MissionControlRulesEngine { get; }

        bool PlanManagerAdvancedMap { get; }

        bool PlanManagerArcGIS { get; }

        bool PlanManagerBasic { get; }

        bool PlanManagerGIS { get; }

        bool PluginSdk { get; }

        bool RemoteSecurityDesk { get; }

        bool SecurityCenterCompact { get; }

        bool SmartCardEncoding { get; }

        bool ThreatLevel { get; }

        bool WebSDK { get; }

        string AdditionalInformation { get; }

        string KiwiModule { get; }

        string szCompany { get; }

        string szPurchaseOrderContent { get; }

        string szPurchaseOrderView { get; }

        string szSmaNumber { get; }

        string szSmaType { get; }

        string szSystemID { get; }

        string szTechnicalSupport { get; }

        System.DateTime bingExpirationDate { get; }

        System.DateTime dateFinish { get; }

        System.DateTime smaExpirationDate { get; }

        /// <summary>
        /// The licence object of the licence library, which the library checks.
        /// </summary>
        object ActualLicenseObject { get; }

        /// <summary>
        /// The SDK certificates the licence grants.
        /// </summary>
        System.Collections.Generic.IEnumerable<Lantedor.Synergis.Common.Interfaces.SDKCertificate.SDKCertificateInfo> GetCertificates();
    }
}
