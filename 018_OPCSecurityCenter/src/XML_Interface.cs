/*
 * Reads and writes the configuration file (Configurator.xml, element names in Config) and the list of the
 * platform's entities kept beside it (ListObjects.xml), so that the tags of the entities can be made before
 * the next logon. A configuration file that does not exist yet is written with the defaults of Config and one
 * EXAMPLE subsystem.
 *
 * <OPC-SecurityCenter>
 *   <SETTINGS> SYSTEM_STATUS_UPDATE, RECONNECTION_FREQUENCY, DETAIL_LOG, DEFAULT_VALUE_TAG, PATH_COMPANY_IMAGE,
 *              DELIMITER_CSV_EXPORT_FILE, FULL_EXPORT_FILE, MaxNumberCameraMonitorAlarmed,
 *              IDCameraDefaultMonitorAlarmed, DelayCameraAlarmedCyclical, DelayMonitorAlarmedCheck </SETTINGS>
 *   <OPC_PROTOCOL> Delimiter, OPC_name, OPC_description, OPC_quality_Behavior </OPC_PROTOCOL>
 *   <SUBSYSTEM> ID, Description, TAG_Name, IP, UserName, Password,
 *     <SCENARIO> ID, ScenarioON_LantedorID, ScenarioOFF_LantedorID, Monitor_LantedorID </SCENARIO> ...
 *     <ALARM> AlarmGUID, EntityGUID </ALARM> ...
 *     <MONITOR_ALARMED> ID (camera), OmnicastID_1, OmnicastID_2, ... (monitors) </MONITOR_ALARMED> ...
 *   </SUBSYSTEM> ...
 * </OPC-SecurityCenter>
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace OPC_SecurityCenter
{
    public class XML_Interface
    {
        const string NAME_XML_OBJECTS = "ListObjects.xml";

        public string strPathXMLFile;
        public DateTime dateXMLUploaded;
        public XML_Settings objSettings;
        public XML_OPC_Property objOPC_Property;
        public List<XML_SUBSYSTEM> listSUBSYSTEM;
        public List<ObjectClass> listObjectsEntity;

        public XML_Interface()
        {
            strPathXMLFile = Config._NAME_XML;
            objSettings = new XML_Settings();
            objOPC_Property = new XML_OPC_Property();
            listSUBSYSTEM = new List<XML_SUBSYSTEM>();
            listObjectsEntity = new List<ObjectClass>();
        }

        /// <summary>
        /// The file of the entity list, beside the configuration file.
        /// </summary>
        public string strPathXMLObjects
        {
            get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(strPathXMLFile)), NAME_XML_OBJECTS); }
        }

        public void loadXML()
        {
            objSettings = new XML_Settings();
            objOPC_Property = new XML_OPC_Property();
            listSUBSYSTEM = new List<XML_SUBSYSTEM>();
            if (!File.Exists(strPathXMLFile))
            {
                listSUBSYSTEM.Add(new XML_SUBSYSTEM());
                saveXML();
            }
            else
            {
                XElement root = XDocument.Load(strPathXMLFile).Root;

                XElement settings = root.Element(Config._TAG_XML_SETTINGS) ?? new XElement(Config._TAG_XML_SETTINGS);
                objSettings.strReconnectionFrequency = Value(settings, Config._TAG_XML_SETTINGS_RECONNECTION_FREQUENCY, objSettings.strReconnectionFrequency);
                objSettings.strStatusUpdate_ms = Value(settings, Config._TAG_XML_SETTINGS_SYSTEM_STATUS_UPDATE, objSettings.strStatusUpdate_ms);
                objSettings.enumLoGDetail = (enumLOGdetail)Convert.ToInt32(Value(settings, Config._TAG_XML_SETTINGS_DETAIL_LOG, ((int)objSettings.enumLoGDetail).ToString()));
                objSettings.strDefault_Value_TAG = Value(settings, Config._TAG_XML_SETTINGS_DEFAULT_VALUE_TAG, objSettings.strDefault_Value_TAG);
                objSettings.strPathImageLogo = Value(settings, Config._TAG_XML_SETTINGS_PATH_COMPANY_IMAGE, objSettings.strPathImageLogo);
                objSettings.strCSVexportDelimiter = Value(settings, Config._TAG_XML_SETTINGS_CSV_EXPORT_DELIMITER, objSettings.strCSVexportDelimiter.ToString())[0];
                objSettings.strExport_Full = Value(settings, Config._TAG_XML_SETTINGS_CSV_EXPORT_FULL, objSettings.strExport_Full);
                objSettings.maxCameraMonitorAlarmed = Value(settings, Config._XML_TAG_MAX_NUMBER_CAMERA_MONITOR_ALARMED, objSettings.maxCameraMonitorAlarmed);
                objSettings.logicalIdCameraDefaultMonitorAlarmed = Value(settings, Config._XML_TAG_ID_CAMERA_DEFAULT_MONITOR_ALARMED, objSettings.logicalIdCameraDefaultMonitorAlarmed);
                objSettings.delayCameraAlarmedCyclical = Value(settings, Config._XML_TAG_DELAY_CAMERA_ALARMED_CYCLICAL, objSettings.delayCameraAlarmedCyclical);
                objSettings.delayMonitorAlarmedCheck = Value(settings, Config._XML_TAG_DELAY_MONITOR_ALARMED_CHECK, objSettings.delayMonitorAlarmedCheck);

                XElement opc = root.Element(Config._TAG_XML_OPC_PROPERTY) ?? new XElement(Config._TAG_XML_OPC_PROPERTY);
                objOPC_Property.strDelimiter = Value(opc, Config._TAG_XML_OPC_PROPERTY_DELIMITER, objOPC_Property.strDelimiter);
                objOPC_Property.strOPC_name = Value(opc, Config._TAG_XML_OPC_PROPERTY_NAME, objOPC_Property.strOPC_name);
                objOPC_Property.strOPC_description = Value(opc, Config._TAG_XML_OPC_PROPERTY_DESCRIPTION, objOPC_Property.strOPC_description);
                objOPC_Property.strOPC_quality = Value(opc, Config._TAG_XML_OPC_PROPERTY_QUALITY, objOPC_Property.strOPC_quality);

                foreach (XElement subsystem in root.Elements(Config._TAG_XML_SUBSYSTEM))
                {
                    var listScenari = new List<XML_Scenari>();
                    foreach (XElement scenario in subsystem.Elements(Config._TAG_XML_SCENARI))
                    {
                        listScenari.Add(new XML_Scenari(
                            Value(scenario, Config._TAG_XML_SCENARI_ID, Config._XML_DEFAULT_SCENARI_ID),
                            Value(scenario, Config._TAG_XML_SCENARI_SCENARIO_ON, Config._XML_DEFAULT_SCENARI_SCENARIO_ON),
                            Value(scenario, Config._TAG_XML_SCENARI_SCENARIO_OFF, Config._XML_DEFAULT_SCENARI_SCENARIO_OFF),
                            Value(scenario, Config._TAG_XML_SCENARI_MONITOR, Config._XML_DEFAULT_SCENARI_MONITOR)));
                    }
                    var listAlarm = new List<XML_Alarm>();
                    foreach (XElement alarm in subsystem.Elements(Config._TAG_XML_ALARM))
                    {
                        listAlarm.Add(new XML_Alarm(
                            Value(alarm, Config._TAG_XML_ALARM_GUID, Config._XML_DEFAULT_ALARM_GUID),
                            Value(alarm, Config._TAG_XML_ALARM_ENTITY_GUID, Config._XML_DEFAULT_ALARM_ENTITY_GUID)));
                    }
                    var listMonitorAlarmed = new List<XML_MonitorAlarmed>();
                    foreach (XElement monitorAlarmed in subsystem.Elements(Config._TAG_XML_MONITOR_ALARMED))
                    {
                        listMonitorAlarmed.Add(new XML_MonitorAlarmed(
                            Value(monitorAlarmed, Config._TAG_XML_MONITOR_ALARMED_CAMERA_ID, Config._XML_DEFAULT_MONITOR_ALARMED_ID_CAMERA),
                            monitorAlarmed.Elements().Where(e => e.Name.LocalName.StartsWith(Config._TAG_XML_MONITOR_ALARMED_MONITOR_ID)).Select(e => e.Value).ToList()));
                    }
                    listSUBSYSTEM.Add(new XML_SUBSYSTEM(
                        Convert.ToInt32(Value(subsystem, Config._TAG_XML_SUBSYSTEM_ID, Config._XML_DEFAULT_SUBSYSTEM_ID)),
                        Value(subsystem, Config._TAG_XML_SUBSYSTEM_DESCRIPTION, Config._XML_DEFAULT_SUBSYSTEM_Description),
                        Value(subsystem, Config._TAG_XML_SUBSYSTEM_TAG_NAME, "SUBSYSTEM_" + (listSUBSYSTEM.Count + 1)),
                        Value(subsystem, Config._TAG_XML_SUBSYSTEM_TCP_IP, Config._XML_DEFAULT_SUBSYSTEM_TCP_IP),
                        Value(subsystem, Config._TAG_XML_SUBSYSTEM_TCP_USERNAME, Value(subsystem, Config._TAG_XML_SUBSYSTEM_TCP_USERNAME_MISTAKE, Config._XML_DEFAULT_SUBSYSTEM_TCP_USERNAME)),
                        Value(subsystem, Config._TAG_XML_SUBSYSTEM_TCP_PASSWORD, Config._XML_DEFAULT_SUBSYSTEM_TCP_PASSWORD),
                        listScenari, listAlarm, listMonitorAlarmed));
                }
            }
            dateXMLUploaded = DateTime.Now;

            listObjectsEntity = new List<ObjectClass>();
            if (File.Exists(strPathXMLObjects))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(strPathXMLObjects))
                    {
                        listObjectsEntity = (List<ObjectClass>)new XmlSerializer(typeof(List<ObjectClass>)).Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException(string.Format(Config._MSG_ERROR_XML_OBJECT_LOADING, strPathXMLObjects), ex);
                }
            }
        }

        public void saveXML()
        {
            var root = new XElement(Config._NAME_SERVER,
                new XElement(Config._TAG_XML_SETTINGS,
                    new XElement(Config._TAG_XML_SETTINGS_RECONNECTION_FREQUENCY, objSettings.strReconnectionFrequency),
                    new XElement(Config._TAG_XML_SETTINGS_SYSTEM_STATUS_UPDATE, objSettings.strStatusUpdate_ms),
                    new XElement(Config._TAG_XML_SETTINGS_DETAIL_LOG, (int)objSettings.enumLoGDetail),
                    new XElement(Config._TAG_XML_SETTINGS_DEFAULT_VALUE_TAG, objSettings.strDefault_Value_TAG),
                    new XElement(Config._TAG_XML_SETTINGS_PATH_COMPANY_IMAGE, objSettings.strPathImageLogo),
                    new XElement(Config._TAG_XML_SETTINGS_CSV_EXPORT_DELIMITER, objSettings.strCSVexportDelimiter),
                    new XElement(Config._TAG_XML_SETTINGS_CSV_EXPORT_FULL, objSettings.strExport_Full),
                    new XElement(Config._XML_TAG_MAX_NUMBER_CAMERA_MONITOR_ALARMED, objSettings.maxCameraMonitorAlarmed),
                    new XElement(Config._XML_TAG_ID_CAMERA_DEFAULT_MONITOR_ALARMED, objSettings.logicalIdCameraDefaultMonitorAlarmed),
                    new XElement(Config._XML_TAG_DELAY_CAMERA_ALARMED_CYCLICAL, objSettings.delayCameraAlarmedCyclical),
                    new XElement(Config._XML_TAG_DELAY_MONITOR_ALARMED_CHECK, objSettings.delayMonitorAlarmedCheck)),
                new XElement(Config._TAG_XML_OPC_PROPERTY,
                    new XElement(Config._TAG_XML_OPC_PROPERTY_DELIMITER, objOPC_Property.strDelimiter),
                    new XElement(Config._TAG_XML_OPC_PROPERTY_NAME, objOPC_Property.strOPC_name),
                    new XElement(Config._TAG_XML_OPC_PROPERTY_DESCRIPTION, objOPC_Property.strOPC_description),
                    new XElement(Config._TAG_XML_OPC_PROPERTY_QUALITY, objOPC_Property.strOPC_quality)));
            for (int i = 0; i < listSUBSYSTEM.Count; i++)
            {
                XML_SUBSYSTEM subsystem = listSUBSYSTEM[i];
                root.Add(new XElement(Config._TAG_XML_SUBSYSTEM,
                    new XElement(Config._TAG_XML_SUBSYSTEM_ID, i + 1),
                    new XElement(Config._TAG_XML_SUBSYSTEM_DESCRIPTION, subsystem.strDescription),
                    new XElement(Config._TAG_XML_SUBSYSTEM_TAG_NAME, subsystem.strTAG_Name),
                    new XElement(Config._TAG_XML_SUBSYSTEM_TCP_IP, subsystem.strTCP_IP),
                    new XElement(Config._TAG_XML_SUBSYSTEM_TCP_USERNAME, subsystem.strTCP_UserName),
                    new XElement(Config._TAG_XML_SUBSYSTEM_TCP_PASSWORD, subsystem.strTCP_Password),
                    subsystem.listXML_Scenari.Select(s => new XElement(Config._TAG_XML_SCENARI,
                        new XElement(Config._TAG_XML_SCENARI_ID, s.strID),
                        new XElement(Config._TAG_XML_SCENARI_SCENARIO_ON, s.strScenariOnID),
                        new XElement(Config._TAG_XML_SCENARI_SCENARIO_OFF, s.strScenariOffID),
                        new XElement(Config._TAG_XML_SCENARI_MONITOR, s.strMonitorID))),
                    subsystem.listXML_Alarm.Select(a => new XElement(Config._TAG_XML_ALARM,
                        new XElement(Config._TAG_XML_ALARM_GUID, a.alarmGUID),
                        new XElement(Config._TAG_XML_ALARM_ENTITY_GUID, a.entityGUID))),
                    subsystem.listXML_MonitorAlarmed.Select(m => new XElement(Config._TAG_XML_MONITOR_ALARMED,
                        new XElement(Config._TAG_XML_MONITOR_ALARMED_CAMERA_ID, m.logicalIdCamera),
                        m.listLogicalIdMonitors.Select((id, k) => new XElement(Config._TAG_XML_MONITOR_ALARMED_MONITOR_IDS + (k + 1), id))))));
            }
            new XDocument(root).Save(strPathXMLFile);
        }

        public void saveListObject()
        {
            using (FileStream stream = File.Create(strPathXMLObjects))
            {
                new XmlSerializer(typeof(List<ObjectClass>)).Serialize(stream, listObjectsEntity);
            }
        }

        static string Value(XElement parent, string name, string defaultValue)
        {
            XElement element = parent.Element(name);
            return element != null ? element.Value : defaultValue;
        }
    }
}
