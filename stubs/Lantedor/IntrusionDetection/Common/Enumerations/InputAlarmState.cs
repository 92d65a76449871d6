// Stand-in for the framework's enumeration (the framework assembly is not here): the alarm state of an intrusion input.
namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    public enum InputAlarmState
    {
        Normal,
        Activated
    }
}
