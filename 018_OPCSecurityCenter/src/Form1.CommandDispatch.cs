/*
 * Drains the OPC command queue one entry per timer tick and turns each entry into a single
 * Security Center action. The tick handler takes the head of queue_OPC_Command under a lock and
 * hands it to RunSecurityCenterCommand. It removes the entry only after that call returns.
 * RunSecurityCenterCommand matches the command's item handle to a configured tag, reads that tag's
 * subsystem, entity, monitor and tile indices, and picks the action from the tag's TypeTAG.
 * Lookups go through the shared OPCInterface lists and the TagHandle array, and every path writes
 * an entry through OPC_LOG.
 */
using System;
using Lantedor.Sdk;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Threading;
using System.Security.Policy;
using System.Resources;
using System.Net.Mail;
using System.Net.NetworkInformation;
using OPC_SecurityCenter.Properties;
using dorronor.BRADATO.OPC.Library;

namespace OPC_SecurityCenter
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Resolves the command's item handle to a tag by scanning OPCInterface.listTags in order.
        /// Every matched branch sets bFound, so at most one tag is acted on. When no tag matches,
        /// the method returns without acting or logging anything.
        /// </summary>
        public void RunSecurityCenterCommand(OPC_Command opcCommande)
        {
            uint idItem = opcCommande.hItem;
            Object value = opcCommande.Value;

            // The breaks inside the switch only leave the switch, not the for loop, so this flag
            // is what ends the scan; it is tested at the top of the next pass.
            bool bFound = false;
            for (int i = 0; i < OPCInterface.listTags.Count; i++)
            {
                if (bFound) break;
                // The try is per tag, so a bad value or an out-of-range index is logged instead of
                // escaping. Because the catch also sets bFound, the scan stops there too.
                try
                {
                    // TagHandle is indexed by the tag's intIndexTags, not by i, so the order of
                    // listTags does not have to match the handle array.
                    if (idItem == TagHandle[OPCInterface.listTags[i].intIndexTags])
                    {
                        // These indices are used directly against listSUBSYSTEM and its entity and
                        // scenario lists. If one is out of range, the throw happens in the log
                        // formatting below, before any Security Center call, and lands in the
                        // catch.
                        int indexSUBSYSTEM = OPCInterface.listTags[i].indexSUBSYSTEM;
                        int indexEntity = OPCInterface.listTags[i].indexEntity;
                        int indexMonitor = OPCInterface.listTags[i].keyMonitor;
                        int indexTile = OPCInterface.listTags[i].keyTile;
                        int indexView = OPCInterface.listTags[i].intInput;
                        TypeTAG enumTipo = OPCInterface.listTags[i].enumIsWrite;

                        // Each case converts the written value with Convert.ToInt32 and casts it
                        // to that case's enum. The cast accepts any integer, so an undefined
                        // number reaches the not-valid branch. A value that cannot be converted,
                        // such as non-numeric text, throws and is logged by the catch.
                        switch (enumTipo)
                        {
                            // Both settings tags pass the converted integer straight on, with no
                            // range check or log entry in this method.
                            case TypeTAG.CommandSettingsReconnection:
                                OPC_CommandChangeReconnectionFrequency(System.Convert.ToInt32(value));
                                bFound = true;
                                break;

                            case TypeTAG.CommandSettingsSystemStatus:
                                OPC_CommandChangeSystemUpdate(System.Convert.ToInt32(value));
                                bFound = true;
                                break;

                            case TypeTAG.CommandScenari_State:
                                SUBSYSTEMScenariState subSystemScenariState = (SUBSYSTEMScenariState)System.Convert.ToInt32(value);
                                // Anything other than On or Off is logged and dropped. The break
                                // here leaves the switch, not the loop.
                                if (subSystemScenariState != SUBSYSTEMScenariState.On && subSystemScenariState != SUBSYSTEMScenariState.Off)
                                {
                                    // The subsystem number is shown one-based, so indexSUBSYSTEM 0
                                    // appears as SUBSYSTEM(1 ...). Scenarios are named by their
                                    // ID, while the other entity cases use logicalId.
                                    OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) SCENARIO ({2}) no valid", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexEntity].ID));
                                    bFound = true;
                                    break;
                                }
                                if (subSystemScenariState == SUBSYSTEMScenariState.On)
                                {
                                    OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) SCENARIO ({2}) ON", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexEntity].ID));
                                    SecurityCenter_Scenario_setCommand(SUBSYSTEMScenariState.On, indexSUBSYSTEM, indexEntity);
                                    bFound = true;
                                    break;
                                }
                                // Only Off can reach this point, because the first check rejected
                                // every value except On and Off.
                                OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) SCENARIO ({2}) OFF", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexEntity].ID));
                                SecurityCenter_Scenario_setCommand(SUBSYSTEMScenariState.Off, indexSUBSYSTEM, indexEntity);
                                bFound = true;

                                break;

                            case   TypeTAG.CommandEntity_ManualAlarm:
                                SUBSYSTEM_Entity_ManualAlarm entity_manualAlarm = (SUBSYSTEM_Entity_ManualAlarm)System.Convert.ToInt32(value);
                                // Alarm is the only value this case acts on; any other value is
                                // logged as not valid and nothing is sent.
                                if (entity_manualAlarm == SUBSYSTEM_Entity_ManualAlarm.Alarm)
                                {
                                    OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) ENTITY ({2}) ALARM", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                    SecurityCenter_Alarm_setCommand(indexSUBSYSTEM, indexEntity);
                                    bFound = true;
                                    break;
                                }
                                OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) ENTITY ({2}) no valid", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                bFound = true;
                                break;

                            // Start and Stop map to separate calls. Each logs before calling, so
                            // the log entry exists even when the call then throws.
                            case TypeTAG.CommandCamera_RecordingState:
                                SUBSYSTEM_Entity_RecordingState entity_RecordingState = (SUBSYSTEM_Entity_RecordingState)System.Convert.ToInt32(value);
                                switch (entity_RecordingState)
                                {
                                    case SUBSYSTEM_Entity_RecordingState.Start:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) CAMERA ({2}) START RECORDING", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        SecurityCenter_StartRecording(indexSUBSYSTEM, indexEntity);
                                        bFound = true;
                                        break;
                                    case SUBSYSTEM_Entity_RecordingState.Stop:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) CAMERA ({2}) STOP RECORDING", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        SecurityCenter_StopRecording(indexSUBSYSTEM, indexEntity);
                                        bFound = true;
                                        break;

                                    default:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) ENTITY ({2}) no valid", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        bFound = true;
                                        break;
                                }
                                break;

                            case TypeTAG.CommandCamera_MotionState:
                                SUBSYSTEM_Entity_MotionState entity_MotionState = (SUBSYSTEM_Entity_MotionState)System.Convert.ToInt32(value);
                                // Reset is the only accepted motion value; anything else is logged
                                // as not valid.
                                if (entity_MotionState == SUBSYSTEM_Entity_MotionState.Reset)
                                {
                                    OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) CAMERA ({2}) RESET MOTION", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                    SecurityCenter_ResetMotionState(indexSUBSYSTEM, indexEntity);
                                    bFound = true;
                                    break;
                                }
                                OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) ENTITY ({2}) no valid", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                bFound = true;
                                break;

                            case TypeTAG.CommandCamera_AlarmedState:
                                SUBSYSTEM_Entity_AlarmState entity_AlarmState = (SUBSYSTEM_Entity_AlarmState)System.Convert.ToInt32(value);
                                // Cmd_Alarm and Cmd_NoAlarm go to two different Security Center
                                // calls on the same entity; other values are only logged.
                                switch (entity_AlarmState)
                                {
                                    case SUBSYSTEM_Entity_AlarmState.Cmd_Alarm:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) CAMERA ({2}) Alarm On", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        SecurityCenter_AlarmState(indexSUBSYSTEM, indexEntity);
                                        bFound = true;
                                        break;
                                    case SUBSYSTEM_Entity_AlarmState.Cmd_NoAlarm:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) CAMERA ({2}) Alarm Off", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        SecurityCenter_NoAlarmState(indexSUBSYSTEM, indexEntity);
                                        bFound = true;
                                        break;

                                    default:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) ENTITY ({2}) no valid", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        bFound = true;
                                        break;
                                }
                                break;

                            // Macros are looked up in listOPC_Entity by indexEntity, like cameras,
                            // and are logged by their logicalId under MACRO.
                            case TypeTAG.CommandCamera_MacroState:
                                SUBSYSTE_Entity_MacroState subsyste_Entity_MacroState = (SUBSYSTE_Entity_MacroState)System.Convert.ToInt32(value);
                                switch (subsyste_Entity_MacroState)
                                {
                                    case SUBSYSTE_Entity_MacroState.Start:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) MACRO ({2}) START", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        SecurityCenter_Macro_Start(indexSUBSYSTEM, indexEntity);
                                        bFound = true;
                                        break;
                                    case SUBSYSTE_Entity_MacroState.Stop:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) MACRO ({2}) STOP", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        SecurityCenter_Macro_Stop(indexSUBSYSTEM, indexEntity);
                                        bFound = true;
                                        break;

                                    default:
                                        OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) MACRO ({2}) no valid", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId));
                                        bFound = true;
                                        break;
                                }
                                break;

                            // Monitor tile reset uses keyMonitor and keyTile instead of
                            // indexEntity. The log shows those keys raw, without the one-based
                            // shift applied to the subsystem.
                            case TypeTAG.CommandMonitorAlarmed_State:
                                SUBSYSTEMonitorAlarmedTile subsystemonitorAlarmedTile = (SUBSYSTEMonitorAlarmedTile)System.Convert.ToInt32(value);
                                if (subsystemonitorAlarmedTile == SUBSYSTEMonitorAlarmedTile.Reset)
                                {
                                    OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1})  Monitor Alarmed ({2}) Tile ({3}) RESET", (indexSUBSYSTEM + 1), OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, indexMonitor, indexTile));
                                    SecurityCenter_ResetMonitorAlarmed(indexSUBSYSTEM, indexMonitor, indexTile);
                                    bFound = true;
                                    break;
                                }
                                OPC_LOG(enumImageLOG.Command, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}) Monitor Alarmed ({2}) no valid", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription, indexMonitor));
                                bFound = true;
                                break;

                            // Any TypeTAG without a case above is logged at Error level rather
                            // than Command, and it still ends the scan.
                            default:
                                OPC_LOG(enumImageLOG.Error, "OPC Server", string.Format("COMMAND: SUBSYSTEM({0} {1}): no valid.", indexSUBSYSTEM + 1, OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription));
                                bFound = true;
                                break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. The caller still removes the command
                    // afterwards, so a failed command is not retried.
                    OPC_LOG(enumImageLOG.Error, "OPC Server", String.Format("My Write Callback command error. Exception:{0}", ex.Message));
                    bFound = true;
                }
            }
        }

        /// <summary>
        /// Processes at most one queued command per tick, taking it from the head of the list.
        /// </summary>
        private void GUI_Timer_Command_Tick(object sender, EventArgs e)
        {
            // With no licence or an expired demo, every tick returns here, and this handler leaves
            // queued commands untouched.
            if(OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None)
            {
                return;
            }

            // lock_TimerCommand makes a tick that arrives while an earlier one is still running
            // skip its work. The flag is cleared after the try/catch, and because the catch takes
            // every exception, it is always reset.
            if (lock_TimerCommand == false)
            {
                lock_TimerCommand = true;
                try
                {
                    // The whole command runs while the queue lock is held. Any other code that
                    // locks queue_OPC_Command waits until the Security Center action returns.
                    lock (queue_OPC_Command)
                    {
                        int count = queue_OPC_Command.Count;
                        if (count > 0)
                        {
                            // Reads the head without removing it, so the entry stays in the queue
                            // while it executes.
                            OPC_Command opccommand = queue_OPC_Command[0];
                            OPC_LOG(enumImageLOG.Command, "OPC Server", String.Format("Command queue [count:{0}]. Command Item:[{1}] Value:[{2}]. In elaboration ...", count, opccommand.hItem.ToString(), opccommand.Value));

                            // Removal comes after the run. RunSecurityCenterCommand catches its
                            // own per-tag exceptions, so even a failed command is removed here.
                            RunSecurityCenterCommand(opccommand);
                            queue_OPC_Command.RemoveAt(0);
                            // The count is read again so the completion log shows the remaining
                            // length; for example, 3 before the run gives 2 here.
                            count = queue_OPC_Command.Count;

                            OPC_LOG(enumImageLOG.Command, "OPC Server", String.Format("Command queue [count:{0}]. Command Item:[{1}] Value:[{2}]. Completed!", count, opccommand.hItem.ToString(), opccommand.Value));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions raised here, including any from formatting the log lines above,
                    // are logged under the Command image and do not stop the timer.
                    OPC_LOG(enumImageLOG.Command, "SecurityCenter", String.Format("Command timer exception:{0}", ex.Message));
                }
                lock_TimerCommand = false;
            }
        }
        /// <summary>
        /// Disposes the designer's components container only when disposing is true, then lets the
        /// base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
