// Stand-in for the framework's enumeration (the framework assembly is not here): the arming state of a zone.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ZoneArmingState
    {
        Disarmed,
        Armed,
        Forced
    }
}
