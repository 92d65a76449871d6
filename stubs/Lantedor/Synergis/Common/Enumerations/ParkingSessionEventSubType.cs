// Stand-in for the SDK's enumeration (the framework assembly is not here): why a parking session is in violation.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ParkingSessionEventSubType
    {
        None
    }
}
