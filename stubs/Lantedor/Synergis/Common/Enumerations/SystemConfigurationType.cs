// Stand-in for the framework's enumeration (the framework assembly is not here): SystemConfigurationType, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum SystemConfigurationType
    {
        CustomIconConfiguration,
        EventTypes,
        MapManagement,
        MapManagementEsri,
        LicensePlateManagement,
        IncidentCategories
    }
}
