// Stand-in for the framework's enumeration (the framework assembly is not here): ApplicationType, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ApplicationType
    {
        Unknown,
        Undefined,
        AccessManager,
        Administration,
        CardholderManagement,
        Config,
        Configuration,
        Desktop,
        LantedorVideo,
        Monitor,
        Monitoring,
        SecurityDesk = Monitoring,
        MonitoringMobile,
        PreviewApp,
        Sectura,
        Security,
        Sentinel,
        Server,
        Synergis,
        SynergisClientEdition,
        WebClientGclient,
        XA
    }
}
