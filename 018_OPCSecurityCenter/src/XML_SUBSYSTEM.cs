/*
 * Describes one connected subsystem: its gateway index, OPC tag name, TCP address and login, and
 * three lists holding its scenarios, alarm mappings and last reported alarms. One constructor
 * takes every value from the caller, and the parameterless one fills example values and empty
 * lists for a new setup.
 */
using System.Collections.Generic;

namespace OPC_SecurityCenter
{
    public class XML_SUBSYSTEM
    {
        public int indexGateway;                                    // Gateway index
        public string strDescription;                               // Description
        public string strTAG_Name;                                  // TAG name for OPC
        public string strTCP_IP;                                    // IP Address Gateway
        public string strTCP_UserName;                              // UserName
        public string strTCP_Password;                              // Password
        public List<XML_Scenari> listXML_Scenari;                   // List of scenari read online
        public List<XML_Alarm> listXML_Alarm;                       // List of alarms defined in SECURITY CENTER for SCADA OPC
        public List<XML_MonitorAlarmed> listXML_MonitorAlarmed;     // List of last alarm reported

        /// <summary>
        /// Default create XML 
        /// </summary>
        /// <param name="_indexGateway"></param>
        /// <param name="_strDescription"></param>
        /// <param name="_strTAG_Name"></param>
        /// <param name="_strTCP_IP"></param>
        /// <param name="_strTCP_UserName"></param>
        /// <param name="_strTCP_Password"></param>
        /// <param name="_listXML_Scenari"></param>
        /// <param name="_listXML_Alarm"></param>
        /// <param name="_listXML_MonitorAlarmed"></param>
        public XML_SUBSYSTEM(int _indexGateway, string _strDescription, string _strTAG_Name, string _strTCP_IP, string _strTCP_UserName, string _strTCP_Password,
            List<XML_Scenari> _listXML_Scenari, List<XML_Alarm> _listXML_Alarm, List<XML_MonitorAlarmed> _listXML_MonitorAlarmed)
        {
            indexGateway = _indexGateway;
            strDescription = _strDescription;
            strTAG_Name = _strTAG_Name;
            strTCP_IP = _strTCP_IP;
            strTCP_UserName = _strTCP_UserName;
            strTCP_Password = _strTCP_Password;
            // The caller's list instances are kept as given, with no copy, so later changes by the
            // caller show up here and a null argument leaves the field null.
            listXML_Scenari = _listXML_Scenari;
            listXML_Alarm = _listXML_Alarm;
            listXML_MonitorAlarmed = _listXML_MonitorAlarmed;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public XML_SUBSYSTEM()
        { 
            // indexGateway is not assigned here, so it keeps the int default of 0.
            strDescription = "EXAMPLE";
            strTAG_Name = "SUBSYSTEM_1";
            // The default address is the local loopback, which points the gateway at the same
            // machine until it is changed.
            strTCP_IP = "127.0.0.1";
            strTCP_UserName = "admin";
            strTCP_Password = "";
            // The lists start empty rather than null, so callers can add to them or iterate over
            // them without a null check.
            listXML_Scenari = new List<XML_Scenari>();
            listXML_Alarm = new List<XML_Alarm>();
            listXML_MonitorAlarmed = new List<XML_MonitorAlarmed>();
        }

    }
}
