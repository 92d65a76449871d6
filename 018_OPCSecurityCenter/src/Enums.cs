/*
 * The states, tag kinds and icons that the server's pieces share. Where a value is published as a tag or
 * written by a client, its number is what the tag carries: 0 and 1 for off and on, -1 for unknown (the
 * configured default value replaces it), -100 for an unlicensed value. A command written to a tag uses the
 * number of the state it leads to.
 */
namespace OPC_SecurityCenter
{
    public enum LicenseState
    {
        None = 0,
        DEMOversionStarting = 1,
        DEMOversionRunning = 2,
        DEMOversionExpired = 3,
        Licensed = 4
    }

    public enum enumImageLOG
    {
        Info,
        Attention,
        Error,
        Event,
        Command,
        Load
    }

    public enum enumLOGdetail
    {
        Low = 1,
        Medium = 2,
        High = 3
    }

    public enum enumTypeTAGstate_License
    {
        Unknown,
        Licensed,
        Unlicensed
    }

    public enum enumTypeTAGstate_Configured
    {
        Unknown,
        Configured,
        NoConfigured
    }

    public enum enumTypeTAGstate_Type
    {
        Unknown,
        Logical,
        Tag
    }

    public enum TypeTAG
    {
        NoCommandTag,
        CommandSettingsReconnection,
        CommandSettingsSystemStatus,
        CommandScenari_State,
        CommandEntity_ManualAlarm,
        CommandCamera_RecordingState,
        CommandCamera_MotionState,
        CommandCamera_AlarmedState,
        CommandCamera_MacroState,
        CommandMonitorAlarmed_State
    }

    public enum enumTypeVariable
    {
        Int16,
        Int32,
        Float,
        String
    }

    /// <summary>
    /// Image indexes of the tag tree (Config._ICON_*).
    /// </summary>
    public enum enumImageTree
    {
        TAG_Input_Normal = 1,
        TAG_Input_Boolean = 2,
        SETTINGS = 3,
        Source_Disconnected = 4,
        Source_Connected = 5,
        Security_Camera_ON = 6,
        Scenari_ON = 16,
        Security_Door_Locked = 17,
        Security_Anchor_ON = 18,
        Security_Macro = 19
    }

    public enum enumIconTrayState
    {
        play,
        stop,
        waitDisconnectionClient
    }

    public enum enumOPC_Quality
    {
        STATIC = 0,
        DYNAMIC = 1
    }

    public enum SUBSYSTEMConfigured
    {
        Configured = 0,
        NotConfigured = 1
    }

    public enum SUBSYSTEMConnectionState
    {
        Unknown = -1,
        Connected = 0,
        Disconnected = 1
    }

    public enum SUBSYSTEMScenariState
    {
        Unknown = -1,
        Off = 0,
        On = 1
    }

    public enum SUBSYSTEMonitorAlarmedTile
    {
        Unknown = -1,
        NoCameraAlarmed = 0,
        CameraAlarmed = 1,
        Reset = 0
    }

    public enum SUBSYSTEM_Entity_ManualAlarm
    {
        Unknown = -1,
        Normal = 0,
        Alarmed = 1,
        Alarm = 1
    }

    public enum SUBSYSTEM_Entity_Running
    {
        Unknown = -1,
        Inactive = 0,
        Active = 1
    }

    public enum SUBSYSTEM_Entity_RecordingState
    {
        Unknown = -1,
        OffActivatedByManual = 0,
        OnActivatedByManual = 1,
        OffActivatedBySystem = 2,
        OnActivatedBySystem = 3,
        Stop = 0,
        Start = 1
    }

    public enum SUBSYSTEM_Entity_MotionState
    {
        Unknown = -1,
        Stopped = 0,
        Started = 1,
        Reset = 0
    }

    public enum SUBSYSTEM_Entity_AlarmState
    {
        Unknown = -1,
        NoAlarmed = 0,
        Alarmed = 1,
        Cmd_NoAlarm = 0,
        Cmd_Alarm = 1
    }

    public enum SUBSYSTE_Entity_MacroState
    {
        Unknown = -1,
        Stopped = 0,
        Started = 1,
        Stop = 0,
        Start = 1
    }

    public enum FibroLaser_Gateway_CommandSetCommand
    {
        Unlicensed = -100
    }

    public enum ZoneMessageType
    {
    }
}
