/*
 * Handles a subsystem losing or regaining its connection, the configuration dialog,
 * licence-checked tag values, the CSV export of the tag list and a timer that resets monitor
 * tiles. On disconnect, every state kept for the subsystem's entities and scenarios is set to
 * Unknown and pushed to its OPC tag. A connection attempt only calls BeginLogOn on the shared
 * engine; the result arrives through the LoggedOn and LogonFailed handlers wired in the
 * constructor. The dialog edits a copy of the XML subsystem list and writes it back, saves the
 * file and reloads the OPC data only after the user confirms twice.
 */
using Lantedor.Sdk;
using Lantedor.Sdk.Entities;
using Lantedor.Sdk.Queries;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary/>
        private void SecurityCenter_Disconnected(int indexSubsystem)
        {
            // Acts only on a real change of state, so repeated disconnect reports neither log
            // again nor push the Unknown values to the tags a second time.
            if (OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState != SUBSYSTEMConnectionState.Disconnected)
            {
                // The log is written before the assignment below, so the message shows the
                // previous state as its "from" value.
                OPC_LOG(enumImageLOG.Info, "SecurityCenter", string.Format("SUBSYSTEM [{0}]: Connection State change from {1} to {2}.",
                                                        OPCInterface.listSUBSYSTEM[indexSubsystem].strDescription,
                                                       OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState,
                                                       SUBSYSTEMConnectionState.Disconnected));

                //ConnectionState
                OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState = SUBSYSTEMConnectionState.Disconnected;
                // The new state goes out as its Int16 enum value through the subsystem's
                // get_Int16_Value. This call passes -1 as the index argument, where the entity and
                // scenario updates below pass indexSubsystem.
                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionStateProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState)), -1, true, false);

                // Every entity has its name cleared and its manual alarm set to Unknown. Camera
                // entities also have four more states reset.
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity.Count; i++)
                {
                    // The field is cleared first because the tag update on the next line reads it
                    // back through get_string_Value.
                    OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].name = string.Empty;
                    OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].nameProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_string_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].nameProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].name), indexSubsystem, true, false);

                    // The tag receives what get_ManualAlarm reports after the setter has run, not
                    // the Unknown constant directly.
                    OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].set_AlarmState(SUBSYSTEM_Entity_ManualAlarm.Unknown);
                    OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].manualAlarmProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].manualAlarmProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].get_ManualAlarm())), indexSubsystem, true, false);

                    // Only cameras carry the running, recording, motion and alarmed tags. Entities
                    // of other types skip this block.
                    if (OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].entityType == EntityType.Camera)
                    {
                        // Each pair sets the field to Unknown and then sends the field's Int16
                        // conversion to its tag. The order matters because the update reads the
                        // field, not the constant.
                        OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].running = SUBSYSTEM_Entity_Running.Unknown;
                        OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].runningProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].runningProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].running)), indexSubsystem, true, false);

                        OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].recordingState = SUBSYSTEM_Entity_RecordingState.Unknown;
                        OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].recordingStateProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].recordingStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].recordingState)), indexSubsystem, true, false);

                        OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].motionState = SUBSYSTEM_Entity_MotionState.Unknown;
                        OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].motionStateProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].motionStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].motionState)), indexSubsystem, true, false);

                        OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].alarmedState = SUBSYSTEM_Entity_AlarmState.Unknown;
                        OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].alarmedStateProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].alarmedStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[i].alarmedState)), indexSubsystem, true, false);
                    }
                }

                // Scenarios are reset the same way. set_State stores Unknown, and get_State
                // supplies the value that is sent.
                for (int i = 0; i < OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari.Count; i++)
                {
                    OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[i].set_State(SUBSYSTEMScenariState.Unknown);
                    OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[i].stateProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[i].stateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[i].get_State())), indexSubsystem, true, false);
                }


            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary/>
        private void SecurityCenter_Connection(int i)
        {
            // lock_Connection keeps a second call from starting a logon while one is still inside
            // this block. The flag is cleared again on every path out of the method, including the
            // path where the guard was already set.
            if (!OPCInterface.listSUBSYSTEM[i].lock_Connection)
            {
                OPCInterface.listSUBSYSTEM[i].lock_Connection = true;
                // Check device is connected.
                try
                {
                    // A logon is attempted only for a subsystem configured from the XML, and only
                    // while the engine is not connected. The connected test is on the single _sdk
                    // engine, not on the subsystem, so a connected engine stops attempts for every
                    // index.
                    if (OPCInterface.listSUBSYSTEM[i].ConfiguredFromXML == SUBSYSTEMConfigured.Configured && _sdk.IsConnected == false)
                    {
                        // SecurityCenter_DisconnectedState is called only when the stored state is
                        // not already Disconnected. The same test is repeated in each catch below.
                        if (OPCInterface.listSUBSYSTEM[i].ConnectionState != SUBSYSTEMConnectionState.Disconnected)
                        {
                            SecurityCenter_DisconnectedState(i);
                        }

                        try
                        {
                            // Host, user name and password come from the subsystem's TCP fields as
                            // loaded from the configuration.
                            string hostname = OPCInterface.listSUBSYSTEM[i].strTCP_IP;
                            string username = OPCInterface.listSUBSYSTEM[i].strTCP_UserName;
                            string password = OPCInterface.listSUBSYSTEM[i].strTCP_Password;
                            // The subsystem is numbered from one in the message. For example,
                            // index 0 logs as "SUBSYSTEM(1 <description>)".
                            OPC_LOG(enumImageLOG.Info, "SecurityCenter", string.Format("SUBSYSTEM({0} {1}) is not connected. BeginLogOn()", i + 1, OPCInterface.listSUBSYSTEM[i].strDescription));
                            // Only the logon is started here; its success or failure is handled
                            // later by the engine's events, not by this method.
                            _sdk.BeginLogOn(hostname, username, password);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // UnauthorizedAccessException, IOException and ArgumentException from
                            // the logon all get the same handling: the disconnected state is
                            // applied if it is not already set. Any other exception reaches the
                            // outer catch.
                            if (OPCInterface.listSUBSYSTEM[i].ConnectionState != SUBSYSTEMConnectionState.Disconnected)
                            {
                                SecurityCenter_DisconnectedState(i);
                            }
                        }
                        catch (IOException)
                        {
                            if (OPCInterface.listSUBSYSTEM[i].ConnectionState != SUBSYSTEMConnectionState.Disconnected)
                            {
                                SecurityCenter_DisconnectedState(i);
                            }
                        }
                        catch (ArgumentException)
                        {
                            if (OPCInterface.listSUBSYSTEM[i].ConnectionState != SUBSYSTEMConnectionState.Disconnected)
                            {
                                SecurityCenter_DisconnectedState(i);
                            }
                        }
                    }
                }
                catch
                {
                    // The outer catch accepts any exception without logging it and clears the
                    // flag, so a later call can try again.
                    OPCInterface.listSUBSYSTEM[i].lock_Connection = false;
                }
                // Cleared after a normal pass so that the next timer tick can attempt a logon.
                OPCInterface.listSUBSYSTEM[i].lock_Connection = false;
            }
            // Runs whether or not the guard let the call in, so the flag is always false when the
            // method returns.
            OPCInterface.listSUBSYSTEM[i].lock_Connection = false;

            //Release memory
            System.GC.Collect();

        }

        /// <summary>
        /// Opens the same configuration dialog as the second menu entry below.
        /// </summary>
        private void configurationParametersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeConfiguration();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary/>
        private void enableGUIButtonConfiguration(bool enable)
        {
            // These three menu entries all lead to configuration changes. They are disabled
            // together while the dialog is open, so it cannot be started a second time.
            configurationParametersToolStripMenuItem.Enabled = enable;
            GUI_updateConfigurationToolStripMenuItem.Enabled = enable;
            configurationParametersToolStripMenuItem1.Enabled = enable;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        /// <summary/>
        private void changeConfiguration()
        {
            // Disabled first and enabled again at the end, on both the OK and the cancel paths.
            enableGUIButtonConfiguration(false);

            // The dialog works on its own list, filled from XMLInterface.listSUBSYSTEM. The XML
            // list is replaced from it only after the user confirms.
            m_FormConnectionParameters.listTempGateway = new List<XML_SUBSYSTEM>();
            for (int i = 0; i < XMLInterface.listSUBSYSTEM.Count; i++)
            {
                m_FormConnectionParameters.listTempGateway.Add(XMLInterface.listSUBSYSTEM[i]);
            }

            m_FormConnectionParameters.initialize(this);
            // Most fields are filled from the values in use in OPCInterface. The log detail is
            // read from XMLInterface instead.
            m_FormConnectionParameters.textBox_OPC_Name.Text = OPCInterface.objOPC_Property.strOPC_name;
            m_FormConnectionParameters.textBox_OPC_Description.Text = OPCInterface.objOPC_Property.strOPC_description;
            m_FormConnectionParameters.textBox_OPC_Delimiter.Text = OPCInterface.objOPC_Property.strDelimiter;
            // The quality enum is cast to int and used as the combo index. It is saved back as
            // that index's string.
            m_FormConnectionParameters.comboBox_OPC_Quaity.SelectedIndex = (int)OPCInterface.objOPC_Property.intOPC_quality;

            m_FormConnectionParameters.numericUpDownReconnectionFrequency.Value = OPCInterface.objSettings.intReconnectionFrequency;
            m_FormConnectionParameters.numericUpDownSystemUpdate.Value = OPCInterface.objSettings.intStatusUpdate_ms;
            // The enum value minus one gives the combo index, for example value 1 selects index 0.
            // The save path adds one back.
            m_FormConnectionParameters.comboBox_DetaliLOG.SelectedIndex = Convert.ToInt32(XMLInterface.objSettings.enumLoGDetail) - 1;
            m_FormConnectionParameters.numericUpDown_DefaulValueTag.Value = OPCInterface.objSettings.intDefault_Value_TAG;
            m_FormConnectionParameters.textBox_Delimiter_Export_CSV_file.Text = OPCInterface.objSettings.strCSVexportDelimiter.ToString();
            // A value of 0 leaves the box unchecked and any other value checks it. The save path
            // stores "0" or "1".
            m_FormConnectionParameters.checkBox_Export_Full.Checked = Convert.ToBoolean(OPCInterface.objSettings.intExport_Full);

            // Get the serial server
            System.IO.Ports.SerialPort.GetPortNames();

            // Only the first subsystem's description and TCP connection fields are shown for
            // editing.
            m_FormConnectionParameters.textBox_Gateway_Description.Text = OPCInterface.listSUBSYSTEM[0].strDescription; ;
            m_FormConnectionParameters.textBox_TCP_Hostname.Text = OPCInterface.listSUBSYSTEM[0].strTCP_IP;
            m_FormConnectionParameters.textBox_TCP_UserName.Text = OPCInterface.listSUBSYSTEM[0].strTCP_UserName;
            m_FormConnectionParameters.textBox_TCP_Password.Text = OPCInterface.listSUBSYSTEM[0].strTCP_Password;

            // Nothing is written unless the dialog returns OK and the user then answers Yes to the
            // question.
            if (m_FormConnectionParameters.ShowDialog() == DialogResult.OK)
            {
                DialogResult result;
                string messageBoxText = "Are you sure you want Download Configuration?";
                string caption = "Question";
                result = MessageBox.Show(
                    messageBoxText,
                    caption,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    // Values go into XMLInterface, mostly as strings. OPCInterface picks them up
                    // only when OPC_Update_XMLdate_to_OPCdate runs after the save.
                    XMLInterface.objOPC_Property.strOPC_name = m_FormConnectionParameters.textBox_OPC_Name.Text;
                    XMLInterface.objOPC_Property.strOPC_description = m_FormConnectionParameters.textBox_OPC_Description.Text;
                    XMLInterface.objOPC_Property.strDelimiter = m_FormConnectionParameters.textBox_OPC_Delimiter.Text;
                    XMLInterface.objOPC_Property.strOPC_quality = m_FormConnectionParameters.comboBox_OPC_Quaity.SelectedIndex.ToString();

                    XMLInterface.objSettings.strReconnectionFrequency = m_FormConnectionParameters.numericUpDownReconnectionFrequency.Value.ToString();
                    XMLInterface.objSettings.strStatusUpdate_ms = m_FormConnectionParameters.numericUpDownSystemUpdate.Value.ToString();

                    XMLInterface.objSettings.enumLoGDetail = (enumLOGdetail)(m_FormConnectionParameters.comboBox_DetaliLOG.SelectedIndex + 1);
                    XMLInterface.objSettings.strDefault_Value_TAG = m_FormConnectionParameters.numericUpDown_DefaulValueTag.Value.ToString();
                    // Only the first character of the box is kept, for example ";;" stores ';'.
                    // The box must hold at least one character.
                    XMLInterface.objSettings.strCSVexportDelimiter = m_FormConnectionParameters.textBox_Delimiter_Export_CSV_file.Text.ToCharArray()[0];
                    if (m_FormConnectionParameters.checkBox_Export_Full.Checked == false)
                    {
                        XMLInterface.objSettings.strExport_Full = "0";
                    }
                    else
                    {
                        XMLInterface.objSettings.strExport_Full = "1";
                    }

                    // The XML list is emptied and refilled from the dialog's edited copy, in the
                    // dialog's order.
                    XMLInterface.listSUBSYSTEM.Clear();
                    for (int i = 0; i < m_FormConnectionParameters.listTempGateway.Count; i++)
                    {
                        XMLInterface.listSUBSYSTEM.Add(m_FormConnectionParameters.listTempGateway[i]);
                    }
                    // The file is saved first. The OPC-side data is then rebuilt from the XML data
                    // with the same false argument that Form1_Load uses at startup.
                    XMLInterface.saveXML();
                    OPC_Update_XMLdate_to_OPCdate(false);
                }
            }
            enableGUIButtonConfiguration(true);
        }

        /// <summary>
        /// Second menu entry for the same dialog.
        /// </summary>
        private void configurationParametersToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            changeConfiguration();
        }

        //Obtaind value valid for license - from OPCInterfcae
        public Int16 get_Int16_Value_Without_Config_Check(PropertyTAG property, Int16 value)
        {
            Int16 intReturnValue;
            // A value passes only while the demo version is running, or while the tag is marked
            // licensed and the licence is Licensed. Otherwise the Unlicensed command code is
            // returned. A value of -1 means "use the default". For example, in the demo with a
            // default of 0, -1 returns 0 and 5 returns 5.
            if ((OPC_LicenseState == LicenseState.DEMOversionRunning) || ((property.isLicensed == enumTypeTAGstate_License.Licensed) && (OPC_LicenseState == LicenseState.Licensed)))
            {
                if (value == -1)
                {
                    intReturnValue = System.Convert.ToInt16(OPCInterface.objSettings.intDefault_Value_TAG);
                }
                else
                {
                    intReturnValue = value;
                }
            }
            else
            {
                intReturnValue = System.Convert.ToInt16(FibroLaser_Gateway_CommandSetCommand.Unlicensed);
            }
            return intReturnValue;
        }

        //Obtaind value valid for license - from OPCInterfcae
        public Int32 get_Int32_Value_Without_Config_Check(PropertyTAG property, Int32 value)
        {
            Int32 intReturnValue;
            // Same licence rule and -1 default as the Int16 version, with the default and the
            // Unlicensed code converted to Int32.
            if ((OPC_LicenseState == LicenseState.DEMOversionRunning) || ((property.isLicensed == enumTypeTAGstate_License.Licensed) && (OPC_LicenseState == LicenseState.Licensed)))
            {
                if (value == -1)
                {
                    intReturnValue = System.Convert.ToInt32(OPCInterface.objSettings.intDefault_Value_TAG);
                }
                else
                {
                    intReturnValue = value;
                }
            }
            else
            {
                intReturnValue = System.Convert.ToInt32(FibroLaser_Gateway_CommandSetCommand.Unlicensed);
            }
            return intReturnValue;
        }


        //Obtaind value valid for license - from OPCInterfcae
        public float get_float_Value_Without_Config_Check(PropertyTAG property, float value)
        {
            // The initial -1 is replaced on every path below.
            float intReturnValue = -1;
            // Same rule for floats. The value is compared with -1 as a float, and the Unlicensed
            // code goes through ToInt16 before it widens to float.
            if ((OPC_LicenseState == LicenseState.DEMOversionRunning) || ((property.isLicensed == enumTypeTAGstate_License.Licensed) && (OPC_LicenseState == LicenseState.Licensed)))
            {
                if (value == -1)
                {
                    intReturnValue = System.Convert.ToSingle(OPCInterface.objSettings.intDefault_Value_TAG);
                }
                else
                {
                    intReturnValue = value;
                }
            }
            else
            {
                intReturnValue = System.Convert.ToInt16(FibroLaser_Gateway_CommandSetCommand.Unlicensed);
            }
            return intReturnValue;
        }


        //Obtaind value valid for license - from OPCInterfcae
        public string get_string_Value_Without_Config_Check(PropertyTAG property, string value)
        {
            string strReturnValue;
            // Same licence test, but strings get no default substitution. An unlicensed tag reads
            // as the literal "UnLicensed" and a licensed one as the value unchanged.
            if ((OPC_LicenseState == LicenseState.DEMOversionRunning) || ((property.isLicensed == enumTypeTAGstate_License.Licensed) && (OPC_LicenseState == LicenseState.Licensed)))
            {
                strReturnValue = value;
            }
            else
            {
                strReturnValue = "UnLicensed";
            }
            return strReturnValue;
        }

        /// <summary>
        /// Menu entry for the CSV export of the tag list.
        /// </summary>
        private void exportOPCTAGsConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            export_OPCTAG_CSV();
        }







        public void export_OPCTAG_CSV()
        {
            try
            {
                // The file is written only if the user confirms the save dialog. Cancelling writes
                // nothing.
                if (saveFileDialog_Export_OPC_TAG.ShowDialog() == DialogResult.OK)
                {
                    string path = saveFileDialog_Export_OPC_TAG.FileName;
                    // The delimiter comes from the settings in use. A value changed in the dialog
                    // counts only after it has been saved and reloaded.
                    char delimiter = OPCInterface.objSettings.strCSVexportDelimiter;

                    // The using block disposes the writer when the block ends, including when an
                    // exception leaves it for the catch below.
                    using (CsvFileWriter writer = new CsvFileWriter(path, delimiter))
                    {
                        //FORMAT BASIC
                        if (OPCInterface.objSettings.intExport_Full == 0)
                        {
                            // Basic format: one header row, then one row per tag with its full
                            // name, description and OPC class.
                            CsvRow row = new CsvRow();
                            // These Format strings have no placeholder, so each cell is the text
                            // itself and the extra argument is ignored.
                            row.Add(string.Format("Full Tag name", 0));
                            row.Add(string.Format("Tag description text", 1));
                            row.Add(string.Format("OPC Class", 2));
                            writer.WriteRow(row);

                            for (int i = 0; i < OPCInterface.listTags.Count; i++)
                            {
                                // The same row object is reused, so it is cleared before each tag;
                                // otherwise cells from earlier tags would be written again.
                                row.Clear();
                                row.Add(string.Format(OPCInterface.listTags[i].fullTagName, 0));
                                row.Add(string.Format(OPCInterface.listTags[i].description, 1));
                                // The basic format writes typeOfTag, while the full format below
                                // derives its columns from ValueType.
                                row.Add(string.Format(OPCInterface.listTags[i].typeOfTag.ToString(), 2));
                                writer.WriteRow(row);
                            }
                        }
                        else
                        {
                            //FORMAT FULL - POST PROJECT PVSS - BW GMS4S
                            CsvRow rowFull = new CsvRow();

                            //Header
                            rowFull.Add(string.Format("#", 0));
                            // Full format: lines beginning with "#" describe the record layout,
                            // followed by one server record "S", one group record "G" and one tag
                            // record "T" per tag.
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            rowFull.Add("# Server Data: S");
                            rowFull.Add("[Server name (DB element)]");
                            rowFull.Add("[ProgId]");
                            rowFull.Add("[Description]");
                            rowFull.Add("[Name]");

                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            rowFull.Add("#");
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            rowFull.Add("# [opc_3]");
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            // Convert.ToChar(34) is the double-quote character. Each of the two
                            // values is written with two quote characters on each side.
                            rowFull.Add(string.Format("# server = {0}{1}{2}{3}{4} {5}{6}{7}{8}{9} ", Convert.ToChar(34), Convert.ToChar(34), "FibrolaserIII_OPC_Server", Convert.ToChar(34), Convert.ToChar(34), Convert.ToChar(34), Convert.ToChar(34), "460761AD-5320-48F9-9140-E3D7120F81CE", Convert.ToChar(34), Convert.ToChar(34)));
                            writer.WriteRow(rowFull);

                            rowFull.Clear();
                            rowFull.Add(string.Format("#", 0));
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            // Server record with a fixed name, the configured OPC name and
                            // description, and the fixed server name.
                            rowFull.Add("S");
                            rowFull.Add(string.Format("{0}", "FibroLaserIII"));
                            rowFull.Add(string.Format("{0}", OPCInterface.objOPC_Property.strOPC_name));
                            rowFull.Add(string.Format("{0}", OPCInterface.objOPC_Property.strOPC_description));
                            rowFull.Add(string.Format("{0}", "FibroLaserIII_OPC_Server"));
                            writer.WriteRow(rowFull);

                            rowFull.Clear();
                            rowFull.Add(string.Format("#", 0));
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            rowFull.Add("# Groups Data: G  ");
                            rowFull.Add("[Group name (DB element)]");
                            rowFull.Add("[Description]");
                            rowFull.Add("[Name]");
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            rowFull.Add(string.Format("#", 0));
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            // One group, "Zones", used for name, description and display name.
                            rowFull.Add("G");
                            rowFull.Add("Zones");
                            rowFull.Add("Zones");
                            rowFull.Add("Zones");
                            writer.WriteRow(rowFull);

                            rowFull.Clear();
                            rowFull.Add(string.Format("#", 0));
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            // Nine header cells are written for the tag record.
                            rowFull.Add("# Tag Data: T");
                            rowFull.Add("[Tag name]");
                            rowFull.Add("[Type]");
                            rowFull.Add("[Direction]");
                            rowFull.Add("[PVSS DP name]");
                            rowFull.Add("[PVSS DPT name]");
                            rowFull.Add("[PVSS DPE name]");
                            rowFull.Add("[Description]");
                            rowFull.Add("[Name]");
                            writer.WriteRow(rowFull);
                            rowFull.Clear();
                            rowFull.Add(string.Format("#", 0));
                            writer.WriteRow(rowFull);

                            // Each tag row holds "T", the full name, the type, the direction "IO",
                            // the description, the class, and the description twice more.
                            for (int i = 0; i < OPCInterface.listTags.Count; i++)
                            {
                                rowFull.Clear();
                                rowFull.Add("T");
                                rowFull.Add(OPCInterface.listTags[i].fullTagName);

                                // The four value types map to their type names. A value type
                                // outside these cases adds no cell, which moves every later cell
                                // one place left.
                                switch (OPCInterface.listTags[i].ValueType)
                                {
                                    case enumTypeVariable.Int16:
                                        rowFull.Add("INT16");
                                        break;
                                    case enumTypeVariable.Int32:
                                        rowFull.Add("INT32");
                                        break;
                                    case enumTypeVariable.Float:
                                        rowFull.Add("FLOAT32");
                                        break;
                                    case enumTypeVariable.String:
                                        rowFull.Add("STRING");
                                        break;
                                }

                                rowFull.Add("IO");

                                rowFull.Add(OPCInterface.listTags[i].description);

                                // Only Float tags get the analog class; Int16, Int32 and String
                                // tags get the multi-state class.
                                switch (OPCInterface.listTags[i].ValueType)
                                {
                                    case enumTypeVariable.Int16:
                                        rowFull.Add("GMS_OPC_MultiStateInput");
                                        break;
                                    case enumTypeVariable.Int32:
                                        rowFull.Add("GMS_OPC_MultiStateInput");
                                        break;
                                    case enumTypeVariable.Float:
                                        rowFull.Add("GMS_OPC_AnalogInput");
                                        break;
                                    case enumTypeVariable.String:
                                        rowFull.Add("GMS_OPC_MultiStateInput");
                                        break;
                                }

                                rowFull.Add(OPCInterface.listTags[i].description);
                                rowFull.Add(OPCInterface.listTags[i].description);

                                writer.WriteRow(rowFull);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure of the dialog, the writer or the rows ends the export, goes to the
                // console in full and shows its message to the user.
                Console.WriteLine(ex.ToString());
                MessageBox.Show(this, ex.Message, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void listEntityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A new, non-modal entity list window opens on each click and receives OPCInterface by
            // reference.
            FormListEntity frm_ListEntity = new FormListEntity(ref OPCInterface);
            frm_ListEntity.Show();
        }

        /// <summary>
        /// Timer Function that periodically checks status.  
        /// </summary>
        private void GUI_TimerMonitorAlarmedCheck_Tick(object sender, EventArgs e)
        {
            // Check device is connected.
            if (OPCInterface.listSUBSYSTEM[0].ConnectionState == SUBSYSTEMConnectionState.Disconnected)
                return;

            // Only subsystem 0 is checked, and nothing happens while it is disconnected. Tiles are
            // numbered from one, so a monitor with numberMaxCameraOnMonitor of 4 checks tiles 1 to
            // 4.
            foreach (KeyValuePair<int, OPC_MonitorAlarmedCamera> val in OPCInterface.listSUBSYSTEM[0].mapOPC_MonitorAlarmedCamera)
            {
                for (int i = 0; i < val.Value.numberMaxCameraOnMonitor; i++)
                {
                    int tileNumber = i + 1;
                    // The alarmed-camera list is looked up by tile number (i + 1), not by i. A
                    // tile with no alarmed camera left is reset.
                    if (val.Value.listLogicalIdCamerasAlarmed[tileNumber].Count == 0)
                    {
                        //do reset tile displayed camera
                        val.Value.resetTile(tileNumber);
                    }
                }
            }
        }
    }
}
