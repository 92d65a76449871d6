/*
 * Keeps per-entity OPC state and shows alarmed cameras on monitor tiles. OPC_Entity pairs each
 * state value (manual alarm, running, recording, motion, alarm, macro) with a PropertyTAG, starts
 * every value at Unknown, and uses a timer that resets the macro state to Stopped and pushes 0 to
 * its tag. OPC_MonitorAlarmedCamera spreads alarmed camera Guids round-robin over tiles numbered
 * from 1, shows them through the SDK action manager and cycles a timer through tiles holding
 * several cameras. getFirstTileFree picks the next tile and the cycle length.
 * setDefaultAlarmMonitor must run before anything is displayed, because it supplies the SDK
 * engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using Lantedor.Sdk;
using Lantedor.Sdk.Entities;
using System.Timers;


namespace OPC_SecurityCenter
{
    /// <summary>
    /// Each state field has a matching PropertyTAG field; logging and OPC tag updates go through
    /// the owning Form1.
    /// </summary>
    public class OPC_Entity
    {
        public EntityType entityType; 
        public int logicalId; 
        public string name; 
        public PropertyTAG nameProperty; 
        public Guid guid; 
        
        SUBSYSTEM_Entity_ManualAlarm manualAlarm;
        public PropertyTAG manualAlarmProperty;

        public Lantedor.Sdk.Entities.Entity entity;
        public Guid alarmGuid;

        Form1 mainForm;
        public int intDefault_Value_TAG;
        public SUBSYSTEM_Entity_Running running;
        public PropertyTAG runningProperty;
        public SUBSYSTEM_Entity_RecordingState recordingState;
        public PropertyTAG recordingStateProperty;
        public SUBSYSTEM_Entity_MotionState motionState;
        public PropertyTAG motionStateProperty;
        public SUBSYSTEM_Entity_AlarmState alarmedState;
        public PropertyTAG alarmedStateProperty;

        
        
        /// <summary>
        /// Index into the OPC_MonitorAlarmed list given to the first constructor; the second
        /// constructor leaves it at 0.
        /// </summary>
        public int indextMonitorAlarmed;


        public SUBSYSTE_Entity_MacroState macroState;
        public PropertyTAG macroStateProperty;
        /// <summary>
        /// intervallo NON MODIFICABILE
        /// </summary>
        public int _INTERVAL_STOP_MACRO = 5000;
        /// <summary>
        /// Not started by either constructor; both hook Elapsed and set the interval, and the
        /// handler stops it after a successful reset.
        /// </summary>
        public System.Timers.Timer timerStopMacro = new System.Timers.Timer();

        /// <summary>
        /// Constructor use if NOT used SecurityCenter server connect.
        /// </summary>
        public OPC_Entity(Form1 _mainForm, int _intDefault_Value_TAG, int _logicalId, string _Guid, int _type, string _name, List<OPC_MonitorAlarmed> listOPC_monitorAlarmed)
        {
            // mapping timer StopMacro -----
            timerStopMacro.Elapsed += new ElapsedEventHandler(OnTimerStopMacroEvent);
            // The interval is copied once here, so later changes to _INTERVAL_STOP_MACRO affect
            // only the logged value, not the timer.
            timerStopMacro.Interval = _INTERVAL_STOP_MACRO;

            mainForm = _mainForm;
            
            intDefault_Value_TAG = _intDefault_Value_TAG;

            logicalId = _logicalId;
            // Any parse failure of the Guid text is swallowed and the default Guid is kept instead
            // of failing construction.
            try
            {
                guid = new Guid(_Guid);
            }
            catch 
            {
                guid = new Guid();
            }
            name = _name;
            nameProperty = new PropertyTAG();
            
            // The integer is narrowed to a byte before the enum cast, so only its low byte selects
            // the EntityType.
            entityType = (EntityType)(byte)_type;

            manualAlarm = SUBSYSTEM_Entity_ManualAlarm.Unknown;
            manualAlarmProperty = new PropertyTAG();

            running = SUBSYSTEM_Entity_Running.Unknown;
            runningProperty = new PropertyTAG();

            recordingState = SUBSYSTEM_Entity_RecordingState.Unknown;
            recordingStateProperty = new PropertyTAG();

            motionState = SUBSYSTEM_Entity_MotionState.Unknown;
            motionStateProperty = new PropertyTAG();

            alarmedState = SUBSYSTEM_Entity_AlarmState.Unknown;
            alarmedStateProperty = new PropertyTAG();


            indextMonitorAlarmed = 0;
            // There is no break, so the last matching camera wins: matches at indexes 1 and 3 give
            // 3; no match leaves 0.
            for (int i = 0; i < listOPC_monitorAlarmed.Count; i++)
            {
                if (listOPC_monitorAlarmed[i].logicalIdCamera == logicalId)
                {
                    indextMonitorAlarmed = i;
                }
            }

            macroState = SUBSYSTE_Entity_MacroState.Unknown;
            macroStateProperty = new PropertyTAG();

        }
        /// <summary>
        /// Constructor use if used SecurityCenter server connect with alarm Guid List read from XML files.
        /// </summary>
        public OPC_Entity(Form1 _mainForm, int _intDefault_Value_TAG, Entity _entity, List<XML_Alarm> listXML_Alarm)
        {
            // mapping timer StopMacro -----
            timerStopMacro.Elapsed += new ElapsedEventHandler(OnTimerStopMacroEvent);
            timerStopMacro.Interval = _INTERVAL_STOP_MACRO;
            
            mainForm = _mainForm;
            intDefault_Value_TAG = _intDefault_Value_TAG;

            Guid alarmGUID = new Guid();
            // A null list or no match leaves alarmGuid at its default; the break makes the first
            // match win. Matching compares strings against Guid.ToString(), which is lowercase and
            // hyphenated, so differently formatted XML text never matches.
            if (listXML_Alarm!=null)
            {
                for (int i = 0; i < listXML_Alarm.Count; i++)
                {
                    if (listXML_Alarm[i].entityGUID == _entity.Guid.ToString())
                    {
                        // new Guid throws FormatException on unparsable text, and nothing here
                        // catches it.
                        alarmGUID = new Guid(listXML_Alarm[i].alarmGUID);
                        break;
                    }
                }
            }

            // LogicalId is nullable; a missing value is stored as -1.
            if (_entity.LogicalId != null)
                logicalId = (int)_entity.LogicalId;
            else
                logicalId = -1;
            guid = _entity.Guid;
            name = _entity.Name;
            nameProperty = new PropertyTAG();


            manualAlarm = SUBSYSTEM_Entity_ManualAlarm.Unknown;
            manualAlarmProperty = new PropertyTAG();

            entity = _entity;
            entityType = _entity.EntityType;
            alarmGuid = alarmGUID;

            running = SUBSYSTEM_Entity_Running.Unknown;
            recordingState = SUBSYSTEM_Entity_RecordingState.Unknown;
            motionState = SUBSYSTEM_Entity_MotionState.Unknown;

            runningProperty = new PropertyTAG();
            recordingStateProperty = new PropertyTAG();
            motionStateProperty = new PropertyTAG();

            // Only cameras get a running state from the SDK, looked up again by guid and read from
            // IsOnline; other types stay Unknown.
            if (_entity != null && entityType == EntityType.Camera)
            {
                if (!((_mainForm._sdk.GetEntity(guid) as Camera).IsOnline))
                    running = SUBSYSTEM_Entity_Running.Inactive;
                else
                    running = SUBSYSTEM_Entity_Running.Active;
            }

            alarmedState = SUBSYSTEM_Entity_AlarmState.Unknown;
            alarmedStateProperty = new PropertyTAG();


            macroState = SUBSYSTE_Entity_MacroState.Unknown;
            macroStateProperty = new PropertyTAG();

        }
        /// <summary>
        /// Raised on a thread-pool thread by System.Timers.Timer. Uses entity, which only the
        /// second constructor assigns; any exception is logged as an error and not rethrown.
        /// </summary>
        private void OnTimerStopMacroEvent(Object source, ElapsedEventArgs e)
        {
            try
            {
                int currentInterval = _INTERVAL_STOP_MACRO;
                string strLog = string.Format("Reset Macro (after {0} ms on Macro Completed): LogicalId[{1}] GUID[{2}] set value from (1) to (0)", currentInterval, entity.LogicalId, entity.Guid.ToString());
                mainForm.OPC_LOG(enumImageLOG.Info, "SecurityCenter", strLog);

                timerStopMacro.Stop();
                macroState = SUBSYSTE_Entity_MacroState.Stopped;
                mainForm.OPC_TAG_Update(macroStateProperty, macroState, 0, true, false);

            }
            catch (Exception ex)
            {
                string strLog = string.Format("Macro reset Exception:{0}", ex.Message);
                mainForm.OPC_LOG(enumImageLOG.Error, "SecurityCenter", strLog);
            }
        }

        /// <summary>
        /// Stores the value only; nothing is pushed to the tag here, and get_ManualAlarm reads it
        /// later.
        /// </summary>
        public void set_AlarmState(SUBSYSTEM_Entity_ManualAlarm _alarmState)
        {
            manualAlarm = _alarmState;
        }

        /// <summary>
        /// Return value manual alarm.
        /// </summary>
        public Int16 get_ManualAlarm()
        {
            Int16 intRetur = -1;
            // The real value is returned only while the demo runs, or when both the tag and the
            // application are licensed.
            if (mainForm.OPC_LicenseState == LicenseState.DEMOversionRunning
                || (manualAlarmProperty.isLicensed == enumTypeTAGstate_License.Licensed && mainForm.OPC_LicenseState == LicenseState.Licensed))
            {
                // Unknown maps to the configured default; Convert.ToInt16 throws OverflowException
                // if that default is outside -32768..32767.
                if (manualAlarm == SUBSYSTEM_Entity_ManualAlarm.Unknown)
                    intRetur = Convert.ToInt16(intDefault_Value_TAG);
                else
                    intRetur = Convert.ToInt16(manualAlarm);
            }
            else
            {
                // Outside the license rule the Unlicensed member of the gateway command enum is
                // returned, whatever the alarm state.
                intRetur = Convert.ToInt16(FibroLaser_Gateway_CommandSetCommand.Unlicensed);
            }
            return intRetur;
        }

        /// <summary>
        /// Restore description "value" parameters.
        /// </summary>
        public string getDescription(string value)
        {
            string strReturn = string.Empty;
            // The default value is checked first, so if the default were 0, "0" would read as
            // "Unknown", not "Off". Unmatched text yields an empty string.
            if (value == intDefault_Value_TAG.ToString())
                strReturn = "Unknown";
            else if (value == "-100")
                strReturn = "Unlicensed";
            else if (value == "0")
                strReturn = "Off";
            else if (value == "1")
                strReturn = "On";
            
            return strReturn;
        }


        // Property list --------------------------------------------------------
        public string EntityName { get { return string.Format("[{0} {1}] {2}", logicalId, entityType.ToString(), name); } }
        public OPC_Entity EntitySelf { get { return this; } }



    } // end class OPC_Entity

    /// <summary>
    /// Result of getFirstTileFree: tileId is the 1-based tile for the next camera, numCycle the
    /// highest 0-based index any tile list reaches.
    /// </summary>
    public class FirstTileFree
    {
        public int tileId;
        public int numCycle;

        public FirstTileFree(int _tileId, int _numCycle)
        {
            tileId = _tileId;
            numCycle = _numCycle;
        }
    }
    /// <summary>
    /// Class per la gestione dei monitor monitorAlarmmed in SecurityCenter
    /// </summary>
    public class OPC_MonitorAlarmedCamera
    {
        public Form1 main;
        /// <summary>
        /// Null until setDefaultAlarmMonitor assigns it; displayCameraOnTile depends on it.
        /// </summary>
        public Lantedor.Sdk.Engine sdk;

        /// <summary>
        /// lista guid di camere in allarme da visualizzare
        /// </summary>
        private List<Guid> listCamerasAlarmed;
        
        /// <summary>
        /// dicionario stati delle tiles
        /// </summary>
        public List<SUBSYSTEMonitorAlarmedTile> state;
        /// <summary>
        /// Parallel to state; tile N uses index N-1 in both lists.
        /// </summary>
        public List<PropertyTAG> stateProperty;

        public int logicalIdMonitor;
        public int numberMaxCameraOnMonitor;
        public int delayCameraAlarmedCyclical;
        public int logicalIdCameraDefaultMonitorAlarmed;
        public Guid guidCameraDefaultMonitorAlarmed;

        /// <summary>
        /// Keyed by tile id 1..numberMaxCameraOnMonitor; each list holds that tile's cameras in the
        /// order they cycle.
        /// </summary>
        public Dictionary<int, List<Guid>> listLogicalIdCamerasAlarmed;

        /// <summary>
        /// Position shown in every tile list on the next timer tick; numTotCyle is the highest
        /// position before wrapping to 0.
        /// </summary>
        public int indexCounterTimerCycleTile;
        public int numTotCyle;

        public System.Timers.Timer timerCycleTile = new System.Timers.Timer();

        public OPC_MonitorAlarmedCamera(Form1 _main, int _logicalIdMonitor, int _numberMaxCameraOnMonitor, int _delayCameraAlarmedCyclical, int _logicalIdCameraDefaultMonitorAlarmed)
        {
            main = _main;
            logicalIdMonitor = _logicalIdMonitor;
            numberMaxCameraOnMonitor = _numberMaxCameraOnMonitor;
            logicalIdCameraDefaultMonitorAlarmed = _logicalIdCameraDefaultMonitorAlarmed;
            // Delays under one second are raised to 1000 ms, so 500 becomes 1000.
            if (_delayCameraAlarmedCyclical < 1000)
                delayCameraAlarmedCyclical = 1000;
            else
                delayCameraAlarmedCyclical = _delayCameraAlarmedCyclical;

            listCamerasAlarmed = new List<Guid>();
            listLogicalIdCamerasAlarmed = new Dictionary<int, List<Guid>>();

            state = new List<SUBSYSTEMonitorAlarmedTile>();
            stateProperty = new List<PropertyTAG>();
            // With a maximum of 0 no tiles exist, and the modulo in getFirstTileFree then throws
            // DivideByZeroException.
            for (int i = 0; i < numberMaxCameraOnMonitor; i++)
            {
                state.Add(SUBSYSTEMonitorAlarmedTile.NoCameraAlarmed);
                stateProperty.Add(new PropertyTAG());

                List<Guid> listGuid = new List<Guid>();
                int logicalIdTile = i + 1;
                listLogicalIdCamerasAlarmed.Add(logicalIdTile, listGuid);
            }


            indexCounterTimerCycleTile = 0;
            numTotCyle = 0;


            // mapping timer cycle tile -------------------------------------
            timerCycleTile.Elapsed += new ElapsedEventHandler(OnTimerCycleTileEvent);
            timerCycleTile.Interval = delayCameraAlarmedCyclical;
            // Stays off until some tile holds more than one camera, as started by the add and
            // remove methods.
            timerCycleTile.Enabled = false;


        }



        /// <summary>
        /// Derived from the tile's camera list, not from the state list; tileID is 1-based and an
        /// unknown key throws KeyNotFoundException.
        /// </summary>
        public SUBSYSTEMonitorAlarmedTile getState(int tileID)
        {
            SUBSYSTEMonitorAlarmedTile toReturn = SUBSYSTEMonitorAlarmedTile.Unknown;
            if (listLogicalIdCamerasAlarmed[tileID].Count>0)
                toReturn = SUBSYSTEMonitorAlarmedTile.CameraAlarmed;
            else
                toReturn = SUBSYSTEMonitorAlarmedTile.NoCameraAlarmed;

            return toReturn;
        }
        public void setState(int tileID, SUBSYSTEMonitorAlarmedTile value)
        {
            int index = tileID - 1;
            // Writes through the instance registered for this monitor id in the first subsystem's
            // map, then pushes the tag's Int16 value.
            main.OPCInterface.listSUBSYSTEM[0].mapOPC_MonitorAlarmedCamera[logicalIdMonitor].state[index] = value;
            main.OPC_TAG_Update(
                main.OPCInterface.listSUBSYSTEM[0].mapOPC_MonitorAlarmedCamera[logicalIdMonitor].stateProperty[index],
                main.OPCInterface.listSUBSYSTEM[0].get_Int16_Value(
                  main.OPCInterface.listSUBSYSTEM[0].mapOPC_MonitorAlarmedCamera[logicalIdMonitor].stateProperty[index],
                  Convert.ToInt16(main.OPCInterface.listSUBSYSTEM[0].mapOPC_MonitorAlarmedCamera[logicalIdMonitor].state[index])), 0, true, false);
        }

        private int getNumCamerasAlarmed()
        {
            int numCamAlarmed = 0;
            for (int i = 0; i < numberMaxCameraOnMonitor; i++)
            {
                int log = i + 1;
                numCamAlarmed = numCamAlarmed + listLogicalIdCamerasAlarmed[log].Count;
            }

            return numCamAlarmed;
        }
        /// <summary>
        /// Example with 3 tiles and 7 cameras: tile 1 holds 3, tiles 2 and 3 hold 2, numTotCyle is
        /// 2; ticks show indexes 0, 1, 2, and at index 2 only tile 1 changes.
        /// </summary>
        private void OnTimerCycleTileEvent(Object source, ElapsedEventArgs e)
        {
            for (int i = 0; i < numberMaxCameraOnMonitor; i++)
            {
                int idTile = i + 1;
                int numCamerasOnThisTile = listLogicalIdCamerasAlarmed[idTile].Count;
                if (indexCounterTimerCycleTile < numCamerasOnThisTile)
                {
                    Guid guidCamera = listLogicalIdCamerasAlarmed[idTile][indexCounterTimerCycleTile];
                    displayCameraOnTile(guidCamera, idTile);
                }
            }
            // The counter runs 0..numTotCyle inclusive, then wraps to 0.
            if (indexCounterTimerCycleTile < numTotCyle)
                indexCounterTimerCycleTile = indexCounterTimerCycleTile + 1;
            else
                indexCounterTimerCycleTile = 0;

        }




        private void displayCameraOnTile(Guid guidCamera, int tile)
        {
            string strDisp;
            // Guid.Empty produces a content group with no contents, which leaves the tile blank.
            if (guidCamera == Guid.Empty)
                strDisp = SecurityCenter_getXMLcontens_CAMERA_EMPTY();
            else
                strDisp = SecurityCenter_getXMLcontens_CAMERA(guidCamera);

            // Requires sdk, which setDefaultAlarmMonitor supplies.
            sdk.ActionManager.DisplayInTile(logicalIdMonitor, tile, strDisp);
        }



        /// <summary>
        /// Fills every tile with the default camera and keeps the engine for all later displays.
        /// </summary>
        public void setDefaultAlarmMonitor(Lantedor.Sdk.Engine _sdk, Guid guidDefaultCamera)
        {
            sdk = _sdk;
            guidCameraDefaultMonitorAlarmed = guidDefaultCamera;
            for (int i = 0; i < numberMaxCameraOnMonitor; i++)
            {
                displayCameraOnTile(guidCameraDefaultMonitorAlarmed, i+1);
            }
        }

        /// <summary>
        /// Reset Default camera
        /// </summary>
        public void resetTile(int tileId)
        {
            // Only the display and state are reset; the tile's camera list is left as it is.
            displayCameraOnTile(guidCameraDefaultMonitorAlarmed, tileId);
            setState(tileId, SUBSYSTEMonitorAlarmedTile.NoCameraAlarmed);
        }

        /// <summary>
        /// @return true se l'aggiunta è avvenuta con successo
        /// </summary>
        public bool addCameraInMonitorAlarmed(Guid guidCamera)
        {
            bool isAlreadyAdded = false;
            // The break ends only the inner loop; the outer loop keeps scanning, which does not
            // change the result.
            for (int i = 0; i < listLogicalIdCamerasAlarmed.Count; i++)
            {
                int log = i + 1;
                for (int j = 0; j < listLogicalIdCamerasAlarmed[log].Count; j++)
                {
                    Guid searchGUID = listLogicalIdCamerasAlarmed[log][j];
                    if (guidCamera == searchGUID)
                    {
                        isAlreadyAdded = true;
                        break;
                    }
                }
            }
            if (!isAlreadyAdded)
            {
                lock (listCamerasAlarmed)
                {
                    listCamerasAlarmed.Add(guidCamera);
                }
                // Computed before the add, so cameras go round-robin: with 3 tiles the 4th camera
                // (count 3) lands on tile 3 % 3 + 1 = 1.
                FirstTileFree firstTileFree = getFirstTileFree();
                int tileId = firstTileFree.tileId;
                
                List<Guid> listGuids = listLogicalIdCamerasAlarmed[tileId];
                listGuids.Add(guidCamera);
                listLogicalIdCamerasAlarmed[tileId] = listGuids;
                setState(tileId, SUBSYSTEMonitorAlarmedTile.CameraAlarmed);
                
                // controlla se il timer è in stallo e se lo deve fare partire
                firstTileFree = getFirstTileFree();
                // Recomputed after the add, so it counts the new camera.
                numTotCyle = firstTileFree.numCycle;

                // With one camera per tile there is nothing to cycle, so it is shown at once. If
                // the timer is already running, the new camera appears when the cycle reaches its
                // position.
                if (numTotCyle == 0)
                {
                    displayCameraOnTile(guidCamera, tileId);
                }
                else if (!timerCycleTile.Enabled)
                {
                    displayCameraOnTile(guidCamera, tileId);
                    timerCycleTile.Start();
                }
                return true;
            }

            return false;
        }

        public bool removeCameraInMonitorAlarmed(Guid guidCamera)
        {
            // Only the first matching Guid is removed; false means it was not listed.
            lock (listCamerasAlarmed)
            {
                for (int i = 0; i < listCamerasAlarmed.Count; i++)
                {
                    if (listCamerasAlarmed[i] == guidCamera)
                    {
                        timerCycleTile.Stop();
                        main.OPC_LOG(enumImageLOG.Attention, "SecurityCenter",
                            string.Format("Remove Camera [{0}] from MONITOR[{1}] Cameras allarmed on this monitor:{2}. in progress...",
                            guidCamera, logicalIdMonitor, listCamerasAlarmed.Count));
                        listCamerasAlarmed.RemoveAt(i);

                        // svuota la lista delle guid delle tiles
                        int numTile = listLogicalIdCamerasAlarmed.Count;
                        for (int j = 0; j < numTile; j++)
                        {
                            int log = j + 1;
                            listLogicalIdCamerasAlarmed[log].Clear();
                        }


                        // ripopola la lista delle guid tiles
                        for (int k = 0; k < listCamerasAlarmed.Count; k++)
                        {
                            Guid guidSearch = listCamerasAlarmed[k];
                            // Remaining cameras are dealt round-robin again: A, B, C, D over 3
                            // tiles give tile 1 A and D, tile 2 B, tile 3 C.
                            int tileId = (k % numTile) + 1;
                            listLogicalIdCamerasAlarmed[tileId].Add(guidSearch);
                        }


                        // visualizza la prima telecamera di ogni tiles
                        string strInfoTile = string.Format("count [{0}] tiles.", numTile);
                        for (int k = 0; k < numTile; k++)
                        {
                            int tileId = k + 1;
                            // Emptied tiles get the default camera and NoCameraAlarmed; filled
                            // tiles show their first camera.
                            if (listLogicalIdCamerasAlarmed[tileId].Count == 0)
                            {
                                displayCameraOnTile(guidCameraDefaultMonitorAlarmed, tileId);
                                setState(tileId, SUBSYSTEMonitorAlarmedTile.NoCameraAlarmed);
                                strInfoTile = string.Format("{0} Tile[({1}) default cam.({2})]", strInfoTile, tileId, guidCameraDefaultMonitorAlarmed);
                            }
                            else
                            {
                                Guid firstGuid = listLogicalIdCamerasAlarmed[tileId][0];
                                displayCameraOnTile(firstGuid, tileId);
                                strInfoTile = string.Format("{0} Tile[({1}) cam.({2})]", strInfoTile, tileId, firstGuid);

                            }
                        }

                        main.OPC_LOG(enumImageLOG.Attention, "SecurityCenter",
                            string.Format("Remove Camera [{0}] from MONITOR[{1}] Cameras allarmed on this monitor:{2}. Completed   Info Tile:{3}",
                            guidCamera, logicalIdMonitor, listCamerasAlarmed.Count, strInfoTile));

                        FirstTileFree firstTileFree = getFirstTileFree();
                        if (firstTileFree.numCycle == 0)
                        {
                            timerCycleTile.Stop();
                        }
                        else
                        {
                            // Position 0 was just displayed above, so cycling resumes at 1.
                            indexCounterTimerCycleTile = 1;
                            timerCycleTile.Start();
                        }

                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Example with 3 tiles: 7 cameras give tileId 7 % 3 + 1 = 2 and numCycle 7 / 3 = 2; 6
        /// cameras give tileId 1 and numCycle 2, lowered to 1 below.
        /// </summary>
        public FirstTileFree getFirstTileFree()
        {
            int numCamerasAlarmed = getNumCamerasAlarmed();
            int tileId = numCamerasAlarmed % numberMaxCameraOnMonitor + 1;
            int numCycle = numCamerasAlarmed / numberMaxCameraOnMonitor;
            // When the count is an exact multiple of the tile count, every list is the same
            // length, so the highest index is one less than the quotient.
            if (numCycle > 0 && tileId == 1)
                numCycle = numCycle - 1;

            FirstTileFree firstTileFree = new FirstTileFree(tileId, numCycle);

            return firstTileFree;
        }

        string SecurityCenter_getXMLcontens_CAMERA_EMPTY()
        {
            string strReturn = "<TileContentGroup Current='1'>" +

                                   "<Contents>" +

                                   "</Contents>" +

                               "</TileContentGroup>";
            return strReturn;
        }
        /// <summary>
        /// The Guid is inserted in its default hyphenated text form as a live video content.
        /// </summary>
        string SecurityCenter_getXMLcontens_CAMERA(Guid GUIDCamera)
        {
            string strReturn = "<TileContentGroup Current='1'>" +

                                 "<Contents>" +
                                     "<VideoContent Camera ='" + GUIDCamera + "' VideoState ='Live' />" +
                                 "</Contents>" +

                             "</TileContentGroup>";

            return strReturn;
        }
    }
}
