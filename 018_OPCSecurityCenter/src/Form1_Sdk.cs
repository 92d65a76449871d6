/*
 * Turns callbacks from the Security Center SDK into OPC tag updates and shows configured scenarios
 * on monitor tiles. SDK events are matched by GUID to entries of
 * OPCInterface.listSUBSYSTEM[0].listOPC_Entity. The alarm, running, recording, motion or macro
 * field of the matched entry is changed and then published through OPC_TAG_Update. Logon failures
 * are logged and the subsystem is put into its disconnected state. For a scenario, the On or Off
 * logical ID is resolved to an entity of a supported type, and a tile-content XML string is built
 * for it and sent to the scenario's monitor. Lookups return -1 when nothing matches, and callers
 * stop at that point.
 */
namespace OPC_SecurityCenter
{
    using System;
    using System.Data;
    using System.Linq;

    using System.Windows.Forms;

    using Lantedor.Sdk;
    using Lantedor.Sdk.Entities;
    using Lantedor.Sdk.Queries;


    using Microsoft.Win32;


public partial class Form1 : Form
{
    /// <summary>
    /// Picks one of two log wordings and then always calls SecurityCenter_DisconnectedState(0). The
    /// long wording, with setup and network hints, is used when subsystem 0 is not yet Disconnected
    /// or when firstDisconnectionStateActive is set. Repeated failures while the state stays
    /// Disconnected and the flag is false get the short wording.
    /// </summary>
    private void _sdk_LogonFailed(object sender, LogonFailedEventArgs e)
    {
        // Either condition is enough for the long message. For example, a failure while the state
        // is still connected logs the hints even if the flag is already false.
        if((OPCInterface.listSUBSYSTEM[0].ConnectionState != SUBSYSTEMConnectionState.Disconnected) || (OPCInterface.listSUBSYSTEM[0].firstDisconnectionStateActive == true))
        {
            // Clearing the flag here means that later failures in the Disconnected state fall into
            // the short branch, unless something sets the flag again.
            OPCInterface.listSUBSYSTEM[0].firstDisconnectionStateActive = false;
                // The subsystem number is printed as the literal 1, which is index 0 shown
                // one-based, the same way other messages in this file print indexSUBSYSTEM + 1.
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter",
                String.Format("SUBSYSTEM({0} {1}) Logon Failed. Check if the Lantedor Security Center SDK is installed in this Host or if the connection parameters are corrected or if there are network problems. Error: {2}",
                (1), OPCInterface.listSUBSYSTEM[0].strDescription, e.FormattedErrorMessage));
        }
        else
            {
            // Short form without the hints, used for repeated failures while already disconnected.
            OPC_LOG(enumImageLOG.Attention, "SecurityCenter",
                String.Format("SUBSYSTEM({0} {1}) Logon Failed. Error: {2}",
                (1), OPCInterface.listSUBSYSTEM[0].strDescription, e.FormattedErrorMessage));
        }
        /*
        * Set LogOut State
        *
        */
        SecurityCenter_DisconnectedState(0);

    }
    /// <summary>
    /// Writes only a fixed Event-level log entry; nothing is read from the action arguments and no
    /// OPC state changes.
    /// </summary>
    private void _sdk_ActionReceived(object sender, ActionReceivedEventArgs e)
    {
        OPC_LOG(enumImageLOG.Event, "SecurityCenter",
                String.Format("ERROR"));

    }

    /// <summary>
    /// Logs the exception object through its string form at Event level. The handler neither
    /// rethrows nor changes any connection or tag state.
    /// </summary>
    private void _sdk_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        OPC_LOG(enumImageLOG.Event, "SecurityCenter",
                String.Format("ERROR: {0}", e.ExceptionObject));
    }

    
    /// <summary>
    /// Main SDK event dispatcher. It resolves the source entity, logs the event, finds the matching
    /// OPC entity index, updates one state field and publishes it as a tag. All work runs inside a
    /// try block, so an exception at any step is logged as an Error and does not leave the handler.
    /// </summary>
    private void _sdk_EventReceived(object sender, EventReceivedEventArgs e)
    {
        try
        {

            // The event's source GUID is the key for every lookup below. Alarms are matched on
            // alarmGuid, and every other entity goes through the GUID-keyed map.
            Guid addedGuid = e.SourceGuid;
            // GetEntity may return null. In that case the check below skips the whole switch, so
            // the event is neither logged nor applied.
            Entity addedEntity = _sdk.GetEntity(addedGuid);
            EventType addedEventType = e.EventType;

                // All lookups and tag updates in this handler target subsystem index 0.
                int subsystem = 0;

                if (addedEntity != null)
                {
                // Each handled case follows the same pattern: log the event, look up the index,
                // log an error and return on -1, otherwise set the field and push its tag. Nothing
                // follows the switch, so return and break have the same effect.
                switch (addedEventType)
                {
                    // An alarm being raised sets the entity's alarm state to Alarmed. The entity
                    // is found by scanning for a matching alarmGuid, not through the GUID map.
                    case EventType.EntityAlarmed:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}] Entity Alarmed",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                                /*
                                * Entity Alarm  management
                                * */
                                int indexEntity = SecurityCenter_getIndexFromAlarmGUID(subsystem,addedGuid);
                                if (indexEntity == -1)
                                {
                                    str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                    OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                    return;
                                }
                                else
                                {
                                // The value published is read back through get_ManualAlarm rather
                                // than passed directly, so the tag carries whatever the getter
                                // derives from the state just set.
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].set_AlarmState(SUBSYSTEM_Entity_ManualAlarm.Alarmed);
                                // Every OPC_TAG_Update call in this file passes the property, the
                                // current value, the subsystem index and the same two flags, true
                                // and false.
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].manualAlarmProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].get_ManualAlarm(),
                                    subsystem, true, false);
                                }

                                break;
                        }
                    // All three acknowledgement variants return the alarm to Normal and publish it
                    // the same way as the Alarmed case.
                    case EventType.EntityAlarmAcknowledgedOn:
                    case EventType.EntityAlarmAcknowledgedBySelfOn:
                    case EventType.EntityAlarmAcknowledgedByOperatorOn:
                            {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}]  Entity Alarmed ACK",
                               e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                                /*
                                * Entity Alarm  management
                                * */
                                int indexEntity = SecurityCenter_getIndexFromAlarmGUID(subsystem, addedGuid);
                                if (indexEntity == -1)
                                {
                                    str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                    OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                    return;
                                }
                                else
                                {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].set_AlarmState(SUBSYSTEM_Entity_ManualAlarm.Normal);
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].manualAlarmProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].get_ManualAlarm(),
                                    subsystem, true, false);
                                }
                                break;
                        }
                    // A lost camera connection sets running to Inactive and publishes
                    // runningProperty.
                    case EventType.CameraConnectionLostOn:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}] Camera connection Lost Off",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            // Resolved through mapOPC_Entity, keyed by the GUID string.
                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].running = SUBSYSTEM_Entity_Running.Inactive;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].runningProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].running,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // A recovered connection sets running back to Active. It uses the same lookup
                    // and error path as the lost case.
                    case EventType.CameraConnectionRecoveredOn:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}] Camera connection Recovered Off",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].running = SUBSYSTEM_Entity_Running.Active;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].runningProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].running,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // A manually started recording sets recordingState to OnActivatedByManual.
                    case EventType.StartedRecordingOnCameraOn:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}]  Camera",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem,addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState = SUBSYSTEM_Entity_RecordingState.OnActivatedByManual;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingStateProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // A manually stopped recording sets recordingState to OffActivatedByManual.
                    case EventType.StoppedRecordingOnCameraOn:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}]  Camera",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState = SUBSYSTEM_Entity_RecordingState.OffActivatedByManual;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingStateProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // The four system start reasons (motion, schedule, lock, manual recording) all
                    // collapse into OnActivatedBySystem. The specific reason is kept only in the
                    // logged event type name.
                    case EventType.StartedRecordingOnCameraBySystemByMotionOn:
                    case EventType.StartedRecordingOnCameraBySystemByScheduleOn:
                    case EventType.StartedRecordingOnCameraBySystemByLockOn:
                    case EventType.StartedRecordingOnCameraBySystemByManualRecordingOn:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}] Camera",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState = SUBSYSTEM_Entity_RecordingState.OnActivatedBySystem;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingStateProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // Likewise, the four system stop reasons all become OffActivatedBySystem.
                    case EventType.StoppedRecordingOnCameraBySystemByMotionOn:
                    case EventType.StoppedRecordingOnCameraBySystemByScheduleOn:
                    case EventType.StoppedRecordingOnCameraBySystemByLockOn:
                    case EventType.StoppedRecordingOnCameraBySystemByManualRecordingOn:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}] Camera",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState = SUBSYSTEM_Entity_RecordingState.OffActivatedBySystem;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingStateProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].recordingState,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // Motion stopping sets motionState to Stopped and publishes
                    // motionStateProperty.
                    case EventType.MotionStopped:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}]  Camera",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].motionState = SUBSYSTEM_Entity_MotionState.Stopped;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].motionStateProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].motionState,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // Motion starting sets motionState to Started.
                    case EventType.MotionStarted:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}]  Camera",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].motionState = SUBSYSTEM_Entity_MotionState.Started;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].motionStateProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].motionState,
                                    subsystem, true, false);
                            }

                            break;
                        }
                    // Macro entities are resolved through the same GUID-keyed map as cameras,
                    // because that lookup does not filter by entity type.
                    case EventType.MacroStartedOn:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}] Macro started On",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                // Sets macroState to Started and publishes macroStateProperty at
                                // once.
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].macroState = SUBSYSTE_Entity_MacroState.Started;
                                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].macroStateProperty,
                                     OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].macroState,
                                    subsystem, true, false);
                            }

                            break;
                        }

                    // A finished or aborted macro does not change macroState or push a tag here.
                    // The only effect is starting the entity's timerStopMacro.
                    case EventType.MacroFinished:
                    case EventType.MacroAbortedByUser:
                        {
                            string str_event = String.Format("\r\n{0}: {1} on [{2}][{3}][{4}] Macro stopped Off",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name, addedEntity.Guid.ToString());
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);

                            int indexEntity = SecurityCenter_getIndexFromCameraGUID(subsystem, addedGuid);
                            if (indexEntity == -1)
                            {
                                str_event = String.Format("Event Type:[{0}] Entity Name:[{1}][{2}] is not stored into OPC memory", addedEventType, addedEntity.LogicalId, addedEntity.Name);
                                OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_event);
                                return;
                            }
                            else
                            {
                                // Logs the internal index and the stored GUID, so that a mismatch
                                // between the event source and the map entry can be seen in the
                                // log.
                                str_event = String.Format("Macro LogicalId[{0}] Internal Index[{1}] Internal Guid[{2}]", addedEntity.LogicalId,
                                    indexEntity, OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].guid.ToString());
                                OPC_LOG(enumImageLOG.Info, "SecurityCenter", str_event);

                                // Starting the timer is the only state action in this branch.
                                OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[indexEntity].timerStopMacro.Start();
                            }

                            break;
                        }

                    // A password change on any camera starts a full resync. Every camera
                    // configuration is queried, and each matching OPC camera entry gets its
                    // running state aligned with IsOnline. The event's own source entity is not
                    // used to narrow this.
                    case EventType.CameraPasswordChanged:
                        {
                            /*
                             * Get All Camera and Update status
                             *
                             */
                            ReportQuery query = _sdk.ReportManager.CreateReportQuery(ReportType.EntityConfiguration) as EntityConfigurationQuery;
                            ((EntityConfigurationQuery)query).EntityTypeFilter.Clear();
                            ((EntityConfigurationQuery)query).EntityTypeFilter.Add(EntityType.Camera);

                                // Query() returns its results directly. If Success is false, no
                                // camera is updated, but the event is still logged below.
                                QueryCompletedEventArgs results = query.Query();
                                if (results.Success)
                                {
                                // Column 0 of each row is cast to Guid. If that cast or a
                                // GetEntity call throws, the outer catch logs it, the remaining
                                // rows are skipped, and the closing event log is not written.
                                foreach (DataRow row in results.Data.Rows)
                                {
                                    // The entity type is checked again per row even though the
                                    // query filter already asks only for cameras.
                                    EntityType entityTypetmp = _sdk.GetEntity((Guid)row[0]).EntityType;

                                    if (entityTypetmp == EntityType.Camera)
                                    {
                                        // The same entity is fetched a second time and cast with
                                        // as Camera.
                                        var camera = _sdk.GetEntity((Guid)row[0]) as Camera;

                                        var cameraGuid = camera.Guid;
                                        bool cameraIsOnline = camera.IsOnline;

                                        // Linear scan over all OPC entities. The break statements
                                        // below stop at the first camera entry with this GUID, so
                                        // any later duplicate entry is not updated.
                                        for (int i = 0; i < OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity.Count; i++)
                                        {
                                            if ((OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].entityType == EntityType.Camera) &&
                                                (cameraGuid == OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].guid))
                                            {

                                                if (cameraIsOnline == true)
                                                 {      //Online
                                                    // An online camera only triggers a tag write when
                                                    // its stored state is Inactive. For example, a
                                                    // camera already stored as Active and reported
                                                    // online produces no update.
                                                    bool cameraChangeState = OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].running == SUBSYSTEM_Entity_Running.Inactive;
                                                    if (cameraChangeState != false)
                                                    {
                                                        OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].running = SUBSYSTEM_Entity_Running.Active;
                                                        OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].runningProperty,
                                                             OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].running,
                                                             subsystem, true, false);
                                                    }
                                                    break;
                                                }
                                                else
                                                {                         //offline
                                                    // An offline camera is forced to Inactive from any
                                                    // other stored value, and the tag is written only
                                                    // when the value actually changes.
                                                    if (OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].running != SUBSYSTEM_Entity_Running.Inactive)
                                                    {
                                                        OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].running = SUBSYSTEM_Entity_Running.Inactive;
                                                        OPC_TAG_Update(OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].runningProperty,
                                                             OPCInterface.listSUBSYSTEM[subsystem].listOPC_Entity[i].running,
                                                             subsystem, true, false);
                                                    }
                                                    break;
                                                }
                                            }		//camera 
                                        }		//cameraListOPCEntity
                                    }			//case camera
                                }			//for each row
                            }			//if sucess
                            // Logs the password-change event after the resync. This line is not
                            // reached if an exception occurred during the resync.
                            string str_event = String.Format("{0}: {1} on [{2}][{3}] \r\n",
                                    e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                        addedEntity.Name);
                                OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);
                            break;
                        }

                    // Event types without a case are logged only, with no change to OPC state.
                    default:
                        {
                            string str_event = String.Format("{0}: {1} on [{2}][{3}] \r\n",
                                e.Timestamp.ToString(), addedEventType.ToString(), addedEntity.LogicalId,
                                    addedEntity.Name);
                            OPC_LOG(enumImageLOG.Event, "SecurityCenter", str_event);
                        }
                        break;

                }
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, not the stack trace.
            string str_log = String.Format("Exception Event Received: {0}\r\n", ex.Message);
            OPC_LOG(enumImageLOG.Error, "SecurityCenter", str_log);
        }

    }


    /// <summary>
    /// Sends one scenario to its monitor. The command chooses between the scenario's On and Off
    /// logical IDs. That ID is then resolved to an index and an entity type, the matching XML
    /// builder produces tile content, and DisplayInTile shows it on tile 1 of MonitorID.
    /// </summary>
    private void SecurityCenter_DisplayScenarioIntoMonitor(SUBSYSTEMScenariState typeCommand, int indexSUBSYSTEM, int indexScenario)
    {

        var scenario_ID = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ID;
        var scenario_camera_ON_ID = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ScenariOnID;
        var scenario_camera_OFF_ID = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ScenariOffID;

        var scenario_monitor_ID = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].MonitorID;


        // Example: with ScenariOnID 12 and ScenariOffID 15, an On command uses 12. Any other
        // command value uses 15.
        int scenario_entity_ID = 0;
        /*
        * Check command
        * */
        if (typeCommand == SUBSYSTEMScenariState.On)
            scenario_entity_ID = scenario_camera_ON_ID;
        else
            scenario_entity_ID = scenario_camera_OFF_ID;

        // Both values are overwritten by the ref call. entity_Index then indexes the per-type list
        // (listCamera, listCameraSequence, listZone, listMap or listArea), so it has to refer to
        // the list for the type that is returned with it.
        int entity_Index = 0;
        EntityType entity_Type = EntityType.Camera;
        // Stays empty if the resolved type has no builder.
        string str_addView = "";

        /*
        * Filter entites by type in security center
        */
        if (SecurityCenter_getIndexFromLogicalID(indexSUBSYSTEM, 
            scenario_entity_ID, ref entity_Index, ref entity_Type) == 0)
        {
            // The switch dispatches on the resolved type to build the XML content for it.
            switch (entity_Type)
            {
                case EntityType.Camera:
                    str_addView = SecurityCenter_getXMLcontens_CAMERA(indexSUBSYSTEM, entity_Index);
                    break;
                case EntityType.CameraSequence:
                    str_addView = SecurityCenter_getXMLcontens_SEQUENCE(indexSUBSYSTEM, entity_Index);
                    break;
                case EntityType.Zone:
                    str_addView = SecurityCenter_getXMLcontens_ZONE(indexSUBSYSTEM, entity_Index);
                    break;
                case EntityType.Map:
                    str_addView = SecurityCenter_getXMLcontens_MAP(indexSUBSYSTEM, entity_Index);
                    break;
                case EntityType.Area:
                    str_addView = SecurityCenter_getXMLcontens_AREA(indexSUBSYSTEM, entity_Index);
                    break;


                // An unsupported type is logged here. Execution then still reaches DisplayInTile
                // below, with str_addView still empty.
                default:
                    OPC_LOG(enumImageLOG.Error, "SecurityCenter",
                            String.Format("Command: SUBSYSTEM({0} {1}) Scenario( TAG ID({2}) Security Center ID({3}): Command Type ({4}) can not get Entity.",
                            indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ID,
                            scenario_entity_ID, typeCommand));

                    break;
            }

            try
            {
                // The tile number is fixed at 1. Any exception from the SDK call is logged with
                // its full ToString text, including the stack.
                _sdk.ActionManager.DisplayInTile(scenario_monitor_ID, 1, str_addView);
                // The success message is written only when the log detail level is High.
                if (LOGdetail == enumLOGdetail.High)
                    OPC_LOG(enumImageLOG.Info, "SecurityCenter",
                            String.Format("Command: SUBSYSTEM({0} {1}) Scenario( TAG ID({2}) Security Center ID({3}): Command Type ({4}) Completed!",
                        indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ID, scenario_entity_ID, typeCommand));

            }
            catch (Exception ex)
            {
                OPC_LOG(enumImageLOG.Error, "SecurityCenter",
                            String.Format("Command: SUBSYSTEM({0} {1}) Scenario( TAG ID({2}) Security Center ID({3}): Command Type ({4}) Error on Display In Tile '{5}'",
                    indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ID,
                    scenario_entity_ID, typeCommand, ex.ToString()));
            }
            }
            else
            {
                // The lookup failed, so no XML is built and nothing is sent to the monitor.
                OPC_LOG(enumImageLOG.Error, "SecurityCenter",
                        String.Format("Command: SUBSYSTEM({0} {1}) Scenario( TAG ID({2}) Security Center ID({3}): Command Type ({4}) can not get Entity. The Entity supported are: Camera, Sequence, Zone, Map, Area.",
                            indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ID,
                            scenario_entity_ID, typeCommand));
            }


    }

    /// <summary>
    /// Builds a single live video element for one camera inside a TileContentGroup with
    /// Current='1'. The GUID is concatenated in Guid's default string form, for example Camera
    /// ='xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx'.
    /// </summary>
    private string SecurityCenter_getXMLcontens_CAMERA(int indexSUBSYSTEM, int indexEntity)
    {
        var entity_guid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listCamera[indexEntity].Guid;

        string str_xml = "" +
                "<TileContentGroup Current='1'>" +
                "<Contents>" +
                "<VideoContent Camera ='" + entity_guid + "' VideoState ='Live' />" +
                "</Contents></TileContentGroup>";
        return str_xml;
        }

    private string SecurityCenter_getXMLcontens_SEQUENCE(int indexSUBSYSTEM, int indexEntity)
    {

        // The sequence object is taken from listCameraSequence at the resolved index. The GUID on
        // the next line is read from the same entry.
        CameraSequence cameraSequence = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listCameraSequence[indexEntity];
        var entity_guid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listCameraSequence[indexEntity].Guid;


        // Wraps a running SequenceContent around one live VideoContent per camera, in sequence
        // order. A sequence with two cameras yields two VideoContent elements, and an empty
        // sequence yields an empty Contents element.
        string str_xml = "<SequenceContent IsRunning='true' Sequence='" + entity_guid + "'><Contents>";

        for (int i = 0; i < cameraSequence.Cameras.Count; i++)
        {
                // Each sequence item's Camera member supplies the GUID inserted as the Camera
                // attribute.
                var camera_guid = cameraSequence.Cameras[i].Camera;
                str_xml = str_xml +
                "<VideoContent Camera ='" + camera_guid + "' VideoState ='Live' />";
            
        }

        str_xml = str_xml + "</Contents></SequenceContent>";

        return str_xml;
    }

    private string SecurityCenter_getXMLcontens_ZONE(int indexSUBSYSTEM, int indexEntity)
    {
        // The zone is taken from listZone at the resolved index, and its GUID goes into the
        // AccessPointGroup attribute of ZoneContent.
        Zone zone = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listZone[indexEntity];
        var zone_guid = zone.Guid;



        string str_xml = "<ZoneContent AccessPointGroup='" + zone_guid + "'><Contents>";

        // Each entry of zone.Devices is written as a live VideoContent Camera attribute, in list
        // order. A zone without devices yields an empty Contents element.
        for (int i = 0; i < zone.Devices.Count; i++)
        {
            var device_guid = zone.Devices[i];
            str_xml = str_xml +
            "<VideoContent Camera ='" + device_guid + "' VideoState ='Live' />";

        }

        str_xml = str_xml + "</Contents></ZoneContent>";

        return str_xml;
    }
    /// <summary>
    /// A map becomes a single MapContent element inside a TileContentGroup, with no Current
    /// attribute.
    /// </summary>
    private string SecurityCenter_getXMLcontens_MAP(int indexSUBSYSTEM, int indexEntity)
    {
        var map_guid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listMap[indexEntity].Guid;

        string str_xml =  "<TileContentGroup>" +
                    "<Contents>" +
                    "<MapContent Map='" + map_guid + "'/>" +
                    "</Contents></TileContentGroup>";

        return str_xml;
    }

    /// <summary>
    /// An area becomes an AreaContent element keyed by the area GUID, with an empty Contents
    /// element.
    /// </summary>
    private string SecurityCenter_getXMLcontens_AREA(int indexSUBSYSTEM, int indexEntity)
    {
        var area_guid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listArea[indexEntity].Guid;

        string str_xml = "<AreaContent AccessPointGroup='" + area_guid + "'><Contents /></AreaContent>";
        return str_xml;
    }

    /// <summary>
    /// Linear search of listOPC_Entity for an entry whose alarmGuid equals the argument. It returns
    /// the first match, so with duplicate alarm GUIDs the earliest entry wins. It returns -1 when
    /// nothing matches or the list is empty.
    /// </summary>
    private int SecurityCenter_getIndexFromAlarmGUID(int indexSUBSYSTEM, Guid alarmGuid)
    {
        for (int i = 0; i < OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity.Count; i++)
        {
            if (alarmGuid == OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[i].alarmGuid)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Looks up the entity index in mapOPC_Entity using the GUID's default string form as the key.
    /// Lookups only succeed if the map was filled with keys in that same format and letter case.
    /// The lookup is not limited to cameras, which is why the event handler also uses it for
    /// macros.
    /// </summary>
    private int SecurityCenter_getIndexFromCameraGUID(int indexSUBSYSTEM, Guid cameraGuid)
    {
        try
        {
            string str_key = cameraGuid.ToString();
            if (str_key != null && str_key != "")
            {
                // ContainsKey is checked before the indexer, so a missing key never throws here.
                if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_Entity.ContainsKey(str_key))
                    return OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_Entity[str_key];

                // A miss is logged under the "OPC Server" source together with the map's size. The
                // event handler then logs its own "not stored" error, so one miss produces two log
                // entries.
                OPC_LOG(enumImageLOG.Error, "OPC Server",
                        String.Format("Key is NOT stored in the HashMap[count:{0}]: Key:GUID{1}",
                        OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_Entity.Count, str_key));
            }
            return -1;
        }
        catch (Exception ex)
        {
            // Failures such as an out-of-range subsystem index are logged, and the method returns
            // -1 the same way as a miss.
            OPC_LOG(enumImageLOG.Error, "SecurityCenter",
                    String.Format("SUBSYSTEM [{0}]: Get Index from GUID Error. Exception:{1}", indexSUBSYSTEM, ex.Message));
            return -1;
        }
    }
}
}
