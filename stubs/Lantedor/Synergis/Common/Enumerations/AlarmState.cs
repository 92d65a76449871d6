// Stand-in for the framework's enumeration (the framework assembly is not here): the state of an alarm instance.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum AlarmState
    {
        Unknown,
        NoAlarm,
        Inactive,
        Active,
        Triggered,
        Acknowledged
    }
}
