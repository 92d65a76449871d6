// Stand-in for the SDK's enumeration (the framework assembly is not here): the directory's event types, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum EventType
    {
        AccessControlThreatLevelChanged,
        AccessControlThreatLevelReset,
        All,
        CustomEvent,
        Invalid,
        LprHitDetected,
        LprReadDetected,
        ManualTrigger,
        ManuallyTriggeredEvent,
        NoEvent,
        NotSpecified,
        PanelDataUnavailable,
        PanelReset,
        System,
        SystemHealth,
        UserChange,
        UserDefinedEvent
    }
}
