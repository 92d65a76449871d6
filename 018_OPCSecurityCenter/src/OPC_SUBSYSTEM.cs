/*
 * Models one subsystem read from the XML configuration: its connection details, the scenari and
 * alarmed-monitor entries built from XML, and the security entity lists filled later. Both
 * constructors end by calling initializationListEntity, so the entity lists and the GUID-to-index
 * map start empty. The getters turn stored values into tag values in two layers. The
 * config-checked getters return a default when the subsystem is NotConfigured and otherwise
 * delegate to the Without_Config_Check variants, which apply the license state read from the main
 * form. The main form reference is handed to each scenari and alarmed-camera object built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sdk.Entities;
using Lantedor.Sdk;
using Lantedor.Sdk.Queries;
using System.Windows.Forms;
using System.Deployment;
using System.Data;
using System.Linq.Expressions;

namespace OPC_SecurityCenter
{
    public class OPC_SUBSYSTEM
    {
        /// <summary>
        /// Read by the license checks in the getters, so it must be non-null before any of them
        /// runs.
        /// </summary>
        Form1 mainForm;

        public string strDescription;
        public PropertyTAG strDescriptionProperty;

        public SUBSYSTEMConfigured ConfiguredFromXML;
        public PropertyTAG ConfiguredFromXMLProperty;

        public SUBSYSTEMConnectionState ConnectionState;
        public PropertyTAG ConnectionStateProperty;

        public DateTime dateLastUpdate;
        public PropertyTAG dateLastUpdateProperty;

        public bool lock_Connection;
        public bool firstDisconnectionStateActive;

        public string strTAG_Name;
        public string strTCP_IP;
        public string strTCP_UserName;
        public string strTCP_Password;
        /// <summary>
        /// Sentinel returned in place of unknown or -1 values; the getters pass it through
        /// Convert.ToInt16, so it must fit in Int16 or they throw OverflowException.
        /// </summary>
        public int intDefault_Value_TAG;

        public List<OPC_Scenari> listOPC_Scenari;
        public List<OPC_MonitorAlarmed> listOPC_MonitorAlarmed; // List of MonitorAlarmed configured in the XML configuration.
        /// <summary>
        /// Keyed by monitor logical id; the XML constructor fills it with one entry per distinct
        /// id.
        /// </summary>
        public Dictionary<int, OPC_MonitorAlarmedCamera> mapOPC_MonitorAlarmedCamera;   //List of cameras with an updated view from the MonitorAlarmed OPC Client.
        public Dictionary<string, int> mapOPC_Entity; //dictionary for identify a entity for SUBSYSTEM (key=GUID of SC, value=index of listOPC_Entity.
        public List<OPC_Entity> listOPC_Entity;

        public List<Monitor> listMonitor;
        public List<Camera> listCamera;
        public List<CameraSequence> listCameraSequence;
        public List<Zone> listZone;
        public List<Map> listMap;
        public List<Area> listArea;
        public List<Macro> listMacro;
        public List<Alarm> listAlarm;
        public List<Device> listDevice;
        public List<Door> listDoor;

        /// <summary>
        /// Builds a placeholder subsystem with fixed sample values and NotConfigured, so the
        /// config-checked getters return the default instead of reading state; no scenari, monitors
        /// or cameras are created.
        /// </summary>
        public OPC_SUBSYSTEM(Form1 _mainForm)
        {
            firstDisconnectionStateActive = true;
            lock_Connection = false;
            mainForm = _mainForm;

            strDescription = "EXAMPLE";
            strDescriptionProperty = new PropertyTAG();

            ConfiguredFromXML = SUBSYSTEMConfigured.NotConfigured;
            ConfiguredFromXMLProperty = new PropertyTAG();

            ConnectionState = SUBSYSTEMConnectionState.Unknown;
            ConnectionStateProperty = new PropertyTAG();

            strTAG_Name = "SUBSYSTEM_1";
            strTCP_IP = "127.0.0.1";
            strTCP_UserName = "admin";
            strTCP_Password = "";
            intDefault_Value_TAG = System.Convert.ToInt32("-1");

            dateLastUpdateProperty = new PropertyTAG();
            listOPC_Scenari = new List<OPC_Scenari>();
            listOPC_Entity = new List<OPC_Entity>();
            listOPC_MonitorAlarmed = new List<OPC_MonitorAlarmed>();
            mapOPC_MonitorAlarmedCamera = new Dictionary<int, OPC_MonitorAlarmedCamera>();

            //Initialization "list" and "map" entities for the SUBSYSTEM
            initializationListEntity();
        }

        /// <summary>
        /// Builds a subsystem from parsed XML entries; both XML lists and opcSettings must be
        /// non-null, since their counts and fields are read without checks. The order matters:
        /// listOPC_MonitorAlarmed is filled before the camera map because the map is derived from
        /// it.
        /// </summary>
        public OPC_SUBSYSTEM(Form1 _mainForm, SUBSYSTEMConfigured _ConfiguredFromXML,
                                string _strDescription, 
                                string _strTAG_Name, string _strTCP_IP, string _strTCP_UserName, string _strTCP_Password, int _intDefault_Value_TAG,
                                List<XML_Scenari> listXML_Scenari,
                                List<XML_MonitorAlarmed> listXML_MonitorAlarmed,
                                OPC_Settings opcSettings
                            )
        {
            firstDisconnectionStateActive = true;
            lock_Connection = false;
            mainForm = _mainForm;
            strDescription = _strDescription;
            strDescriptionProperty = new PropertyTAG();
            ConfiguredFromXML = _ConfiguredFromXML;
            ConfiguredFromXMLProperty = new PropertyTAG();
            ConnectionState = SUBSYSTEMConnectionState.Unknown;
            ConnectionStateProperty = new PropertyTAG();
            strTAG_Name = _strTAG_Name;
            strTCP_IP = _strTCP_IP;
            strTCP_UserName = _strTCP_UserName;
            strTCP_Password = _strTCP_Password;
            intDefault_Value_TAG = _intDefault_Value_TAG;

            //create list of Scenari
            listOPC_Scenari = new List<OPC_Scenari>();

            for (int i = 0; i < listXML_Scenari.Count; i++)
            {
                // Each scenari gets the subsystem default, so its Unknown state maps to the same
                // value as the subsystem tags.
                OPC_Scenari objScenari = new OPC_Scenari(mainForm, listXML_Scenari[i], _intDefault_Value_TAG);
                listOPC_Scenari.Add(objScenari);
            }

            //create list of MonitorAlarmed from XML Configuration
            listOPC_MonitorAlarmed = new List<OPC_MonitorAlarmed>();

            for (int i = 0; i < listXML_MonitorAlarmed.Count; i++)
            {
                OPC_MonitorAlarmed objOPC_MonitorAlarmed = new OPC_MonitorAlarmed(listXML_MonitorAlarmed[i], opcSettings);
                listOPC_MonitorAlarmed.Add(objOPC_MonitorAlarmed);
            }

            //create map of MonitorAlarmedCamera from listMonitorAlarmed
            int maxCameraMonitorAlarmed = opcSettings.maxCameraMonitorAlarmed;
            int delayCameraAlarmedCyclical = opcSettings.delayCameraAlarmedCyclical;
            int logicalIdCameraDefaultMonitorAlarmed = opcSettings.logicalIdCameraDefaultMonitorAlarmed;

            mapOPC_MonitorAlarmedCamera = new Dictionary<int, OPC_MonitorAlarmedCamera>();
            // Example: entries with monitors [3, 5] and [5, 7] yield keys 3, 5 and 7; the second 5
            // is skipped by the ContainsKey check, so one camera object serves both entries and
            // Add never sees a duplicate key.
            for (int i = 0; i < listOPC_MonitorAlarmed.Count; i++)
            {
                for (int j = 0; j < listOPC_MonitorAlarmed[i].listLogicalIdMonitors.Count; j++)
                {
                    int logicalId = listOPC_MonitorAlarmed[i].listLogicalIdMonitors[j];
                    if (!mapOPC_MonitorAlarmedCamera.ContainsKey(logicalId))
                    {
                        OPC_MonitorAlarmedCamera objOPC_MonitorAlarmedCamera = new OPC_MonitorAlarmedCamera(mainForm, logicalId, maxCameraMonitorAlarmed, delayCameraAlarmedCyclical, logicalIdCameraDefaultMonitorAlarmed);
                        mapOPC_MonitorAlarmedCamera.Add(logicalId, objOPC_MonitorAlarmedCamera);
                    }
                }
            }


            //Initialization "list" and "map" entities for the SUBSYSTEM
            initializationListEntity();
        }

        /// <summary>
        /// Gives the entity lists and the GUID-to-index map fresh empty instances; calling it again
        /// discards whatever had been loaded into them.
        /// </summary>
        private void initializationListEntity()
        {
            //Initialization "list" and "map" entities for the SUBSYSTEM
            listMonitor = new List<Monitor>();
            listCamera = new List<Camera>();
            listCameraSequence = new List<CameraSequence>();
            listZone = new List<Zone>();
            listMap = new List<Map>();
            listArea = new List<Area>();
            listMacro = new List<Macro>();
            listAlarm = new List<Alarm>();
            listDevice = new List<Device>();
            listOPC_Entity = new List<OPC_Entity>();
            mapOPC_Entity = new Dictionary<string, int>();
        }

        /// <summary>
        /// Unknown maps to the subsystem default, and any other state is returned as its underlying
        /// enum number. The configuration and license checks of the other getters are not applied
        /// here.
        /// </summary>
        public Int16 get_ConnectionState()
        {
            Int16 myValue;

            SUBSYSTEMConnectionState _ConnectionState = ConnectionState;

            if (_ConnectionState == SUBSYSTEMConnectionState.Unknown)
            {
                myValue = Convert.ToInt16(intDefault_Value_TAG);
            }
            else
            {
                myValue = Convert.ToInt16(_ConnectionState);
            }

            return myValue;
        }

        /// <summary>
        /// Example with default -1: NotConfigured gives -1 whatever the input. Configured hands off
        /// to the license-checked variant, where an input of -1 also becomes -1 and 42 stays 42 if
        /// the license allows it.
        /// </summary>
        public Int16 get_Int16_Value(PropertyTAG property, Int16 value)
        {
            Int16 objValue;

            if (ConfiguredFromXML == SUBSYSTEMConfigured.NotConfigured == true)
            {
                objValue = Convert.ToInt16(intDefault_Value_TAG);     //It is shown when the CONFIG XML have not it SUBSYSTEM configured
            }
            else
            {
                objValue = get_Int16_Value_Without_Config_Check(property, value);
            }

            return objValue;
        }

        /// <summary>
        /// Same flow for floats; the NotConfigured default is the sentinel converted through Int16
        /// and then widened to float.
        /// </summary>
        public float get_float_Value(PropertyTAG property, float value)
        {
            float objValue;

            if (ConfiguredFromXML == SUBSYSTEMConfigured.NotConfigured)
            {
                objValue = Convert.ToInt16(intDefault_Value_TAG);     //It is shown when the CONFIG XML have not it SUBSYSTEM configured
            }
            else
            {
                objValue = get_float_Value_Without_Config_Check(property, value);
            }

            return objValue;
        }

        /// <summary>
        /// Unlike the numeric getters, NotConfigured yields an empty string rather than the
        /// sentinel.
        /// </summary>
        public string get_string_Value(PropertyTAG property, string value)
        {
            string objValue;

            if (ConfiguredFromXML == SUBSYSTEMConfigured.NotConfigured)
            {
                objValue = "";     //It is shown when the CONFIG XML have not it SUBSYSTEM configured
            }
            else
            {
                objValue = get_string_Value_Without_Config_Check(property, value);
            }

            return objValue;
        }

        /// <summary>
        /// Access is allowed while the demo runs, or when the tag itself is licensed and the form
        /// reports Licensed; otherwise the enum's Unlicensed value replaces the input. An input of
        /// -1 is treated as no value and replaced by the default.
        /// </summary>
        public Int16 get_Int16_Value_Without_Config_Check(PropertyTAG property, Int16 value)
        {
            Int16 myValue;

            if (mainForm.OPC_LicenseState == LicenseState.DEMOversionRunning || (property.isLicensed == enumTypeTAGstate_License.Licensed && mainForm.OPC_LicenseState == LicenseState.Licensed))
            {
                if (value == -1)
                {
                    myValue = Convert.ToInt16(intDefault_Value_TAG);
                }
                else
                {
                    myValue = value;
                };
            }
            else
            {
                myValue = Convert.ToInt16(FibroLaser_Gateway_CommandSetCommand.Unlicensed);
            }

            return myValue;
        }

        /// <summary>
        /// Same license rule as the Int16 variant; the comparison with -1 is exact, so -1.0 maps to
        /// the default while -0.9 passes through unchanged.
        /// </summary>
        public float get_float_Value_Without_Config_Check(PropertyTAG property, float value)
        {
            float objValue;

            if (mainForm.OPC_LicenseState == LicenseState.DEMOversionRunning || (property.isLicensed == enumTypeTAGstate_License.Licensed && mainForm.OPC_LicenseState == LicenseState.Licensed))
            {
                if (value == -1)
                {
                    objValue = Convert.ToSingle(intDefault_Value_TAG);
                }
                else
                {
                    objValue = value;
                };
            }
            else
            {
                objValue = Convert.ToInt16(FibroLaser_Gateway_CommandSetCommand.Unlicensed);
            }

            return objValue;
        }

        /// <summary>
        /// Same license rule, but strings have no sentinel: an allowed value, null included, passes
        /// through unchanged, and a refused one becomes the literal Unlicensed.
        /// </summary>
        public string get_string_Value_Without_Config_Check(PropertyTAG property, string value)
        {
            string objValue;

            if (mainForm.OPC_LicenseState == LicenseState.DEMOversionRunning || (property.isLicensed == enumTypeTAGstate_License.Licensed && mainForm.OPC_LicenseState == LicenseState.Licensed))
            {
                objValue = value;
            }
            else
            {
                objValue = "Unlicensed";
            }

            return objValue;
        }
    }
}
