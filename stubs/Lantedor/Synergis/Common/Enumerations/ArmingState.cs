// Stand-in for the framework's enumeration (the framework assembly is not here): the arming state of an intrusion area.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ArmingState
    {
        Unknown,
        Disarmed,
        Armed,
        ArmedPerimeter,
        ArmingInProgress
    }
}
