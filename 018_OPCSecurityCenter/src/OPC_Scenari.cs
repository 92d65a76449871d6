/*
 * Holds one scenario entry parsed from XML, with on, off and monitor ids and a state that starts
 * Off. State is set from outside through set_State and read back through get_State, which applies
 * the same license rule as the subsystem getters. getDescription turns a numeric tag string back
 * into a label.
 */
using System;
using Lantedor.Sdk.Entities;
using Lantedor.Sdk;
using Lantedor.Sdk.Queries;
using System.Windows.Forms;
using System.Deployment;
using System.Linq.Expressions;

namespace OPC_SecurityCenter
{
    public class OPC_Scenari
    {
        Form1 mainForm;
        public string ID;
        public int ScenariOnID;
        public int ScenariOffID;
        public int MonitorID;       
        SUBSYSTEMScenariState state;
        public PropertyTAG stateProperty;
        public int intDefault_Value_TAG;

        public OPC_Scenari(Form1 _mainForm, XML_Scenari xmlScenari, int _intDefault_Value_TAG)
        {
            mainForm = _mainForm;

            // Any failure, such as a non-numeric id string, resets all four fields to 1, including
            // an ID that had already been copied; a null id string is not a failure, since
            // Convert.ToInt32 turns it into 0.
            try
            {
                ID = xmlScenari.strID;
                ScenariOnID = Convert.ToInt32(xmlScenari.strScenariOnID);
                ScenariOffID = Convert.ToInt32(xmlScenari.strScenariOffID);
                MonitorID = Convert.ToInt32(xmlScenari.strMonitorID);
            }
            catch
            {
                ID = "1";
                ScenariOnID = 1;
                ScenariOffID = 1;
                MonitorID = 1;
            }

            stateProperty = new PropertyTAG();
            state = SUBSYSTEMScenariState.Off;
            intDefault_Value_TAG = _intDefault_Value_TAG;           
        }

        public void set_State(SUBSYSTEMScenariState _state)
        {
            state = _state;
        }

        public Int16 get_State()
        {
            Int16 myValue = -1;

            if (mainForm.OPC_LicenseState == LicenseState.DEMOversionRunning || (stateProperty.isLicensed == enumTypeTAGstate_License.Licensed && mainForm.OPC_LicenseState == LicenseState.Licensed))
            {

                if (state == SUBSYSTEMScenariState.Unknown)
                {
                    myValue = Convert.ToInt16(intDefault_Value_TAG);
                }
                else
                {
                    myValue = Convert.ToInt16(state);
                }
            }
            else
            {
                myValue = Convert.ToInt16(FibroLaser_Gateway_CommandSetCommand.Unlicensed);
            }

            return myValue;
        }

        /// <summary>
        /// The default is checked first, so with default -1 the string "-1" gives "Unknown"; "-100"
        /// is the Unlicensed code, and any other unmatched string yields an empty string.
        /// </summary>
        public string getDescription(string value)
        {
            string myvalue = string.Empty;

            if (value == intDefault_Value_TAG.ToString())
            {
                myvalue = "Unknown";
            }
            else if (value == "-100")
            {
                myvalue = "Unlicensed";
            }
            else if (value == "0")
            {
                myvalue = "Off";
            }
            else if (value == "1")
            {
                myvalue = "On";
            };

            return myvalue;
        }
    }
}
