// Stand-in for the framework's enumeration (the framework assembly is not here): AccessPointType, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AccessPointType
    {
        Area,
        CredentialDevice,
        Door,
        DoorSide,
        Turnstile,
        VideoVerified
    }
}
