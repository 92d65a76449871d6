// Stand-in for the framework's enumeration (the framework assembly is not here): ActionType, members as the code names them.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ActionType
    {
        Unknown,
        Undefined,
        ActionEntityDeleted,
        AddViolation,
        ChangeContextTask,
        DeleteEntities,
        DeletePatrollerHit,
        DeviceAccessCheckLock,
        DisplayCamera,
        ExecuteWorkspaceCommand,
        ModifyMlpiRead,
        NotifyPersonnel,
        ProtectReadAndHit,
        ThreatLevelSet,
        UnprotectReadAndHit,
        SendEmail,
        ExportReport
    }
}
