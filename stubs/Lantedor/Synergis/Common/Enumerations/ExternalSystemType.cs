// Stand-in for the SDK's enumeration (the framework assembly is not here): the kinds of external systems a role or entity
// belongs to; the values fit in the byte that the queries carry as an entity sub-type.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ExternalSystemType : byte
    {
        Undefined = 0,
        Lantedor,
        Synergis,
        Federation,
        AlarmSystem,
        Analytics,
        InoperativeRelay,
        Intellicene,
        LPR,
        LPRDevice,
        LantedorAsset,
        LicensePlateCapture,
        LicensePlateRecognition,
        MercuryAccessControl,
        OperationalView,
        Retail,
        Other
    }
}
