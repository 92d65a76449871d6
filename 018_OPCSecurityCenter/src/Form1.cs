/*
 * Builds the main window's tag tree from the OPC interface's settings and subsystem lists, and
 * runs the window timers, toolbar buttons and license flow around it. OPC_TreeView_Maker walks
 * every subsystem, scenario, entity and alarm monitor and adds a node for each. It also stores
 * each tag's tree position in its PropertyTAG through set_TREE_Property, so the status timer can
 * later find the node for a queued list_TAG_Update_Tree entry and hand the new value to
 * OPC_TREE_Update. Boolean flags such as lock_TreeCreation and lock_TimerStatusUpdate stop a
 * handler from starting again while it is still busy, and OPC_LicenseState gates the buttons and
 * timers. ManagerLicense picks demo or licensed mode; in demo mode a two-hour timer expires the
 * session, stops the server, and either closes the program or re-enters ManagerLicense once a
 * license is found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Timers;

using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using Lantedor.Sdk;
using Lantedor.Sdk.Entities;
using Lantedor.Sdk.Queries;

using WtOPCsvr_Library;

using BrightIdeasSoftware;

namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        /*
        * 
        * function the return the description of argoument process from XML Analyze
        * 
        */
        private string getDescription(string value)
        {
            // Maps a value string to a status word by comparing text, not numbers. A value equal
            // to the text of the configured default TAG value gives "Unknown", "-100" gives
            // "Unlicensed", and anything else, null included, gives an empty string. The default
            // comparison runs first, so it wins if both tests could match.
            string res = string.Empty;

            if (value == OPCInterface.objSettings.intDefault_Value_TAG.ToString())
            {
                res = "Unknown";
            }
            else if (value == "-100")
            {
                res = "Unlicensed";
            }

            return res;
        }

        /// <summary>
        /// OPC-TreeView
        /// </summary>
        private void OPC_TreeView_Maker()
        {
            // The tree may be rebuilt from threads other than the UI thread. Invoke runs this same
            // method again on the thread that owns the list view and blocks the caller until it
            // finishes, so the else branch always runs on the UI thread.
            if (this.GUI_ObjectListView.InvokeRequired)
            {
                this.GUI_ObjectListView.Invoke(new DelegateOPC_TreeViewMaker(OPC_TreeView_Maker));
            }
            else
            {
                try
                {
                    // lock_TreeCreation is a plain flag, not a monitor. A call that arrives while
                    // a build is in progress returns without doing anything and is not queued, so
                    // a later rebuild has to be requested again.
                    if (lock_TreeCreation == false)
                    {
                        lock_TreeCreation = true;
                        //TreeView
                        GUI_ObjectListView.BeginUpdate();//serve a non fare vedere al utente l'update durate l'elaborazione dei TAG

                        //Puliamo i nodi
                        GUI_ObjectListView.Items.Clear();
                        // Both the view items and the backing node list are emptied before
                        // rebuilding. list_TreeData is then replaced by a new list, so the Roots
                        // assignment at the end hands the view a fresh collection.
                        list_TreeData.Clear();

                        //Salviamo le informazioni del file XML
                        GUI_label_StatusPathConfiguration.ForeColor = Color.Chartreuse;
                        // The label and its tooltip both show the path of the XML file the
                        // configuration came from, and the status label turns green.
                        GUI_label_StatusPathConfiguration.Text = "Loaded";
                        string strPath = XMLInterface.strPathXMLFile;
                        GUI_label_PathConfiguration.Text = strPath;
                        GUI_toolTip1.SetToolTip(GUI_label_PathConfiguration, strPath);

                        // These working variables are overwritten for every node, and each node
                        // copies them into a new ObjNode, so no value carries over from one node
                        // into the next.
                        string current_Name = "";
                        string current_Value = "";
                        enumTypeTAGstate_License state_License = enumTypeTAGstate_License.Unknown;
                        enumTypeTAGstate_Configured state_Configured = enumTypeTAGstate_Configured.Unknown;
                        enumTypeTAGstate_Type isTAG = enumTypeTAGstate_Type.Unknown;
                        string current_Description = "";

                        // Counts the children already added under the current parent node. The
                        // index handed to set_TREE_Property must equal the position at which the
                        // matching ObjNode is then added, so every increment must follow exactly
                        // one Children.Add at that level; otherwise later updates land on the
                        // wrong row.
                        int current_indexChildrenNumberTAG = 0;

                        // Root index 0 is always the SETTINGS node, and subsystem i always sits at
                        // root index i + 1. All the tree positions stored below rely on this fixed
                        // layout.
                        list_TreeData = new List<ObjNode>();

                        //##########################################

                        //SYSTEM STATUS UPDATE
                        //##########################################

                        //Implementiamo tutti i TAG, come le informazioni sullo stato del sistema
                        list_TreeData.Add(new ObjNode(-1, -1, -1, -1, -1, (int)enumImageTree.SETTINGS, "SETTINGS", "", "", enumTypeTAGstate_License.Licensed, enumTypeTAGstate_Configured.Configured, enumTypeTAGstate_Type.Logical));

                        //1a TAG: intReconnectionFrequency
                        current_Name = "System_status_update[s]";
                        // Each settings tag follows the same pattern. It reads the current value,
                        // copies the license, configuration and tag-type flags from its
                        // PropertyTAG for row colouring, records its position as root 0 and child
                        // N, and then adds the node at exactly that position. Deeper levels are
                        // passed as -1 because these tags sit directly under SETTINGS.
                        current_Value = OPCInterface.objSettings.intReconnectionFrequency.ToString();
                        PropertyTAG propertyTAG_intReconnectionFrequency = OPCInterface.objSettings.intReconnectionFrequencyProperty;
                        state_License = propertyTAG_intReconnectionFrequency.isLicensed;
                        state_Configured = propertyTAG_intReconnectionFrequency.isConfigured;
                        isTAG = propertyTAG_intReconnectionFrequency.isTAG;
                        current_Description = "";
                        OPCInterface.objSettings.intReconnectionFrequencyProperty.set_TREE_Property(0, current_indexChildrenNumberTAG, -1, -1, -1, current_Description, -1);
                        current_indexChildrenNumberTAG++;
                        list_TreeData[0].Children.Add(new ObjNode(-1, -1, -1, -1, -1, (int)enumImageTree.TAG_Input_Normal, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                        //2a TAG: isDATA_XML_Uploaded
                        current_Name = "Date_XML_Upload";
                        // The upload tag shows the text form of dateXMLUploaded as its value and
                        // has no description, like the reconnection frequency tag above.
                        current_Value = OPCInterface.dateXMLUploaded.ToString();
                        PropertyTAG propertyTAG_dateXMLUploaded = OPCInterface.dateXMLUploadedProperty;
                        state_License = propertyTAG_dateXMLUploaded.isLicensed;
                        state_Configured = propertyTAG_dateXMLUploaded.isConfigured;
                        isTAG = propertyTAG_dateXMLUploaded.isTAG;
                        current_Description = "";
                        OPCInterface.dateXMLUploadedProperty.set_TREE_Property(0, current_indexChildrenNumberTAG, -1, -1, -1, current_Description, -1);
                        current_indexChildrenNumberTAG++;
                        list_TreeData[0].Children.Add(new ObjNode(-1, -1, -1, -1, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                        //3a TAG: intLicenseState
                        current_Name = "License_State";
                        // The value is the license state as returned by get_LicenseState, and the
                        // description is the text of enumLicenseState. The tree therefore shows
                        // both the value sent to clients and a readable name for it.
                        current_Value = OPCInterface.objSettings.get_LicenseState().ToString();
                        PropertyTAG propertyTAG_License_State = OPCInterface.objSettings.intLicenseStateProperty;
                        state_License = propertyTAG_License_State.isLicensed;
                        state_Configured = propertyTAG_License_State.isConfigured;
                        isTAG = propertyTAG_License_State.isTAG;
                        current_Description = OPCInterface.objSettings.enumLicenseState.ToString();
                        OPCInterface.objSettings.intLicenseStateProperty.set_TREE_Property(0, current_indexChildrenNumberTAG, -1, -1, -1, current_Description, -1);
                        current_indexChildrenNumberTAG++;
                        list_TreeData[0].Children.Add(new ObjNode(-1, -1, -1, -1, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                        //
                        //SUBSYSTEM INFORMATION
                        //
                        int count = OPCInterface.listSUBSYSTEM.Count;
                        for (int i = 0; i < count; i++)
                        {
                            // Each subsystem restarts the child counter, because its children are
                            // numbered from zero under its own root node.
                            current_indexChildrenNumberTAG = 0;
                            current_Name = OPCInterface.listSUBSYSTEM[i].strTAG_Name;
                            current_Value = "";
                            current_Description = "";
                            state_License = enumTypeTAGstate_License.Licensed;
                            state_Configured = enumTypeTAGstate_Configured.Configured;
                            isTAG = enumTypeTAGstate_Type.Logical;
                            // Only a Connected state gets the connected icon. Every other value,
                            // Unknown or Disconnected, gets the disconnected icon.
                            int source_iconName = (int)enumImageTree.Source_Disconnected;

                            //Verificare se esiste l'Oggetto Security Center IP
                            if (OPCInterface.listSUBSYSTEM[i].ConnectionState == SUBSYSTEMConnectionState.Connected)
                            {
                                source_iconName = (int)enumImageTree.Source_Connected;
                            }
                            else
                            {
                                source_iconName = (int)enumImageTree.Source_Disconnected;
                            }

                            //Aggiungiamo l'Icona relativo al Security Center Object
                            list_TreeData.Add(new ObjNode(i, -1, -1, -1, -1, source_iconName, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                            //##########################################
                            //TAG_INFORMATION_SUBSYSTEM
                            //##########################################
                            int TreeIndex_Root_Security_Center = i + 1;

                            //ConfiguredFromXML
                            current_Name = "Configured";
                            // The subsystem node is at root i + 1 because root 0 is SETTINGS, so
                            // for i = 1 it is root 2. The three fixed tags Configured, Description
                            // and Connection always take children 0, 1 and 2 of that node.
                            // Configured is shown through Convert.ToInt16 as a number, while its
                            // description keeps the text form of the same field.
                            current_Value = Convert.ToInt16(OPCInterface.listSUBSYSTEM[i].ConfiguredFromXML).ToString();
                            PropertyTAG propertyTAG_ConfiguredFromXML = OPCInterface.listSUBSYSTEM[i].ConfiguredFromXMLProperty;
                            state_License = propertyTAG_ConfiguredFromXML.isLicensed;
                            state_Configured = propertyTAG_ConfiguredFromXML.isConfigured;
                            isTAG = propertyTAG_ConfiguredFromXML.isTAG;
                            current_Description = OPCInterface.listSUBSYSTEM[i].ConfiguredFromXML.ToString();
                            OPCInterface.listSUBSYSTEM[i].ConfiguredFromXMLProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, -1, -1, -1, current_Description, -1);
                            current_indexChildrenNumberTAG++;
                            list_TreeData[TreeIndex_Root_Security_Center].Children.Add(new ObjNode(i, -1, -1, -1, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                            //StringDescription
                            current_Name = "Description";
                            // The subsystem's description text becomes the tag value, and the
                            // description column stays empty.
                            current_Value = OPCInterface.listSUBSYSTEM[i].strDescription;
                            PropertyTAG propertyTAG_Description = OPCInterface.listSUBSYSTEM[i].strDescriptionProperty;
                            state_License = propertyTAG_Description.isLicensed;
                            state_Configured = propertyTAG_Description.isConfigured;
                            isTAG = propertyTAG_Description.isTAG;
                            current_Description = "";
                            OPCInterface.listSUBSYSTEM[i].strDescriptionProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, -1, -1, -1, current_Description, -1);
                            current_indexChildrenNumberTAG++;
                            list_TreeData[TreeIndex_Root_Security_Center].Children.Add(new ObjNode(i, -1, -1, -1, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                            //ConnectionState
                            current_Name = "Connection";
                            // The value comes from get_ConnectionState, while the description is
                            // the text of the ConnectionState member, so the same state appears
                            // once as a number and once as a name.
                            current_Value = OPCInterface.listSUBSYSTEM[i].get_ConnectionState().ToString();
                            PropertyTAG propertyTAG_ConnectionState = OPCInterface.listSUBSYSTEM[i].ConnectionStateProperty;
                            state_License = propertyTAG_ConnectionState.isLicensed;
                            state_Configured = propertyTAG_ConnectionState.isConfigured;
                            isTAG = propertyTAG_ConnectionState.isTAG;
                            current_Description = OPCInterface.listSUBSYSTEM[i].ConnectionState.ToString();
                            OPCInterface.listSUBSYSTEM[i].ConnectionStateProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, -1, -1, -1, current_Description, -1);
                            current_indexChildrenNumberTAG++;
                            list_TreeData[TreeIndex_Root_Security_Center].Children.Add(new ObjNode(i, -1, -1, -1, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                            //##########################################
                            //TAG_SCENARI
                            //##########################################
                            int countOPC_Scenari = OPCInterface.listSUBSYSTEM[i].listOPC_Scenari.Count;
                            // A Scenario group node is added only when the subsystem has at least
                            // one scenario, so child index 3 goes to it only in that case. Its own
                            // leaves are numbered by current_indexChildrenNumberTAG_SCENARIO,
                            // starting at 0.
                            if (countOPC_Scenari > 0)
                            {
                                int current_indexChildrenNumberTAG_SCENARIO = 0;
                                current_Name = string.Format("{0}", "Scenario");
                                current_Value = "";
                                current_Description = "";
                                state_License = enumTypeTAGstate_License.Licensed;
                                state_Configured = enumTypeTAGstate_Configured.Configured;
                                isTAG = enumTypeTAGstate_Type.Logical;
                                //Aggiungiamo l'Icona relativo al Security Center Object
                                list_TreeData[TreeIndex_Root_Security_Center].Children.Add(new ObjNode(i, -1, -1, -1, -1, (int)enumImageTree.Scenari_ON, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                                for (int j = 0; j < countOPC_Scenari; j++)
                                {
                                    // Scenario leaves are named by appending the scenario ID to
                                    // "Scenario", so an ID of 7 shows as Scenario7.
                                    string ID = OPCInterface.listSUBSYSTEM[i].listOPC_Scenari[j].ID;
                                    //##########################################
                                    //Scenario[i]
                                    //##########################################
                                    current_Name = "Scenario" + ID;
                                    current_Value = OPCInterface.listSUBSYSTEM[i].listOPC_Scenari[j].get_State().ToString();
                                    PropertyTAG propertyTAG_stateScenario = OPCInterface.listSUBSYSTEM[i].listOPC_Scenari[j].stateProperty;
                                    state_License = propertyTAG_stateScenario.isLicensed;
                                    state_Configured = propertyTAG_stateScenario.isConfigured;
                                    isTAG = propertyTAG_stateScenario.isTAG;
                                    // The description is computed by the scenario from the value
                                    // string produced just above, so both columns describe the
                                    // same reading.
                                    current_Description = OPCInterface.listSUBSYSTEM[i].listOPC_Scenari[j].getDescription(current_Value);
                                    OPCInterface.listSUBSYSTEM[i].listOPC_Scenari[j].stateProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_SCENARIO, -1, -1, current_Description, -1);
                                    current_indexChildrenNumberTAG_SCENARIO++;
                                    // The leaf goes under
                                    // Children[current_indexChildrenNumberTAG], which is the
                                    // Scenario group just added. That is why the parent counter is
                                    // only incremented after the loop ends.
                                    list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));
                                }
                                current_indexChildrenNumberTAG++;
                            }

                            //##########################################
                            //TAG_SECURITY_CENTER
                            //##########################################
                            int countOPC_Entity = OPCInterface.listSUBSYSTEM[i].listOPC_Entity.Count;
                            // Every entity gets its own group node directly under the subsystem.
                            // Its child counter restarts at 0 inside the loop, while the subsystem
                            // counter advances once per entity. With the three fixed tags, a
                            // Scenario group and two entities, the entities take children 4 and 5
                            // and any monitors start at 6.
                            if (countOPC_Entity > 0)
                            {
                                string entityTypeName;
                                for (int j = 0; j < countOPC_Entity; j++)
                                {
                                    int current_indexChildrenNumberTAG_ENTITY = 0;
                                    // Group names join the entity type and its logical ID with an
                                    // underscore, so a camera whose logicalId is 12 appears as
                                    // Camera_12.
                                    entityTypeName = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].entityType.ToString() + "_" + OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].logicalId;
                                    current_Name = entityTypeName;
                                    current_Value = "";
                                    current_Description = "";
                                    state_License = enumTypeTAGstate_License.Licensed;
                                    state_Configured = enumTypeTAGstate_Configured.Configured;
                                    isTAG = enumTypeTAGstate_Type.Logical;
                                    int Entity_iconName = (int)enumImageTree.TAG_Input_Boolean;
                                    // Only cameras, doors, anchors and macros get their own icon.
                                    // Any other entity type keeps the boolean input icon set just
                                    // above.
                                    switch (OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].entityType)
                                    {
                                        case EntityType.Camera:
                                            Entity_iconName = (int)enumImageTree.Security_Camera_ON;
                                            break;
                                        case EntityType.Door:
                                            Entity_iconName = (int)enumImageTree.Security_Door_Locked;
                                            break;
                                        case EntityType.Anchor:
                                            Entity_iconName = (int)enumImageTree.Security_Anchor_ON;
                                            break;
                                        case EntityType.Macro:
                                            Entity_iconName = (int)enumImageTree.Security_Macro;
                                            break;
                                        default:
                                            break;
                                    }

                                    //Aggiungiamo l'Icona relativo al Security Center Object
                                    list_TreeData[TreeIndex_Root_Security_Center].Children.Add(new ObjNode(i, -1, -1, -1, -1, Entity_iconName, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                                    //
                                    //TAG_COMMON_SECURITY_CENTER_ELEMENTS
                                    //
                                    if (OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].entityType != EntityType.Macro)
                                    {
                                        //Name String
                                        current_Name = "Name";
                                        // Every entity other than a macro gets Name and
                                        // ManualAlarm tags. The name value comes from the
                                        // subsystem's get_string_Value, which receives both the
                                        // PropertyTAG and the raw name field.
                                        current_Value = OPCInterface.listSUBSYSTEM[i].get_string_Value(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].nameProperty, OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].name);
                                        PropertyTAG propertyTAG_nameProperty = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].nameProperty;
                                        state_License = propertyTAG_nameProperty.isLicensed;
                                        state_Configured = propertyTAG_nameProperty.isConfigured;
                                        isTAG = propertyTAG_nameProperty.isTAG;
                                        current_Description = "";
                                        OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].nameProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_ENTITY, -1, -1, current_Description, -1);
                                        current_indexChildrenNumberTAG_ENTITY++;
                                        // Entity leaves are added under
                                        // Children[current_indexChildrenNumberTAG], the group node
                                        // added just before, and they carry the entity index j
                                        // alongside the subsystem index i.
                                        list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));


                                        //ManualAlarm int16
                                        current_Name = "ManualAlarm";
                                        // ManualAlarm is passed through Convert.ToInt16 so the
                                        // column shows a number; a boolean result, for example,
                                        // shows as 1 or 0.
                                        current_Value = Convert.ToInt16(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].get_ManualAlarm()).ToString();
                                        PropertyTAG propertyTAG_ManualAlarm = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].manualAlarmProperty;
                                        state_License = propertyTAG_ManualAlarm.isLicensed;
                                        state_Configured = propertyTAG_ManualAlarm.isConfigured;
                                        isTAG = propertyTAG_ManualAlarm.isTAG;
                                        current_Description = "";
                                        OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].manualAlarmProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_ENTITY, -1, -1, current_Description, -1);
                                        current_indexChildrenNumberTAG_ENTITY++;
                                        list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                                        //
                                        //TAG_DEVICE
                                        //
                                        if (OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].entityType == EntityType.Camera)
                                        {
                                            //Stato del dispositivo                                        
                                            //Running int16
                                            current_Name = "Running";
                                            // Only cameras get the four device tags Running,
                                            // RecordingState, MotionState and AlarmedState; doors
                                            // and anchors stop after Name and ManualAlarm. Each
                                            // raw field is first passed through Convert.ToInt16,
                                            // which throws for a value outside the short range and
                                            // sends the whole build to the catch block.
                                            current_Value = OPCInterface.listSUBSYSTEM[i].get_Int16_Value(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].runningProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].running)).ToString();
                                            PropertyTAG propertyTAG_runningProperty = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].runningProperty;
                                            state_License = propertyTAG_runningProperty.isLicensed;
                                            state_Configured = propertyTAG_runningProperty.isConfigured;
                                            isTAG = propertyTAG_runningProperty.isTAG;
                                            current_Description = "";
                                            OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].runningProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_ENTITY, -1, -1, current_Description, -1);
                                            current_indexChildrenNumberTAG_ENTITY++;
                                            list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                                            //RecordingState int16
                                            current_Name = "RecordingState";
                                            // The recording state is read through get_Int16_Value,
                                            // with the PropertyTAG and the raw field converted to
                                            // a short, like the Running tag above.
                                            current_Value = OPCInterface.listSUBSYSTEM[i].get_Int16_Value(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].recordingStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].recordingState)).ToString();
                                            PropertyTAG propertyTAG_recordingStateProperty = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].recordingStateProperty;
                                            state_License = propertyTAG_recordingStateProperty.isLicensed;
                                            state_Configured = propertyTAG_recordingStateProperty.isConfigured;
                                            isTAG = propertyTAG_recordingStateProperty.isTAG;
                                            current_Description = "";
                                            OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].recordingStateProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_ENTITY, -1, -1, current_Description, -1);
                                            current_indexChildrenNumberTAG_ENTITY++;
                                            list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                                            //MotionState int16
                                            current_Name = "MotionState";
                                            current_Value = OPCInterface.listSUBSYSTEM[i].get_Int16_Value(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].motionStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].motionState)).ToString();
                                            PropertyTAG propertyTAG_motionStateProperty = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].motionStateProperty;
                                            state_License = propertyTAG_motionStateProperty.isLicensed;
                                            state_Configured = propertyTAG_motionStateProperty.isConfigured;
                                            isTAG = propertyTAG_motionStateProperty.isTAG;
                                            current_Description = "";
                                            OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].motionStateProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_ENTITY, -1, -1, current_Description, -1);
                                            current_indexChildrenNumberTAG_ENTITY++;
                                            list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                                            //AlarmedState int16
                                            current_Name = "AlarmedState";
                                            // AlarmedState is the fourth and last camera leaf, so
                                            // a camera group always ends up with children 0 to 5.
                                            current_Value = OPCInterface.listSUBSYSTEM[i].get_Int16_Value(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].alarmedStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].alarmedState)).ToString();
                                            PropertyTAG propertyTAG_alarmedStateProperty = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].alarmedStateProperty;
                                            state_License = propertyTAG_alarmedStateProperty.isLicensed;
                                            state_Configured = propertyTAG_alarmedStateProperty.isConfigured;
                                            isTAG = propertyTAG_alarmedStateProperty.isTAG;
                                            current_Description = "";
                                            OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].alarmedStateProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_ENTITY, -1, -1, current_Description, -1);
                                            current_indexChildrenNumberTAG_ENTITY++;
                                            list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));
                                        }                                       
                                    }
                                    else
                                    {
                                        //
                                        //MACRO
                                        //

                                        //State int16
                                        current_Name = "State";
                                        // Macros get a single State tag instead of the common
                                        // tags, and it takes child 0 of the macro's group node.
                                        current_Value = OPCInterface.listSUBSYSTEM[i].get_Int16_Value(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].macroStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].macroState)).ToString();
                                        PropertyTAG propertyTAG_stateProperty = OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].macroStateProperty;
                                        state_License = propertyTAG_stateProperty.isLicensed;
                                        state_Configured = propertyTAG_stateProperty.isConfigured;
                                        isTAG = propertyTAG_stateProperty.isTAG;
                                        current_Description = "";
                                        OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].macroStateProperty.set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_ENTITY, -1, -1, current_Description, -1);
                                        current_indexChildrenNumberTAG_ENTITY++;
                                        list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, j, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));
                                    }


                                    // Advances past this entity's group node whatever its type, so
                                    // the next entity or monitor group gets the next child index.
                                    current_indexChildrenNumberTAG++;
                                }
                            }

                            //##########################################
                            //TAG_MONITOR_CAMERA_ON_ALARM
                            //##########################################

                            if (OPCInterface.listSUBSYSTEM[i].mapOPC_MonitorAlarmedCamera.Count > 0)
                            {
                                // Alarm monitors are keyed by monitor number, and the group name
                                // uses that key, so the monitor keyed 3 shows as MonitorAlarmed3
                                // even if it is the first entry. The map's enumeration order
                                // decides the child order, and that same order is what the tile
                                // tags store as their tree positions.
                                foreach (KeyValuePair<int, OPC_MonitorAlarmedCamera> entry in OPCInterface.listSUBSYSTEM[i].mapOPC_MonitorAlarmedCamera)
                                {
                                    int MonitorIndex = entry.Key;
                                    int current_indexChildrenNumberTAG_MONITORALACAM = 0;
                                    current_Name = string.Format("{0}{1}", "MonitorAlarmed", MonitorIndex);
                                    current_Value = "";
                                    current_Description = "";
                                    state_License = enumTypeTAGstate_License.Licensed;
                                    state_Configured = enumTypeTAGstate_Configured.Configured;
                                    isTAG = enumTypeTAGstate_Type.Logical;
                                    //Aggiungiamo l'Icona relativo al Security Center Object
                                    list_TreeData[TreeIndex_Root_Security_Center].Children.Add(new ObjNode(i, -1, -1, -1, -1, (int)enumImageTree.Security_Camera_ON, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));

                                    // Tiles are numbered from 1 for display and for getState, but
                                    // stateProperty is indexed from 0. With
                                    // numberMaxCameraOnMonitor = 4, the loop builds Tile1 to Tile4
                                    // from stateProperty[0] to stateProperty[3].
                                    for (int j = 0; j < entry.Value.numberMaxCameraOnMonitor; j++)
                                    {
                                        int TileIndex = j + 1;
                                        current_Name = "Tile" + TileIndex;
                                        // The tile state is shown as a short through
                                        // Convert.ToInt16, using the 1-based tile number.
                                        current_Value = Convert.ToInt16(entry.Value.getState(TileIndex)).ToString();
                                        PropertyTAG propertyTAG_TileCam = entry.Value.stateProperty[j];
                                        state_License = propertyTAG_TileCam.isLicensed;
                                        state_Configured = propertyTAG_TileCam.isConfigured;
                                        isTAG = propertyTAG_TileCam.isTAG;
                                        current_Description = "";
                                        // The position is written through the map lookup by
                                        // MonitorIndex, which reaches the same monitor object as
                                        // entry.Value.
                                        OPCInterface.listSUBSYSTEM[i].mapOPC_MonitorAlarmedCamera[MonitorIndex].stateProperty[j].set_TREE_Property(TreeIndex_Root_Security_Center, current_indexChildrenNumberTAG, current_indexChildrenNumberTAG_MONITORALACAM, -1, -1, current_Description, -1);
                                        current_indexChildrenNumberTAG_MONITORALACAM++;
                                        list_TreeData[TreeIndex_Root_Security_Center].Children[current_indexChildrenNumberTAG].Children.Add(new ObjNode(i, -1, -1, -1, -1, (int)enumImageTree.TAG_Input_Boolean, current_Name, current_Value, current_Description, state_License, state_Configured, isTAG));
                                    }
                                    current_indexChildrenNumberTAG++;
                                }
                            }
                        }

                        //DataGridView -> aggiungiamo l'evento per scegliere i dati da visualizzare nell label
                        GUI_ObjectListView.CanExpandGetter = delegate (object x)
                       {
                           // A node is expandable only when it already has children.
                           if (((ObjNode)x).Children.Count > 0)
                               return true;
                           else
                               return false;
                       };

                        //Modify RowFormatter
                        GUI_ObjectListView.RowFormatter = delegate (OLVListItem olvi)
                        {
                            // Colours each row when it is drawn. Logical nodes are black and
                            // unknown types pink, and tag rows depend on their configuration and
                            // on the license state at drawing time.
                            ObjNode obj = (ObjNode)olvi.RowObject;
                            switch (obj.isTAG)
                            {
                                case enumTypeTAGstate_Type.Unknown:
                                    olvi.ForeColor = Color.HotPink;
                                    olvi.ToolTipText = "State Type: Unknown";
                                    break;
                                case enumTypeTAGstate_Type.Logical:
                                    olvi.ForeColor = Color.Black;
                                    olvi.ToolTipText = "";
                                    break;
                                case enumTypeTAGstate_Type.Tag:
                                    switch (obj.isConfigured)
                                    {
                                        case enumTypeTAGstate_Configured.Configured://Se il Sottosistema è stato configurato, allora settiamo la licenza
                                            // A configured tag is black when demo mode is running,
                                            // whatever its own flag, or when both the tag and the
                                            // application are licensed. In every other state,
                                            // including DEMOversionStarting and
                                            // DEMOversionExpired, it is red. The state is read
                                            // when the row is formatted, so colours only change
                                            // when rows are redrawn or the list is rebuilt.
                                            if ((OPC_LicenseState == LicenseState.DEMOversionRunning) || (obj.isLicensed == enumTypeTAGstate_License.Licensed && OPC_LicenseState == LicenseState.Licensed))
                                            { 
                                                olvi.ForeColor = Color.Black;
                                                olvi.ToolTipText = "Licensed";
                                            }
                                            else
                                            {
                                                olvi.ForeColor = Color.Red;
                                                olvi.ToolTipText = "Unlicensed";
                                            }
                                            break;
                                        case enumTypeTAGstate_Configured.NoConfigured:
                                            // Unconfigured tags are grey whatever the license
                                            // state.
                                            olvi.ForeColor = Color.Gray;
                                            olvi.ToolTipText = "Subsystem is not configured, change the Description of Subsystem";
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        };

                        // The node's IconName is the enumImageTree value cast to int when the node
                        // was created, and the view uses it as the image index.
                        olvName.ImageGetter = delegate (object x)
                        {
                            return ((ObjNode)x).IconName;
                        };

                        // Children come straight from the node lists built above, so expansion
                        // needs no further lookup.
                        GUI_ObjectListView.ChildrenGetter = delegate (object x)
                        {
                            return ((ObjNode)x).Children;
                        };


                        //load data node
                        GUI_ObjectListView.Roots = list_TreeData;

                        // Roots is assigned while BeginUpdate is still in effect, so the view
                        // repaints once with the complete tree.
                        GUI_ObjectListView.EndUpdate();

                        OPC_LOG(enumImageLOG.Info, "OPC Server", "OPC GUI - Tree View created successfully");
                        lock_TreeCreation = false;
                    }
                }
                catch
                {
                    // Any exception during the build, such as a failed conversion or an
                    // out-of-range child index, is logged as an error and not rethrown; the view
                    // is repainted and a later rebuild may run again.
                    OPC_LOG(enumImageLOG.Error, "OPC Server", "OPC GUI - Tree View no created");
                    GUI_ObjectListView.EndUpdate();
                    lock_TreeCreation = false;
                }
            }
        }


        /// <summary>
        /// Empty LOG
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GUI_button_empty_LOG_Click(object sender, EventArgs e)
        {
            //Verifica licenza
            if (OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None) { return; }

            // The click is ignored when demo has expired or there is no license state. Otherwise
            // the user must confirm with Yes, and only the rows of the log grid are removed.
            if (MessageBox.Show("Are you sure you want to clear all application's Log?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.GUI_dataGridView_LOG.Rows.Clear();
            }
        }

        private void GUI_Button_StatusUpdate_Click(object sender, EventArgs e)
        {
            //LICENSE
            if (OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None) { return; }

            // After confirmation, the configuration is first read again from the XML file and the
            // tags are refreshed afterwards, so the refresh works on the configuration just
            // loaded.
            if (MessageBox.Show("Are you sure you want Download Configuration?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                /*
                *
                * Update Config File
                *
                */
                OPC_Update_XMLdate_to_OPCdate(true);

                /*
                *
                * Update Tags Params and Status
                *
                */
                OPC_Tags_Update(false); //forza l'update di tutti e tre i controlli
            }
        }

        private void GUI_Button_Pause_Click(object sender, EventArgs e)
        {
            //LICENSE
            if (OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None) { return; }
            // This uses the same license gate as the other buttons: when demo has expired or the
            // state is None, neither Stop nor Start does anything.
            OPC_Stop();
        }

        private void GUI_Button_Start_Click(object sender, EventArgs e)
        {
            //LICENSE
            if (OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None) { return; }
            OPC_Start();
        }

        ///  
        /// Form1_Resize MINIMAZE/MAXIMAZE 
        ///   
        private void Form1_Resize(object sender, EventArgs e)
        {
            // Minimizing sets OPC_isIconTrayState, which the hour timer reads to skip screen
            // updates. It also removes the window from the taskbar and stops the clock timer.
            if (WindowState == FormWindowState.Minimized)
            {
                OPC_isIconTrayState = true;
                ShowInTaskbar = false;
                //Off graphics task
                GUI_Timer_Hour.Stop();
            }
            else
            {
                OPC_isIconTrayState = false;
                ShowInTaskbar = true;
                //On graphic task
                GUI_Timer_Hour.Start();
                // On restore the clock restarts and the list is rebuilt, so values changed while
                // minimized appear. The lock only excludes other code that locks the same list
                // view object.
                lock (GUI_ObjectListView)
                {
                    GUI_ObjectListView.BuildList();
                }
            }
        }

        /// <summary>
        /// GUI_Timer_Connection: Clock routine for connect again at the Server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>    
        private void GUI_Timer_Connection_Tick(object sender, System.EventArgs e)
        {
            // A reconnection pass is skipped when demo has expired or no license exists, while
            // updates are stopped, and in simulation mode.
            if (OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None) { return; }
           
            if (OPC_isSotopedUpdate == true || isSimulationMode == true) { return; }

            // A tick that finds lock_TimerConnection set does nothing, so a connection pass never
            // starts while another is running. After SecurityCenter_Connection(0) returns, a full
            // garbage collection is forced before the flag is cleared.
            if (lock_TimerConnection == false)
            {
                lock_TimerConnection = true;
                SecurityCenter_Connection(0);
                GC.Collect();
                lock_TimerConnection = false;

            }    
        }

        /// <summary>
        /// GUI_Timer_Status: Clock routine for Assign the STATUS at the OPC-Server Items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GUI_Timer_Status_Tick(object sender, EventArgs e)
        {
            //If is in DEMO mode expired, OPC-Server wil do nothing
            if (OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None) { return; }
            
            // Uses the same guard pattern. Garbage collection is forced only while updates are
            // running, so a stopped server skips that cost on every tick.
            if (lock_TimerStatusUpdate == false)
            {
                lock_TimerStatusUpdate = true;
               
                //Clean GarbageCollector
                if(OPC_isSotopedUpdate == false)
                    GC.Collect();

                //update every single tag on list
                try
                {
                    // The queue stays locked for the whole drain, so other code that locks the
                    // same list cannot change it while entries are applied. Each pass reads entry
                    // 0 and removes it after OPC_TREE_Update, so entries are applied in the order
                    // they were queued.
                    lock (list_TAG_Update_Tree)
                    {
                        if (list_TAG_Update_Tree.Count > 0)
                        {
                            //ciclo while, lock list                        
                            while (list_TAG_Update_Tree.Count > 0)
                            {
                                //Get data
                                PropertyTAG propertyTAG = list_TAG_Update_Tree[0].propertyTAG;
                                object newValue = list_TAG_Update_Tree[0].value;
                                // These are the indices stored by set_TREE_Property when the tree
                                // was built; levels that were passed as -1 there come back as -1.
                                int index_Root_TREE = propertyTAG.indexTREE_Root;
                                int index_Children1_TREE = propertyTAG.indexTREE_Children1;
                                int index_Children2_TREE = propertyTAG.indexTREE_Children2;
                                int index_Children3_TREE = propertyTAG.indexTREE_Children3;
                                int index_Children4_TREE = propertyTAG.indexTREE_Children4;
                                string New_Value_GUI = "";
                                string New_Value_UpdateONLY = "";

                                try
                                {
                                    // The value is turned into two strings, the text shown in the
                                    // tree and an update-only text. Strings fill only the shown
                                    // text, while int, short and float fill both. Any other type
                                    // goes through Convert.ToInt16, so true shows as "1" while the
                                    // update-only text is "True". A type that cannot convert, such
                                    // as DateTime, throws and lands in the catch, which shows
                                    // ToString() and leaves the update-only text empty.
                                    Type type = newValue.GetType();
                                    if (type.Equals(typeof(string)))
                                    {
                                        New_Value_GUI = newValue.ToString();
                                        New_Value_UpdateONLY = "";
                                    }
                                    else if (type.Equals(typeof(int)))
                                    {
                                        New_Value_GUI = Convert.ToInt32(newValue).ToString();
                                        New_Value_UpdateONLY = newValue.ToString();//necessitiamo del valore in int dall'OPC Client
                                    }
                                    else if (type.Equals(typeof(short)))
                                    {
                                        New_Value_GUI = Convert.ToInt16(newValue).ToString();
                                        New_Value_UpdateONLY = newValue.ToString();//necessitiamo del valore in int dall'OPC Client
                                    }
                                    else if (type.Equals(typeof(float)))
                                    {
                                        New_Value_GUI = Convert.ToSingle(newValue).ToString();
                                        New_Value_UpdateONLY = newValue.ToString();//necessitiamo del valore in int dall'OPC Client
                                    }
                                    else
                                    {
                                        New_Value_GUI = Convert.ToInt16(newValue).ToString();
                                        New_Value_UpdateONLY = newValue.ToString();//necessitiamo del valore in int dall'OPC Client
                                    }
                                }
                                catch
                                {
                                    New_Value_GUI = newValue.ToString();
                                    New_Value_UpdateONLY = "";
                                }

                                //Update TREE
                                int icon = propertyTAG.TREE_IconName;
                                // The icon comes from the PropertyTAG, not from the value, so the
                                // node keeps whatever icon the tag currently holds.
                                OPC_TREE_Update(index_Root_TREE, index_Children1_TREE, index_Children2_TREE, index_Children3_TREE, index_Children4_TREE, New_Value_GUI, New_Value_UpdateONLY, icon);

                                list_TAG_Update_Tree.RemoveAt(0);
                            }//end for
                        }//end if                        
                    }//end lock list
                }
                catch(Exception er)
                {
                    // Errors are only written to the console. The flag is still cleared
                    // afterwards, so the next tick runs again.
                    Console.WriteLine(er.ToString());
                }
                
                lock_TimerStatusUpdate = false;
            }
        }

        /// <summary>
        /// GUI_Timer_Hour: Form1 Clock task 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GUI_Timer_Hour_Tick(object sender, EventArgs e)
        {
            // Same guard pattern as the other timers. Nothing on screen is updated while the
            // window is minimized.
            if (lock_TimerHourGUI == false)
            {
                lock_TimerHourGUI = true;

                if (OPC_isIconTrayState == false)
                {
                    //variabili appoggio
                    //oggetto
                    //oggetto con la data di oggi
                    DateTime time = DateTime.Now;
                    GUI_toolStripStatus_Data_Hour.Text = time.ToString();

                    //update number connected client
                    if (numberClientConnected != WtOPCsvr_DLL.NumbrClientConnections())
                    {
                        // The DLL's client count is compared with the stored one on every tick.
                        // Only a change, such as going from 1 to 2 clients, updates the status
                        // label and triggers OPC_Tags_Update(false).
                        numberClientConnected = WtOPCsvr_DLL.NumbrClientConnections();
                        GUI_toolStripStatus_NumberClientsConnected.Text = numberClientConnected.ToString();
                        //update TAG MONITOR
                        OPC_Tags_Update(false);
                    }

                    //X minutes --> Simulation running
                    if(OPC_isSotopedUpdate == false)
                    {
                        if (OPC_isIconTrayState == false)
                        {
                            // While updates run, statistics row 2 shows the time since
                            // OPC_StartTime without zero padding, so 1 day, 3 h, 5 min and 9 s
                            // shows as 1 Days (3:5:9).
                            TimeSpan t = DateTime.Now.Subtract(OPC_StartTime);
                            GUI_dataGridViewStatistics.Rows[2].Cells[1].Value = String.Format("{0} Days ({1}:{2}:{3})", t.Days, t.Hours, t.Minutes, t.Seconds);
                        }
                    }
                    else
                    {
                        // While updates are stopped, the start time is pushed to now on every tick
                        // and row 1 shows it. When updates resume, the uptime therefore counts
                        // from the last tick before the restart.
                        OPC_StartTime = DateTime.Now;
                        GUI_dataGridViewStatistics.Rows[1].Cells[1].Value = String.Format("{0}/{1}/{2} ({3}:{4}:{5})", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
                    }
                }
                lock_TimerHourGUI = false;
            }
        }

        /// <summary>
        /// Manage the license: DEMO Version, or Licensed Version(licenceNumTAGS)
        /// </summary>       
        private void ManagerLicense()
        {
            // When getLicense returns 0 there is no license and demo mode starts. Any other value
            // is kept in licenceNumTAGS and licensed mode starts.
            licenceNumTAGS = m_FormViewLicense.getLicense();
            //DEMO version
            if(licenceNumTAGS == 0)
            {
                OPC_StartVersionDemo();
            }
            else
            {
                OPC_StartVersionLicensed();
            }
        }

        private bool isStateLicense()
        {
            // Returns true only in the two states in which the server may work; Starting, Expired
            // and None all give false.
            if (OPC_LicenseState == LicenseState.DEMOversionRunning || OPC_LicenseState == LicenseState.Licensed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// just for calling and initializing procedure
        /// </summary>
        private void OPC_StartVersionDemo()
        {
            // The check stops a repeated call from restarting the two-hour timer while demo mode
            // is already running.
            if (OPC_LicenseState != LicenseState.DEMOversionRunning)
            {
                this.Text = "OPC-SERVER Security Center <DEMO mode>";
                //Dioplaying warning
                OPC_LOG(enumImageLOG.Error, "OPC Server", "Some required OPC-SecurityCenter licenses are not installed. OPC-Server will run in DEMO mode for 2 hour.");
                // The state is published twice: Starting while the modal demo notice is open, and
                // Running once it closes, so clients reading the license tag see the change.
                // ShowDialog blocks until the user closes the notice, so the two hours only start
                // after that.
                OPC_LicenseState = LicenseState.DEMOversionStarting;
                OPCInterface.objSettings.set_LicenseState(OPC_LicenseState);
                OPC_TAG_Update(OPCInterface.objSettings.intLicenseStateProperty, OPCInterface.objSettings.get_LicenseState(), -1, true, false);
                //Diplaying Dialog
                Message m = new Message(this, true, m_FormViewLicense);
                m.setLayout_DEMOversionStart();
                m.ShowDialog();
                m.Dispose();
                OPC_LicenseState = LicenseState.DEMOversionRunning;
                OPCInterface.objSettings.set_LicenseState(OPC_LicenseState);
                OPC_TAG_Update(OPCInterface.objSettings.intLicenseStateProperty, OPCInterface.objSettings.get_LicenseState(), -1, true, false);

                //starting timer
                GUI_Timer_DEMO_Version.Interval = Convert.ToInt32(2 * 60 * 60 * 1000);//two hours
                // The interval is 2 × 60 × 60 × 1000 = 7,200,000 ms, and the timer is started
                // after it is set, so the first tick arrives two hours from now.
                GUI_Timer_DEMO_Version.Start();
            }
        }

        /// <summary>
        /// just for calling and initializing procedure
        /// </summary>
        private void OPC_StartVersionLicensed()
        {
            // This runs only when the state changes into Licensed. Stopping the demo timer means a
            // session that became licensed during demo mode does not expire later.
            if (OPC_LicenseState != LicenseState.Licensed)
            {
                this.Text = "OPC-SERVER Security Center";
                OPC_LOG(enumImageLOG.Info, "OPC Server", "Product Licenses are installed correctly. Product Licensed by BRADATO.");
                OPC_LicenseState = LicenseState.Licensed;
                OPCInterface.objSettings.set_LicenseState(OPC_LicenseState);
                OPC_TAG_Update(OPCInterface.objSettings.intLicenseStateProperty, OPCInterface.objSettings.get_LicenseState(), -1, true, false);

                //Stopping timer
                GUI_Timer_DEMO_Version.Stop();
            }
        }

        /// <summary>
        /// Timer for calling ActionClose
        /// </summary>
        private void GUI_Timer_DEMO_Version_Tick(object sender, EventArgs e)
        {
            // The modal dialog below runs its own message loop, so the flag keeps a tick raised
            // during that time from starting the expiry sequence a second time.
            if (lockTimerDEMOversion == false)
            {
                lockTimerDEMOversion = true;
                /*
                * STOP Subsystem
                */
                OPC_LicenseState = LicenseState.DEMOversionExpired;
                // Expired is stored and published before anything else, so every license-gated
                // button and timer stops acting before the forms are closed.
                OPCInterface.objSettings.set_LicenseState(OPC_LicenseState);
                OPC_TAG_Update(OPCInterface.objSettings.intLicenseStateProperty, OPCInterface.objSettings.get_LicenseState(), -1, true, false);

                //
                //Close all forms
                //
                if (m_FormViewLicense != null)
                {
                    // A disposed form cannot be shown again, so a new license form is created for
                    // the expiry notice to use.
                    m_FormViewLicense.Close();
                    m_FormViewLicense.Dispose();
                    m_FormViewLicense = new ProductActivation.Form_ViewLicense("<PACKAGE_ID>", "<PACKAGE_ID>", "OPC-SecurityCenter", "1.5.0.1", OPCInterface.listTags.Count);
                }
                if (m_FormAbout != null)
                {
                    m_FormAbout.Close();
                    m_FormAbout.Dispose();
                }
                // The value-change and configuration forms are closed too, so no editing window
                // stays open after expiry.
                m_FormChangeValue.Close();
                m_FormSystemConfiguration.Close();

                //After has happend i have to remove all timer
                GUI_Timer_DEMO_Version.Stop();
                // The timer is stopped explicitly because it would otherwise keep ticking. The
                // server is then stopped and the main form hidden before the expiry notice opens.
                OPC_Stop();
                OPC_HideForm();
                OPC_LOG(enumImageLOG.Error, "OPC Server", "DEMO mode timeout has expired.");

                //Displaying Message Layout
                Message m = new Message(this, false, m_FormViewLicense);
                m.setLayout_DEMOversionExpired();
                m.ShowDialog();
                m.Dispose();

                // The license is read again after the notice closes. A result of 0 closes the main
                // window. Otherwise ManagerLicense switches to licensed mode, because Expired
                // differs from Licensed, and the server is started again.
                if (m_FormViewLicense.getLicense() == 0)
                {
                    this.Close();
                }
                else
                {
                    /*
                    * Manager Licensing
                    */
                    ManagerLicense();

                    /*
                    * Simulation
                    */
                    OPC_Start();
                }
                // The flag is cleared only after the whole sequence, including the modal notice,
                // has returned.
                lockTimerDEMOversion = false;
            }
        }
    }
}
