/*
 * Builds the OPC side of the main form. It registers and unregisters the server, creates and
 * deletes tags, and rebuilds in-memory subsystem state whenever a configuration file is
 * (re)loaded. It also applies operator changes to polling intervals and works out the OPC quality
 * attached to each tag value. The central path is OPC_Update_XMLdate_to_OPCdate, which runs in a
 * fixed order: stop every timer, load the XML, compare it with memory, copy settings, rebuild or
 * patch the subsystem list, recreate or refresh tags, make one direct connection pass, and finally
 * restart the timers. Flags such as lock_TAG_MakerUpdate and lock_TimerConnection are shared with
 * other parts of the form and keep those steps from running twice at once.
 */
using Lantedor.Sdk;
using Lantedor.Sdk.Entities;
using Lantedor.Sdk.Queries;
using BrightIdeasSoftware;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using WtOPCsvr_Library;

namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        #region OPC

        // Registra il Server OPC
        public void OPC_Register()
        {
            // The registry entry points at the executable in the startup folder, so registering
            // from a copy of the program that is in a different folder makes OPC clients launch
            // that copy.
            string strServerPath = Application.StartupPath + "\\OPC-SecurityCenter.exe";

            //
            // Try to register the server and log the result
            //
            if (WtOPCsvr_DLL.UpdateRegistry(GUID_S4S_OPC_FibroLaser.ToByteArray(), OPCInterface.objOPC_Property.strOPC_name,
                OPCInterface.objOPC_Property.strOPC_description, strServerPath))
            {
                // The success and error branches build the same text with a different prefix, so
                // the log line always names the server configured in memory at the time of the
                // call.
                string strLog = "Registration: ";
                strLog += OPCInterface.objOPC_Property.strOPC_name;
                OPC_LOG(enumImageLOG.Info, "WTOPCSvr", strLog);
            }
            else
            {
                // A false return from UpdateRegistry is only logged here; no retry is made and no
                // exception reaches the caller.
                string strLog = "ERROR Registration: ";
                strLog += OPCInterface.objOPC_Property.strOPC_name;
                OPC_LOG(enumImageLOG.Error, "WTOPCSvr", strLog);
            }
        }

        /// <summary>
        /// Cancella la registrazion di OPC Server
        /// </summary>
        public void OPC_UnRegister()
        {
            string strLog;
            //
            // Try to unregister the server and log the result
            //
            if (WtOPCsvr_DLL.UnregisterServer(GUID_S4S_OPC_FibroLaser.ToByteArray(), OPCInterface.objOPC_Property.strOPC_name))
            {
                // Unregistering uses the same GUID bytes and server name as OPC_Register, so it
                // only removes an entry created with the name currently held in OPCInterface.
                strLog = "Delete registration: ";
                strLog += OPCInterface.objOPC_Property.strOPC_name;

                OPC_LOG(enumImageLOG.Attention, "WTOPCSvr", strLog);
            }
            else
            {
                // A failed unregistration is logged as Error and otherwise ignored, so the caller
                // cannot tell the two outcomes apart.
                strLog = "ERROR Delete registration: ";
                strLog += OPCInterface.objOPC_Property.strOPC_name;

                OPC_LOG(enumImageLOG.Error, "WTOPCSvr", strLog);
            }
        }

        /// <summary>
        /// Disconnetti client OPC dal server
        /// ATTENTION: clients disconnected GET out of reference on TAGs
        /// </summary>
        private void OPC_DisconnectOPCClient()
        {
            // The tray icon switches to the waiting state before the request, so the operator sees
            // the change even when the request throws.
            GUI_setIconTrayState(enumIconTrayState.waitDisconnectionClient);
            OPC_LOG(enumImageLOG.Info, "WTOPCSvr", "Server Application to request that all Clients gracefully disconnect.");
            try
            {
                // Asks connected clients to drop their tag references; it has to run before tags
                // are deleted, because clients that still hold handles would point at removed
                // tags.
                WtOPCsvr_DLL.RequestDisconnect();
            }
            catch (Exception)
            {
                OPC_LOG(enumImageLOG.Event, "WTOPCSvr", "Failed request Disconnect.");
            }
        }

        private void OPC_Close()
        {
            // Closes the form through the normal Windows Forms path, so the form's closing
            // handlers run as for a user close.
            Close();
        }

        private void OPC_Start()
        {
            // Nothing changes when the license check fails: the buttons, menu items and update
            // flag keep their stopped state.
            if (isStateLicense())
            {
                GUI_setIconTrayState(enumIconTrayState.play);

                // Clearing this flag lets the periodic update code push subsystem status into tags
                // again; OPC_Stop sets it back to true.
                OPC_isSotopedUpdate = false;

                GUI_Button_Start.Visible = false;
                GUI_Button_Pause.Visible = true;

                GUI_startServerToolStripMenuItem.Visible = false;
                GUI_stopServerToolStripMenuItem.Visible = true;

                GUI_startToolStripMenuItem.Visible = false;
                GUI_stopToolStripMenuItem.Visible = true;

                OPC_LOG(enumImageLOG.Info, "OPC Server", "Started... OPC server starts to update the status of SUBSYSTEM  and OPC TAGs");
            }
        }

        private void OPC_Stop()
        {
            GUI_setIconTrayState(enumIconTrayState.stop);

            // Setting the flag pauses tag updates only; the tags, the timers and the client
            // connections stay in place, so OPC_Start can resume without rebuilding anything.
            OPC_isSotopedUpdate = true;
            GUI_Button_Start.Visible = true;
            GUI_Button_Pause.Visible = false;
            GUI_startServerToolStripMenuItem.Visible = true;
            GUI_stopServerToolStripMenuItem.Visible = false;
            GUI_startToolStripMenuItem.Visible = true;
            GUI_stopToolStripMenuItem.Visible = false;
            OPC_LOG(enumImageLOG.Attention, "OPC Server", "Stopped... OPC server stops to update the status of FibroLaser SUBSYSTEM  and OPC TAGs");
        }

        private void OPC_Tags_Delete()
        {
            // Works as a simple re-entrancy guard: a second call made while a delete or rebuild
            // already holds the flag returns at once and removes nothing.
            if (lock_TAG_MakerUpdate == true) return;
            lock_TAG_MakerUpdate = true;

            // clean up items
            for (uint ix = 0; ix < OPCInterface.listTags.Count; ix++)
            {
                try
                {
                    // Handles are read from TagHandle by position, so TagHandle must have at least
                    // as many entries as listTags; a failed removal is logged and the loop goes on
                    // with the next index.
                    WtOPCsvr_DLL.RemoveTag(TagHandle[ix]);
                }
                catch (Exception)
                {
                    OPC_LOG(enumImageLOG.Error, "WTOPCSvr", "Delete OPC TAG(s)successfully.");
                }
            }
            // The list is cleared even when some RemoveTag calls threw, so afterwards the
            // in-memory list is empty whatever is left in the server.
            OPCInterface.listTags.Clear();
            OPC_LOG(enumImageLOG.Info, "WTOPCSvr", "Delete OPC TAG(s)successfully.");
            // The guard is only released on this line, so an exception thrown outside the per-tag
            // try would leave it set and block later deletes.
            lock_TAG_MakerUpdate = false;
        }

        private void OPC_Initialization()
        {
            //---------------------------
            // INITIALIZATION of OPC Server
            OPC_LOG(enumImageLOG.Info, "OPC Server", "OPC Server Session Initialization");

            int indexMAX = XMLInterface.listSUBSYSTEM.Count;
            // Marks the session as past its first access, so later configuration reloads compare
            // the new XML with the subsystems already in memory.
            OPC_FirstAccess = false;

            // The license is checked before any tags are built, so OPC_Start at the end can rely
            // on the license state it reads.
            ManagerLicense();

            // Old tags are removed before new ones are made, so a repeated initialization does not
            // register a second set of tags next to the first.
            OPC_Tags_Delete();

            // Tags are created first and then given their current values, and only after that is
            // the tree view built from the new tags.
            OPC_Tags_Maker(true, false);

            OPC_Tags_Update(true);

            OPC_TreeView_Maker();

            OPC_LOG(enumImageLOG.Info, "OPC Server", "Starting Update System Status");
            // The server starts updating only after tags and tree exist, and only if the license
            // check inside OPC_Start passes.
            OPC_Start();
        }

        /// <summary>
        ///  Aggiorna i dati fra XML e OPC Server
        /// </summary>
        public void OPC_Update_XMLdate_to_OPCdateWithOutControl()
        {
            try
            {
                // The false argument skips every confirmation dialog, so a change to the subsystem
                // count or tag names rebuilds the tags without asking.
                OPC_Update_XMLdate_to_OPCdate(false);
            }
            catch (Exception)
            {
                OPC_LOG(enumImageLOG.Error, "OPC Server", "Failed Update XML data.");
            }            
        }

        /// <summary>
        ///  Aggiorna i dati fra XML e OPC Server
        /// </summary>
        public void OPC_Update_XMLdate_to_OPCdateWithControl()
        {
            try
            {                
                // The true argument makes a structural change ask the operator first; answering No
                // leaves the loaded XML in XMLInterface but does not apply it to OPCInterface.
                OPC_Update_XMLdate_to_OPCdate(true);                        
            }
            catch (Exception)
            {
                OPC_LOG(enumImageLOG.Error, "OPC Server", "Failed Update XML data.");
            }
        }

        /// <summary>
        /// Aggiornamento XML del server OPC.
        /// </summary>
        /// <param name="withControl">se false non chiede conferma per il reset dell'opc server</param>
        /// <returns>Risultato aggiornamento false errore</returns>
        private bool OPC_Update_XMLdate_to_OPCdate(bool withControl)
        {
            // The method returns false only when an exception reaches the outer catch; both a
            // cancelled reload and a finished one return true.
            bool resultUpdate = true;
            // Set when the number of subsystems, a subsystem tag name or the tag delimiter differs
            // between the new XML and memory, because those values decide which tags exist and
            // what they are called.
            bool is_NeedReCreateTag = false;
            try
            {
                OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("DOWNLOAD Configuration in progress ..."));
                // The list view is disabled while memory is rebuilt, so the user cannot act on
                // entities that are being replaced.
                GUI_ObjectListView.Enabled = false;
                Console.WriteLine("--------------------------------");
                Console.WriteLine("          DOWNLOAD");
                Console.WriteLine("--------------------------------");

                // All four timers are stopped first, so no tick reads OPCInterface while its lists
                // are cleared and refilled.
                GUI_Timer_Connection.Stop();
                GUI_Timer_Status.Stop();
                GUI_Timer_Command.Stop();
                GUI_TimerMonitorAlarmedCheck.Stop();
                if (LOGdetail == enumLOGdetail.High)
                {
                    OPC_LOG(enumImageLOG.Info, "OPC Server", "Stopping Timer Connection Management");
                    OPC_LOG(enumImageLOG.Info, "OPC Server", "Stopping Timer Status Management");
                }
                OPC_LOG(enumImageLOG.Info, "OPC Server", "DOWNLOD CONFIGURATION");
                OPC_LOG(enumImageLOG.Info, "OPC Server", "Update XML data - Started. XML path:<" + XMLInterface.strPathXMLFile + ">");

                Console.WriteLine(" Load XML file");
                //--------------------------------
                XMLInterface.loadXML();
               
                // The server name is right-aligned in a fixed-width field after the label; with a
                // 31-wide field, a name of 10 characters gets 21 leading spaces.
                string logMenuRegister = string.Format("{0}{1,31}", "Register OPC Server", XMLInterface.objOPC_Property.strOPC_name);                
                GUI_registerToolStripMenuItem.Text = logMenuRegister;
                string logMenuUnRegister = string.Format("{0}{1,25}", "Un-Register OPC Server", XMLInterface.objOPC_Property.strOPC_name);
                GUI_unRegisterToolStripMenuItem.Text = logMenuUnRegister;

                // Skipped on first access, when memory is empty and there is nothing to compare
                // with.
                if (OPC_FirstAccess == false)
                {
                    // The first subsystem's alarmed-monitor timers are stopped before the
                    // comparison; if the in-memory list is empty, this index throws and the outer
                    // catch reports the update as failed.
                    var runningCycleTimers = OPCInterface.listSUBSYSTEM[0].mapOPC_MonitorAlarmedCamera
                        .Where(m => m.Value.timerCycleTile.Enabled).Select(m => m.Value.timerCycleTile).ToList();
                    foreach (var MAP in OPCInterface.listSUBSYSTEM[0].mapOPC_MonitorAlarmedCamera)
                    {
                        MAP.Value.timerCycleTile.Stop();
                    }
                    // controllo la differenza fra indici
                    int countList_XML = XMLInterface.listSUBSYSTEM.Count;
                    // Example: an XML with 3 subsystems against 2 in memory takes the count-change
                    // branch; an equal count of 2 goes on to compare names one position at a time.
                    int countList_MEMORY = OPCInterface.listSUBSYSTEM.Count;

                    // A different count changes how many static tags exist, so the tags must be
                    // rebuilt and cannot be updated in place.
                    if (countList_XML != countList_MEMORY)
                    {
                        if (withControl)
                        {
                            if (MessageBox.Show("ATTENTION! The new configuration includes the change of parameters needed to create the static number of opc tags." +
                        " If you load the new configuration, the system will stop the server and recreate the tags, then re-enable the functionality. Are you sure you want to change the configuration?",
                            "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                            {
                                // Returns before anything is copied into OPCInterface, so memory
                                // and tags keep the old configuration.
                                foreach (var cycleTimer in runningCycleTimers) cycleTimer.Start();
                                OPC_RestartTimersAfterCancel();
                                return true;
                            }
                            is_NeedReCreateTag = true;
                        }
                        else
                        {
                            is_NeedReCreateTag = true;
                        }
                        OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("It changed the number of subsystems configured."));
                    }
                    else
                    {

                        // The counts are equal here, so indexing both lists by the same position
                        // stays in range.
                        for (int indexList = 0; indexList < countList_MEMORY; indexList++)
                        {
                            // The delimiter test does not depend on indexList, so a changed
                            // delimiter triggers a rebuild at the first position even when every
                            // name matches.
                            if (XMLInterface.listSUBSYSTEM[indexList].strTAG_Name != OPCInterface.listSUBSYSTEM[indexList].strTAG_Name ||
                               XMLInterface.objOPC_Property.strDelimiter != OPCInterface.objOPC_Property.strDelimiter)
                            {
                                if (withControl)
                                {
                                    if (MessageBox.Show("ATTENTION! The new configuration includes the change of parameters needed to create the static number of opc tags." +
                        " If you load the new configuration, the system will stop the server and recreate the tags, then re-enable the functionality. Are you sure you want to change the configuration?",
                            "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                                    {
                                        foreach (var cycleTimer in runningCycleTimers) cycleTimer.Start();
                                        OPC_RestartTimersAfterCancel();
                                        return true;
                                    }
                                    is_NeedReCreateTag = true;
                                }
                                else
                                {
                                    is_NeedReCreateTag = true;
                                }
                                OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("It changed the TAG name of subsystems configured."));

                                // One difference is enough to rebuild everything, so the loop
                                // stops at the first mismatch and asks at most once.
                                break;
                            }
                        }
                    }

                }

                // File path and upload date are copied before memory is rebuilt, so OPCInterface
                // reflects the file just read even if a later step fails.
                OPCInterface.dateXMLUploaded = XMLInterface.dateXMLUploaded;
                OPCInterface.strPathXMLFile = XMLInterface.strPathXMLFile;

                // The host name and address list are read again on every reload, so a changed
                // network setup shows up after the next configuration load.
                OPCInterface.HostName = Dns.GetHostName();
                OPCInterface.HostIP = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (IPAddress ip in OPCInterface.HostIP)
                {
                    // The first IPv4 address in the list is kept, by comparing the enum names,
                    // which are both InterNetwork; with no IPv4 address, HostIPaddress keeps its
                    // previous value.
                    if (ip.AddressFamily.ToString() == ProtocolFamily.InterNetwork.ToString())
                    {
                        OPCInterface.HostIPaddress = ip.ToString();
                        break;
                    }
                }
              
                // Settings and OPC properties are replaced with new objects built from the XML, so
                // later XML loads do not change the live objects through a shared reference.
                OPCInterface.objSettings = new OPC_Settings(XMLInterface.objSettings);
				OPCInterface.objOPC_Property = new OPC_Property(
                   XMLInterface.objOPC_Property.strDelimiter, XMLInterface.objOPC_Property.strOPC_name,
				   XMLInterface.objOPC_Property.strOPC_description, XMLInterface.objOPC_Property.strOPC_quality);

                //loglevel
                LOGdetail = XMLInterface.objSettings.enumLoGDetail;
                // The combo box position follows the order Low, Medium, High as indexes 0, 1 and
                // 2.
                if (LOGdetail == enumLOGdetail.Low)
                {
                    GUI_comboBox_Detail_LOG.SelectedIndex = 0;
                    OPC_LOG(enumImageLOG.Info, "OPC Server", "Changed the level of detail of the Log: LOW detail.");
                }
                else if (LOGdetail == enumLOGdetail.Medium)
                {
                    GUI_comboBox_Detail_LOG.SelectedIndex = 1;
                    OPC_LOG(enumImageLOG.Info, "OPC Server", "Changed the level of detail of the Log: MEDIUM detail.");
                }
                
                if (LOGdetail == enumLOGdetail.High)
                {
                    GUI_comboBox_Detail_LOG.SelectedIndex = 2;
                    OPC_LOG(enumImageLOG.Info, "OPC Server", "Changed the level of detail of the Log: HIGH detail.");
                }
                if (LOGdetail ==enumLOGdetail.High)
                {
                    OPC_LOG(enumImageLOG.Info, "OPC Server", "Loaded and initialized: SETTINGS, successfully.");
                }
                // Logs the chosen detail level once more in a shorter form; a value outside the
                // three cases logs nothing.
                switch (LOGdetail)
                {
                    case enumLOGdetail.High:
                        OPC_LOG(enumImageLOG.Info, "OPC Server", "Detail LOG: High");
                        break;
                    case enumLOGdetail.Low:
                        OPC_LOG(enumImageLOG.Info, "OPC Server", "Detail LOG: Low");
                        break;
                    case enumLOGdetail.Medium:
                        OPC_LOG(enumImageLOG.Info, "OPC Server", "Detail LOG: Medium");
                        break;
                }
               
                // maker list of serial port 
                string[] portnames = SerialPort.GetPortNames();


                // A full rebuild runs on first access or after a structural change; otherwise the
                // else branch only patches descriptive fields in place.
                if (is_NeedReCreateTag || OPC_FirstAccess)
                {
                    OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("Creation data memory"));
                    // cleaning of list -- necessario per pulire da dati obsoleti
                    for (int indexTAG_Update_Tree = 0; indexTAG_Update_Tree < OPCInterface.listSUBSYSTEM.Count; indexTAG_Update_Tree++)
                    {                       
                        // The tree update list is emptied before the subsystems are replaced, so
                        // it holds no references to objects that are about to be discarded.
                        list_TAG_Update_Tree.Clear();
                        GC.Collect();
                    }
                    // Emptying the list means the new subsystems get positions 0..n-1 in the same
                    // order as in the XML, which the name comparison on the next reload depends
                    // on.
                    OPCInterface.listSUBSYSTEM.Clear();                    

                    // make memory for subsystem
                    for (int indexSubsystem = 0; indexSubsystem < XMLInterface.listSUBSYSTEM.Count; indexSubsystem++)
                    {
                        SUBSYSTEMConfigured is_listSUBSYSTEM_isConfigured = SUBSYSTEMConfigured.NotConfigured;
                        // The first subsystem is always Configured; a later one is NotConfigured
                        // only when its description is exactly EXAMPLE. Example: descriptions
                        // "EXAMPLE", "Site A", "EXAMPLE" give Configured, Configured,
                        // NotConfigured.
                        if (XMLInterface.listSUBSYSTEM[indexSubsystem].strDescription == "EXAMPLE" && indexSubsystem > 0)
                        {
                            is_listSUBSYSTEM_isConfigured = SUBSYSTEMConfigured.NotConfigured;
                        }
                        else
                        {
                            is_listSUBSYSTEM_isConfigured = SUBSYSTEMConfigured.Configured;
                        }
                        // Each subsystem takes its connection details, scenarios and
                        // alarmed-monitor lists from the matching XML entry, and the default tag
                        // value and settings from the objects copied above.
                        OPC_SUBSYSTEM statusOPC_Subsystem = new OPC_SUBSYSTEM(this,
                            is_listSUBSYSTEM_isConfigured,
                            XMLInterface.listSUBSYSTEM[indexSubsystem].strDescription,
                            XMLInterface.listSUBSYSTEM[indexSubsystem].strTAG_Name,
                            XMLInterface.listSUBSYSTEM[indexSubsystem].strTCP_IP,
                            XMLInterface.listSUBSYSTEM[indexSubsystem].strTCP_UserName,
                            XMLInterface.listSUBSYSTEM[indexSubsystem].strTCP_Password,
                            OPCInterface.objSettings.intDefault_Value_TAG,
                            XMLInterface.listSUBSYSTEM[indexSubsystem].listXML_Scenari,
                            XMLInterface.listSUBSYSTEM[indexSubsystem].listXML_MonitorAlarmed,
                            OPCInterface.objSettings);

                        OPCInterface.listSUBSYSTEM.Add(statusOPC_Subsystem);
                        
                        // Every new subsystem starts in the disconnected state until the
                        // connection pass at the end of this method or the connection timer
                        // connects it.
                        SecurityCenter_DisconnectedState(indexSubsystem); // make state                        
                                             

                        //-------------------------
                        // Indica l'ultimo agiornamento dello stato del sottosistema
                        OPCInterface.listSUBSYSTEM[indexSubsystem].dateLastUpdate = DateTime.Now;
                      
                        //--------------------
                        // LISTE ENTITA Sottosistema FIBROLASER
                        OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("Read Object List and save of the objects in the memory: entity count [{0}]", XMLInterface.listObjectsEntity.Count));

                        // loop sulla lista precedentemente caricata dal client Security Center
                        for (int indexEntity = 0; indexEntity < XMLInterface.listObjectsEntity.Count; indexEntity++)
                        {
                            //----------------------
                            // TYPE
                            // Create Entity in memory
                            int LogicaID = Convert.ToInt32(XMLInterface.listObjectsEntity[indexEntity].ObjectID);
                            // Convert.ToInt32 throws on text that is not a number; that exception
                            // is not caught inside the loop, so it ends the whole update through
                            // the outer catch.
                            int Type = Convert.ToInt32(XMLInterface.listObjectsEntity[indexEntity].ObjectType);
                            string Name = XMLInterface.listObjectsEntity[indexEntity].Description;
                            string GUID = XMLInterface.listObjectsEntity[indexEntity].GUID;
                            // Only entities with a logical ID of zero or more are added, so
                            // listOPC_Entity positions and this loop's index can differ once any
                            // entity is skipped.
                            if (LogicaID >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity.Add(
                                   new OPC_Entity(this,
                                   OPCInterface.listSUBSYSTEM[indexSubsystem].intDefault_Value_TAG,
                                   LogicaID, GUID, Type, Name,
                               OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_MonitorAlarmed));
                                
                                // The entity was just appended, so its position is the last index;
                                // the GUID map stores this position for lookups by GUID.
                                int dataListIndex = OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity.Count - 1;

//----------------
// HASH MAP indici

                                // Save GUID in HASH-Map: not possible have duplicated key
                                try
                                {
                                    // An entity with a null or empty GUID stays in the list but
                                    // cannot be found through the map.
                                    if (GUID != null && GUID != "")
                                    {
                                        // On a duplicate GUID the first entity keeps the key.
                                        // Example: GUIDs A, B, A give list positions 0, 1, 2 and a
                                        // map holding A→0 and B→1, so the third entity can only be
                                        // reached through the list.
                                        if (!OPCInterface.listSUBSYSTEM[indexSubsystem].mapOPC_Entity.ContainsKey(GUID))
                                        {
                                            int Index = dataListIndex;
                                            OPCInterface.listSUBSYSTEM[indexSubsystem].mapOPC_Entity.Add(GUID, Index);
                                            OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("Key added in HashMap[count:{2}]. Key:GUID[{0}], Value:IndexList[{1}]",
                                                GUID, Index, OPCInterface.listSUBSYSTEM[indexSubsystem].mapOPC_Entity.Count));
                                        }
                                        else
                                        {
                                            // The duplicate is logged and not mapped, but it is
                                            // still in listOPC_Entity and still counts toward the
                                            // entity count.
                                            OPC_LOG(enumImageLOG.Attention, "OPC Server", string.Format("WARNING (there is a duplicate in xml) Key is already added in the Hash-Map GUID[{0}]. The entity with LogicalId:[{1}] is not mapped in the Hash-Map.", GUID, LogicaID));
                                        }
                                    }
                                    else
                                    {
                                        OPC_LOG(enumImageLOG.Attention, "OPC Server", string.Format("GUID empty..."));
                                    }
                                }
                                catch (Exception excep)
                                {
                                    Console.WriteLine("TCP Close Connection {0}", excep.ToString());
                                    SecurityCenter_DisconnectedState(indexSubsystem);
                                }
                            }
                            else
                            {
                                OPC_LOG(enumImageLOG.Attention, "OPC Server", string.Format("Entity not added because its Logical Id is not valid [{0}], GUID[{1}] Type[{2}] Name[{3}]",
                                 LogicaID, GUID, Type, Name));
                            }
                        }
                        //--------------------
                        // Close Server SC SDK
                        {
                            try
                            {
                                // After each subsystem is rebuilt, the single shared SDK session
                                // is logged off, so the connection pass later in this method
                                // starts from a fresh login.
                                if (_sdk.IsConnected)
                                {
                                    try
                                    {
                                        // A failed logoff still marks the subsystem disconnected,
                                        // so its state matches the connection that was dropped.
                                        _sdk.LogOff();
                                        SecurityCenter_DisconnectedState(indexSubsystem);
                                    }
                                    catch (Exception excep)
                                    {
                                        Console.WriteLine("TCP Close Connection {0}", excep.ToString());
                                        SecurityCenter_DisconnectedState(indexSubsystem);
                                    }
                                }
                            }
                            catch (Exception excep)
                            {
                                Console.WriteLine("TCP Close Connection {0}", excep.ToString());
                                SecurityCenter_DisconnectedState(indexSubsystem);
                            }
                        }
   
                    } // loop pulizia e nuova catalogazione dati
                }
                else
                {
                    //--------------------
                    // AGGIORNAMENTO CONFIGURAZIONE  in memoria
                    OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("Update data memory"));

                    // The in-place path assumes memory and XML have the same number of subsystems,
                    // which the comparison above confirmed or else it would have asked for a
                    // rebuild.
                    for (int indexSubsystem = 0; indexSubsystem < XMLInterface.listSUBSYSTEM.Count; indexSubsystem++)
                    {
                        // SUBSYSTEM infos
                        SUBSYSTEMConfigured is_listSUBSYSTEM_isConfigured = SUBSYSTEMConfigured.NotConfigured;
                        if (XMLInterface.listSUBSYSTEM[indexSubsystem].strDescription == "EXAMPLE" && indexSubsystem > 0)
                        {
                            is_listSUBSYSTEM_isConfigured = SUBSYSTEMConfigured.NotConfigured;
                        }
                        else
                        {
                            is_listSUBSYSTEM_isConfigured = SUBSYSTEMConfigured.Configured;
                        }
                        // The configured state, description, tag name, connection parameters and
                        // default value are rewritten, while entities, GUID map and connection state
                        // are kept as they were; new connection parameters apply at the next logon.
                        OPCInterface.listSUBSYSTEM[indexSubsystem].ConfiguredFromXML = is_listSUBSYSTEM_isConfigured;
                        OPCInterface.listSUBSYSTEM[indexSubsystem].strDescription = XMLInterface.listSUBSYSTEM[indexSubsystem].strDescription;
                        OPCInterface.listSUBSYSTEM[indexSubsystem].strTAG_Name = XMLInterface.listSUBSYSTEM[indexSubsystem].strTAG_Name;
                        OPCInterface.listSUBSYSTEM[indexSubsystem].strTCP_IP = XMLInterface.listSUBSYSTEM[indexSubsystem].strTCP_IP;
                        OPCInterface.listSUBSYSTEM[indexSubsystem].strTCP_UserName = XMLInterface.listSUBSYSTEM[indexSubsystem].strTCP_UserName;
                        OPCInterface.listSUBSYSTEM[indexSubsystem].strTCP_Password = XMLInterface.listSUBSYSTEM[indexSubsystem].strTCP_Password;
                        OPCInterface.listSUBSYSTEM[indexSubsystem].intDefault_Value_TAG = OPCInterface.objSettings.intDefault_Value_TAG;
                        OPCInterface.listSUBSYSTEM[indexSubsystem].dateLastUpdate = DateTime.Now;
                       
                    }
                }
                //----------------------------
                // RESTART TIMER POLLING STATUS
                GUI_Timer_Connection.Interval = OPCInterface.objSettings.intReconnectionFrequency * 1000;
                OPCInterface.objSettings.intStatusUpdate_ms = 1;
                if (OPCInterface.objSettings.intStatusUpdate_ms == -1)
                {
                    GUI_Timer_Status.Stop();
                }
                else
                {
                    GUI_Timer_Status.Interval = OPCInterface.objSettings.intReconnectionFrequency * 1000;
                }



                //-----------------
                // loop TAG OPC UPDATE
                if (is_NeedReCreateTag)
                {
                    // cleaning of list
                    list_TAG_Update_Tree.Clear();
                    // On the rebuild path the order matters: clients are asked to disconnect, old
                    // tags are removed, new ones are made and filled, and the tree is built last
                    // from the new tags.
                    Console.WriteLine("is_NeedReCreateTag");

                    //--------------
                    // Attenzione server deve essere chiuso.
                    OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("Creation OPC TAGs"));

                    // Tolgo tutte le referenze ai TAG
                    OPC_DisconnectOPCClient();
                    Console.WriteLine("OPC_Disconnect");

                    // Deleting while clients still hold handles would leave them pointing at
                    // removed tags, which is why the disconnect request comes first.
                    OPC_Tags_Delete();
                    Console.WriteLine("OPC_Tags_Delete");

                    // Tags are made from the subsystem list rebuilt above, so their count and
                    // names follow the new XML.
                    OPC_Tags_Maker(true, false);  // maker tags
                    Console.WriteLine("OPC_Tags_Maker");

                    OPC_Tags_Update(true); /// Update status TAG
                    Console.WriteLine("OPC_Tags_Update");

                    GUI_setIconTrayState(enumIconTrayState.play);                                       

                    OPC_TreeView_Maker();
                    Console.WriteLine("OPC_TreeView_Maker");
                }
                else
                {
                    
                    
                    // On first access no tags are refreshed here, because OPC_Initialization
                    // creates and fills them after this method has run.
                    if (!OPC_FirstAccess)
                    {
                        //--------------
                        OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("Update OPC TAGs"));
                        OPC_Tags_Update(true); /// Update status TAG                    
                        
                    }
                }
                                
                // avvia polling in sottothread
                if (!lock_TimerConnection)
                {
                    // The flag keeps the connection timer's handler from running a connection pass
                    // at the same moment as this direct call, which starts at subsystem 0.
                    lock_TimerConnection = true;
                    SecurityCenter_Connection(0);
                    GC.Collect();
                    lock_TimerConnection =  false;
                }
                // The connection timer is always restarted; the status timer is restarted only
                // when the status interval is not -1.
                GUI_Timer_Connection.Start();
                if (OPCInterface.objSettings.intStatusUpdate_ms != -1)
                {
                    GUI_Timer_Status.Start();
                }
                // The command timer always restarts with a fixed 500 ms interval, whatever the
                // settings hold.
                GUI_Timer_Command.Interval = 500;
                GUI_Timer_Command.Start();
                if (LOGdetail == enumLOGdetail.High)
                    OPC_LOG(enumImageLOG.Info, "OPC Server", "Starting Timer Connection Management");
                if (OPCInterface.objSettings.intStatusUpdate_ms != -1)
                {
                    if (LOGdetail == enumLOGdetail.High)
                        OPC_LOG(enumImageLOG.Info, "OPC Server", "Starting Timer Status Management");
                }


                //******************++

                if (OPCInterface.objSettings.delayMonitorAlarmedCheck > 0)
                {
                    // The delay is in minutes; a value of 5 gives 5 × 60 × 1000 = 300000 ms, and
                    // zero or less leaves this timer stopped.
                    GUI_TimerMonitorAlarmedCheck.Interval = OPCInterface.objSettings.delayMonitorAlarmedCheck * (60 * 1000);
                    GUI_TimerMonitorAlarmedCheck.Start();
                }

                //
                OPC_LOG(enumImageLOG.Load, "OPC Server", "Update XML data - Completed. XML path:<" + XMLInterface.strPathXMLFile + ">");
            }
            catch (Exception excep)
            {
                // Re-enabling the list view in the catch and again after it means a failed load
                // never leaves the list view locked.
                GUI_ObjectListView.Enabled = true;
                string logXML_Load = string.Format("Update XML data - Failed. XML path:<{0}> {1}", XMLInterface.strPathXMLFile, excep.ToString());
                OPC_LOG(enumImageLOG.Error, "OPC Server", logXML_Load);
                resultUpdate = false;
            }
            // This runs after both a success and a caught failure; timers that were stopped before
            // the failure stay stopped.
            GUI_ObjectListView.Enabled = true;
            OPC_LOG(enumImageLOG.Info, "OPC Server", string.Format("DOWNLOAD Completed!"));
            return resultUpdate;
        }

        private void OPC_RestartTimersAfterCancel()
        {
            GUI_Timer_Connection.Start();
            if (OPCInterface.objSettings.intStatusUpdate_ms != -1)
            {
                GUI_Timer_Status.Start();
            }
            GUI_Timer_Command.Start();
            if (OPCInterface.objSettings.delayMonitorAlarmedCheck > 0)
            {
                GUI_TimerMonitorAlarmedCheck.Start();
            }
            GUI_ObjectListView.Enabled = true;
        }

        /// <summary>
        /// Caricamento configurazione XML
        /// </summary>
        private void OPC_LoadConfiguration()
        {
            // open file di configurazione
            GUI_openFileDialog1.InitialDirectory = Application.StartupPath;
            if (GUI_openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The chosen path is stored before the update, so the update reads that file; a
                // cancelled dialog leaves the current path and memory as they are.
                string PATH = GUI_openFileDialog1.FileName;
                OPC_LOG(enumImageLOG.Info, "OPC Server", "Update XML Configuration File - File Path Selected :" + PATH);
                XMLInterface.strPathXMLFile = PATH;
                // A load from the menu always asks before a structural change, and the bool result
                // is not used here.
                OPC_Update_XMLdate_to_OPCdate(true);                
            }

        }

        /// <summary>
        /// Setta il tempo di polling per la verifica della connessione
        /// </summary>
        /// <param name="NewValue"></param>
        public void OPC_CommandChangeReconnectionFrequency(int NewValue)
        {
            try
            {
                // Both polling timers are stopped while their interval changes and are restarted
                // afterwards whatever the outcome.
                GUI_Timer_Connection.Stop();
                GUI_Timer_Status.Stop();
                // The accepted range is 1 to 3600 seconds; values outside the 16-bit range make
                // Convert.ToInt16 throw, and the catch logs the same range message. Example: 40000
                // throws and is reported out of range, and 30 sets both timers to 30000 ms.
                if (Convert.ToInt16(NewValue) >= 1 &&
                    Convert.ToInt32(NewValue) <= 3600)
                {
                    OPC_LOG(enumImageLOG.Command, "OPC Server", "COMMAND: Change Reconnection frequency from " +
                        OPCInterface.objSettings.intReconnectionFrequency + "s to " +
                        Convert.ToInt16(NewValue) + "s.");

                    // The same seconds value drives the connection and status timers, so this
                    // command also changes the status polling interval.
                    OPCInterface.objSettings.intReconnectionFrequency = Convert.ToInt16(NewValue);
                    GUI_Timer_Connection.Interval = OPCInterface.objSettings.intReconnectionFrequency * 1000;
                    GUI_Timer_Status.Interval = OPCInterface.objSettings.intReconnectionFrequency * 1000;
                }
                else
                {
                    OPC_LOG(enumImageLOG.Attention, "OPC Server", "COMMAND failed: Reconnection frequency is without range. Value [" +
                        NewValue + "] range [" + 1 + " to " + 3600.ToString() + "].");
                }
            }
            catch (Exception)
            {
                OPC_LOG(enumImageLOG.Attention, "OPC Server", "COMMAND failed: Reconnection frequency is without range. Value [" +
                       NewValue + "] range [" + 1 + " to " + 3600.ToString() + "].");
            }
            // Timers restart whether or not the value was accepted, and the tag update after them
            // republishes the frequency now held, so a rejected command leaves clients seeing the
            // unchanged value.
            GUI_Timer_Connection.Start();
            GUI_Timer_Status.Start();

            //--------------------
            // update tag
            OPC_TAG_Update(OPCInterface.objSettings.intReconnectionFrequencyProperty,
                OPCInterface.objSettings.intReconnectionFrequency,
                -1, true, false);
        }

        public void OPC_CommandChangeSystemUpdate(int NewValue)
        {
            try
            {
                // Only the status timer is touched; the connection timer keeps running at its own
                // interval.
                GUI_Timer_Status.Stop();

                // The range is -1 to 3600, where -1 keeps status polling off; the value is treated
                // as seconds and multiplied by 1000 for the timer interval.
                if (Convert.ToInt16(NewValue) >= -1 &&
                    Convert.ToInt32(NewValue) <= 3600)
                {
                    OPC_LOG(enumImageLOG.Command, "OPC Server", "COMMAND: Change Status Update from " +
                        OPCInterface.objSettings.intStatusUpdate_ms + "s to " +
                        Convert.ToInt16(NewValue) + "s.");

                    // Storing -1 keeps the previous interval on the timer, so a later change back
                    // to a positive value sets a new interval before the timer starts again.
                    OPCInterface.objSettings.intStatusUpdate_ms = Convert.ToInt16(NewValue);

                    // Example: a value of 10 gives a 10000 ms interval, and -1 skips the interval
                    // change so the timer stays stopped below.
                    if (OPCInterface.objSettings.intStatusUpdate_ms != -1)
                    {
                        GUI_Timer_Status.Interval = OPCInterface.objSettings.intStatusUpdate_ms * 1000;
                    }
                }
                else
                {
                    OPC_LOG(enumImageLOG.Attention, "OPC Server", "COMMAND failed: Status Update is without range. Value [" +
                        NewValue + "] range [" + -1 + " to " + 3600.ToString() + "].");
                }

            }
            catch (Exception)
            {
                OPC_LOG(enumImageLOG.Attention, "OPC Server", "COMMAND failed: Status Update is without range. Value [" +
                       NewValue + "] range [" + -1 + " to " + 3600.ToString() + "].");
            }
            // The timer restarts only when the stored value is not -1, so a command of -1 leaves
            // polling off until another command sets a positive value.
            if (OPCInterface.objSettings.intStatusUpdate_ms != -1)
            {
                GUI_Timer_Status.Start();
            }
            //--------------------
            // update tag
            OPC_TAG_Update(OPCInterface.objSettings.intStatusUpdate_msProperty, OPCInterface.objSettings.intStatusUpdate_ms, -1, true, false);
        }
        #endregion

        private ushort OPC_get_Quality_from_Value_Str(string value, PropertyTAG property, int indexSubsystem)
        {
            // The string value does not affect the result; quality depends only on the quality
            // mode, the subsystem's connection state and the tag's configured and licensed state.
            ushort _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            // In any mode other than DYNAMIC every tag reports GOOD, whatever its subsystem or
            // license state.
            if (OPCInterface.objOPC_Property.intOPC_quality == (int)enumOPC_Quality.DYNAMIC)
            {
                // An index of -1 stands for a tag that belongs to no subsystem, such as the
                // settings tags updated by the commands above, and it is always GOOD.
                if (indexSubsystem == -1)
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
                else if (OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState != SUBSYSTEMConnectionState.Connected ||
                    property.isConfigured == enumTypeTAGstate_Configured.NoConfigured ||
                    property.isLicensed == enumTypeTAGstate_License.Unlicensed)
                {
                    // In DYNAMIC mode one failed condition is enough for BAD: a subsystem that is
                    // not connected, a tag that is not configured, or a tag that is unlicensed.
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_BAD;
                }
                else
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
            }
            else
            {
                _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            }
            return _QUALITY;
        }

        private ushort OPC_get_Quality_from_Value_Int16(Int16 value, PropertyTAG property, int indexSubsystem)
        {
            ushort _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            // The value is compared with the default tag value, but only the same three conditions
            // as the string version decide the quality that is returned.
            if (value == OPCInterface.objSettings.intDefault_Value_TAG)
            {
                value = -1;
            }
            if (OPCInterface.objOPC_Property.intOPC_quality == (int)enumOPC_Quality.DYNAMIC)
            {
                if (indexSubsystem == -1)
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
                else if (OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState != SUBSYSTEMConnectionState.Connected ||                    
                    property.isConfigured == enumTypeTAGstate_Configured.NoConfigured ||
                    property.isLicensed == enumTypeTAGstate_License.Unlicensed)
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_BAD;
                }
                else
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
            }
            else
            {
                _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            }
            return _QUALITY;
        }

        private ushort OPC_get_Quality_from_Value_Int32(int value, PropertyTAG property, int indexSubsystem)
        {
            ushort _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            // Same rule as the Int16 version: a disconnected subsystem, an unconfigured tag or an
            // unlicensed tag gives BAD in DYNAMIC mode, and everything else gives GOOD.
            if (value == OPCInterface.objSettings.intDefault_Value_TAG)
            {
                value = -1;
            }
            if (OPCInterface.objOPC_Property.intOPC_quality == (int)enumOPC_Quality.DYNAMIC)
            {
                if (indexSubsystem == -1)
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
                else if (OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState != SUBSYSTEMConnectionState.Connected ||                    
                    property.isConfigured == enumTypeTAGstate_Configured.NoConfigured ||
                    property.isLicensed == enumTypeTAGstate_License.Unlicensed)
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_BAD;
                }
                else
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
            }
            else
            {
                _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            }
            return _QUALITY;
        }

        private ushort OPC_get_Quality_from_Value_Float(float value, PropertyTAG property, int indexSubsystem)
        {
            ushort _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            // The cast to short cuts off the fraction before the comparison, so 5.9 is compared as
            // 5; the quality itself follows the same three conditions as the other versions.
            if ((short)value == OPCInterface.objSettings.intDefault_Value_TAG)
            {
                value = -1;
            }
            if (OPCInterface.objOPC_Property.intOPC_quality == (int)enumOPC_Quality.DYNAMIC)
            {
                if (indexSubsystem == -1)
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
                else if (OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState != SUBSYSTEMConnectionState.Connected ||                    
                    property.isConfigured == enumTypeTAGstate_Configured.NoConfigured ||
                    property.isLicensed == enumTypeTAGstate_License.Unlicensed)
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_BAD;
                }
                else
                {
                    _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                }
            }
            else
            {
                _QUALITY = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
            }
            return _QUALITY;
        }
    }


}
