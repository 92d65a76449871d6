// Stand-in for the directory server's client API (not available here): the event types, named as the in-process directory raises them.
namespace Lantedor.Sdk
{
    public enum EventType
    {
        None = 0,
        EntityAlarmed,
        EntityAlarmAcknowledgedOn,
        EntityAlarmAcknowledgedBySelfOn,
        EntityAlarmAcknowledgedByOperatorOn,
        CameraConnectionLostOn,
        CameraConnectionRecoveredOn,
        CameraPasswordChanged,
        StartedRecordingOnCameraOn,
        StoppedRecordingOnCameraOn,
        StartedRecordingOnCameraBySystemByMotionOn,
        StartedRecordingOnCameraBySystemByScheduleOn,
        StartedRecordingOnCameraBySystemByLockOn,
        StartedRecordingOnCameraBySystemByManualRecordingOn,
        StoppedRecordingOnCameraBySystemByMotionOn,
        StoppedRecordingOnCameraBySystemByScheduleOn,
        StoppedRecordingOnCameraBySystemByLockOn,
        StoppedRecordingOnCameraBySystemByManualRecordingOn,
        MotionStarted,
        MotionStopped,
        MacroStartedOn,
        MacroFinished,
        MacroAbortedByUser,
    }
}
