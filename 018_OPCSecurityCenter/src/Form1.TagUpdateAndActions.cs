/*
 * Keeps the published OPC tags and the ObjectListView tree in step with the Security Center
 * subsystems, and carries out operator commands on them. OPC_TAG_Update is the hub: connection
 * handlers and command methods change a subsystem object in OPCInterface.listSUBSYSTEM, then pass
 * its PropertyTAG and new value to it. It writes the value to the OPC server with a computed
 * quality and queues a TAG_UPDATE in list_TAG_Update_Tree. OPC_TREE_Update applies one change to
 * list_TreeData on the UI thread, marshalling through Invoke when called from another thread.
 * Shared state is guarded by three locks: Lock_TAG_OPC for OPC writes, list_TAG_Update_Tree for
 * the queue and GUI_ObjectListView for tree data.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

//User libraries
using WtOPCsvr_Library;
using BrightIdeasSoftware;
using Lantedor.Sdk;
using Lantedor.Sdk.Entities;

namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        //Update tags in OPC server
        private void OPC_Tags_Update(bool _isAllTagUpdate)
        {
            // Passes false as OPC_Tags_Maker's first argument and forwards _isAllTagUpdate
            // unchanged as its second.
            OPC_Tags_Maker(false, _isAllTagUpdate);
        }

        /// <summary>
        /// Writes one tag value to the OPC server with a quality derived from the value, then may
        /// queue the same tag and value for the tree. indexSubsystem is passed only to the quality
        /// helpers, and the default -1 is forwarded as it is. updateTREE_Always true queues
        /// whatever the window state; false queues only while the form is visible and not
        /// minimized; NoUpdateNeverTREE true skips the queue in every case. Example:
        /// updateTREE_Always false with the form minimized still writes to OPC but adds nothing to
        /// list_TAG_Update_Tree.
        /// </summary>
        public void OPC_TAG_Update(PropertyTAG propertyTAG, object value, int indexSubsystem = -1, bool updateTREE_Always = true, bool NoUpdateNeverTREE=false)
        {
            // While lock_TAG_MakerUpdate is set the call returns at once, so the value is dropped
            // rather than deferred: it is neither written to OPC nor queued for the tree.
            if (lock_TAG_MakerUpdate) { return; }

            // TagHandle is indexed by the tag's OPC index and listTags.Count serves as its bound;
            // with zero tags there is no handle to write, so the call ends.
            int tagHandle_LenghtMax = OPCInterface.listTags.Count;
            if (tagHandle_LenghtMax == 0) { return; }
            try
            {
                // An index of -1, or one at or past listTags.Count, is ignored silently, so the
                // value reaches neither the OPC server nor the tree.
                int indexOPC_TAG = propertyTAG.get_IndexOPC_TAG();
                if ((indexOPC_TAG == -1) || (indexOPC_TAG >= tagHandle_LenghtMax))
                {
                    return;
                }

                // A state (a boxed enum, as the event handlers and command methods pass it) is
                // published as its Int16 number through the subsystem's licence and default-value
                // mapping, like the values of the tag maker, so it gets the same quality check.
                if (value is Enum && indexSubsystem >= 0)
                {
                    value = OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(propertyTAG, Convert.ToInt16(value));
                }

                // Lock_TAG_OPC serializes the quality computation and the UpdateTag call across
                // every caller, so two updates never run UpdateTag at the same time.
                lock (Lock_TAG_OPC)
                {
                    // Quality starts as OPC_QUALITY_GOOD, and only the four exact runtime types
                    // below get a per-value check; any other type keeps GOOD. A null value throws
                    // here and ends in the catch, so nothing is written.
                    ushort quality = WtOPCsvr_DLL.OPC_QUALITY_GOOD;
                    if (value.GetType() == typeof(string))
                    {
                        quality = OPC_get_Quality_from_Value_Str((string)value, propertyTAG, indexSubsystem);
                    }
                    else if (value.GetType() == typeof(Int16))
                    {
                        quality = OPC_get_Quality_from_Value_Int16((Int16)value, propertyTAG, indexSubsystem);
                    }
                    else if (value.GetType() == typeof(Int32))
                    {
                        quality = OPC_get_Quality_from_Value_Int32((Int32)value, propertyTAG, indexSubsystem);
                    }
                    else if (value.GetType() == typeof(float))
                    {
                        quality = OPC_get_Quality_from_Value_Float((float)value, propertyTAG, indexSubsystem);
                    }
                    // The handle is read from TagHandle at the index checked above against
                    // listTags.Count, so the two collections have to stay the same length and
                    // order.
                    WtOPCsvr_DLL.UpdateTag(TagHandle[indexOPC_TAG], value, quality);
                }

                // The tree queue is filled after Lock_TAG_OPC is released, so an OPC write never
                // waits on the tree list lock.
                if (NoUpdateNeverTREE == false)
                {
                    bool isUpdateTreeData = false;

                    if (updateTREE_Always == true)
                    {
                        isUpdateTreeData = true;
                    }
                    else if ((this.Visible == true)
                        && (this.WindowState != FormWindowState.Minimized))
                    {
                        isUpdateTreeData = true;
                    }
                    // Only the tag and its value are queued. OPC_TREE_Update isn't called from
                    // here, so the control is not touched on the caller's thread.
                    if(isUpdateTreeData )
                    {
                        lock (list_TAG_Update_Tree)
                        {
                            list_TAG_Update_Tree.Add(new TAG_UPDATE(propertyTAG, value));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an out-of-range handle or a null value, is only written
                // to the console, and the caller carries on as if the update had succeeded.
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Matches OPC_TREE_Update's parameter list exactly, so that method can re-invoke itself
        /// through Control.Invoke.
        /// </summary>
        private delegate void DelegateOPC_TreeViewUpdate(int IDRoot, int indexChildren1, int indexChildren2, int indexChildren3, int indexChildren4, string value, string description, int IconName);
        /// <summary>
        /// Applies one value, description and optional icon to a node of list_TreeData, addressed
        /// by a root index and up to four child indexes, where the first -1 marks the depth.
        /// Example: IDRoot 2, indexChildren1 1, indexChildren2 0 and the rest -1 targets
        /// list_TreeData[2].Children[1].Children[0]. Root 0 is handled apart: its target is always
        /// the direct child indexChildren1, even when further indexes are given. IconName -1 leaves
        /// the icon unchanged.
        /// </summary>
        private void OPC_TREE_Update(int IDRoot, int indexChildren1, int indexChildren2, int indexChildren3, int indexChildren4, string value, string description, int IconName)
        {
            // Control.Invoke runs the call on the UI thread and blocks the caller until it
            // finishes, so tree data is only changed on that thread.
            if (GUI_ObjectListView.InvokeRequired)
            {
                GUI_ObjectListView.Invoke(new DelegateOPC_TreeViewUpdate(OPC_TREE_Update), IDRoot, indexChildren1, indexChildren2, indexChildren3, indexChildren4, value, description, IconName);
            }
            else
            {
                try
                {
                    // Locking GUI_ObjectListView keeps out any other code that locks the same
                    // control object while the node is being edited.
                    lock (GUI_ObjectListView)
                    {
                        // While lock_TreeCreation is set, or no tree data exists, the update is
                        // discarded rather than deferred.
                        if ((lock_TreeCreation == true) || (list_TreeData == null))
                        {
                            return;
                        }

                        // The description argument is overwritten here with a value recomputed
                        // from value, so whatever the caller passed has no effect.
                        description = getDescription(value);
                        int listTreeDataLenght = list_TreeData.Count;
                        // IDRoot is used directly as the index into list_TreeData. Roots past the
                        // end are skipped silently, but a negative IDRoot passes this check and
                        // throws, ending in the catch.
                        if ((listTreeDataLenght <= 0) || (IDRoot >= listTreeDataLenght))
                        {
                            return;
                        }
                        // indexIDroot ends up equal to IDRoot on both paths.
                        int indexIDroot = 0;
                        if (IDRoot == 0)
                        {
                            indexIDroot = 0;
                        }
                        else
                        {
                            indexIDroot = IDRoot;
                        }
                        if (indexIDroot == 0)
                        {
                            // Under root 0, indexChildren1 selects a direct child; an index that
                            // is too large is written to the console as out of range and the
                            // update is dropped.
                            if (indexChildren1 >= list_TreeData[indexIDroot].Children.Count)
                            {
                                Console.WriteLine("TREE VIEW out of range");
                                return;
                            }

                            // Writes only when the value or the recomputed description differs, or
                            // when an icon is supplied; any IconName other than -1 forces the
                            // write even if the text is unchanged. Example: the same value and
                            // description with IconName -1 leave the node and the view untouched.
                            if ( (list_TreeData[indexIDroot].Children[indexChildren1].Value != value)
                                || (list_TreeData[indexIDroot].Children[indexChildren1].Description != description)
                                || (IconName != -1))
                            {
                                list_TreeData[indexIDroot].Children[indexChildren1].Value = value;
                                list_TreeData[indexIDroot].Children[indexChildren1].Description = description;
                                if (IconName != -1)
                                {
                                    list_TreeData[indexIDroot].Children[indexChildren1].IconName = IconName;
                                }
                                //Update only if leaf is expended
                                if (GUI_ObjectListView.IsExpanded(list_TreeData[indexIDroot]))
                                {
                                    // When the parent is collapsed the RefreshObject call is
                                    // skipped, but the model object already holds the new value,
                                    // description and icon.
                                    GUI_ObjectListView.RefreshObject(list_TreeData[indexIDroot].Children[indexChildren1]);
                                }
                            }
                        }
                        else if (indexChildren1 == -1)
                        {
                            // With indexChildren1 -1 under a non-zero root, the root row itself is
                            // the target; the connection handlers below use this form for
                            // subsystem roots.
                            if ( (list_TreeData[indexIDroot].Value != value) 
                                || (list_TreeData[indexIDroot].Description != description)
                                || (IconName != -1))
                            {
                                list_TreeData[indexIDroot].Value = value;
                                list_TreeData[indexIDroot].Description = description;
                                if (IconName != -1)
                                {
                                    list_TreeData[indexIDroot].IconName = IconName;
                                }
                                //Update only if leaf is expended
                                if (GUI_ObjectListView.IsExpanded(list_TreeData[indexIDroot]))
                                {
                                    // The root row is refreshed only when it is itself expanded,
                                    // so a change on a collapsed root is stored but not redrawn
                                    // here.
                                    GUI_ObjectListView.RefreshObject(list_TreeData[indexIDroot]);
                                }
                            }
                        }
                        else if (indexChildren2 == -1)
                        {
                            // One level down: the child is bounds-checked against the root's
                            // Children and refreshed only when the root is expanded.
                            if (indexChildren1 >= list_TreeData[indexIDroot].Children.Count)
                            {
                                Console.WriteLine("TREE VIEW out of range");
                                return;
                            }

                            if ((list_TreeData[indexIDroot].Children[indexChildren1].Value != value)
                                || (list_TreeData[indexIDroot].Children[indexChildren1].Description != description)
                                || (IconName != -1))
                            {
                                list_TreeData[indexIDroot].Children[indexChildren1].Value = value;
                                list_TreeData[indexIDroot].Children[indexChildren1].Description = description;
                                if (IconName != -1)
                                {
                                    list_TreeData[indexIDroot].Children[indexChildren1].IconName = IconName;
                                }
                                //Update only if leaf is expended
                                if (GUI_ObjectListView.IsExpanded(list_TreeData[indexIDroot]))
                                {
                                    GUI_ObjectListView.RefreshObject(list_TreeData[indexIDroot].Children[indexChildren1]);
                                }
                            }
                        }
                        else if (indexChildren3 == -1)
                        {
                            // Two levels down. The checks run left to right with short-circuit, so
                            // a bad indexChildren1 stops the test before Children[indexChildren1]
                            // would be read.
                            if ((indexChildren1 >= list_TreeData[indexIDroot].Children.Count)
                                        || (indexChildren2 >= list_TreeData[indexIDroot].Children[indexChildren1].Children.Count))
                            {
                                Console.WriteLine("TREE VIEW out of range");
                                return;
                            }

                            if ((list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Value != value)
                                || (list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Description != description)
                                || (IconName != -1))
                            {
                                list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Value = value;
                                list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Description = description;
                                if (IconName != -1)
                                {
                                    list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].IconName = IconName;
                                }
                                //Update only if leaf is expended
                                if (GUI_ObjectListView.IsExpanded(list_TreeData[indexIDroot].Children[indexChildren1]))
                                {
                                    GUI_ObjectListView.RefreshObject(list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2]);
                                }
                            }
                        }
                        else if (indexChildren4 == -1)
                        {
                            // Three levels down. Each level is bounds-checked in order, and the
                            // refresh depends on the target's direct parent being expanded.
                            if ((indexChildren1 >= list_TreeData[indexIDroot].Children.Count)
                                        || (indexChildren2 >= list_TreeData[indexIDroot].Children[indexChildren1].Children.Count)
                                        || (indexChildren3 >= list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children.Count))
                            {
                                Console.WriteLine("TREE VIEW out of range");
                                return;
                            }
                            if ((list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Value != value)
                                || (list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Description != description)
                                || (IconName != -1))
                            {
                                list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Value = value;
                                list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Description = description;
                                if( IconName != -1)
                                {
                                    list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].IconName = IconName;
                                }
                                //Update only if leaf is expended
                                if (GUI_ObjectListView.IsExpanded(list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2]))
                                {
                                    GUI_ObjectListView.RefreshObject(list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3]);
                                }
                            }
                        }
                        else
                        {
                            // All four child indexes are set, the deepest level supported. The
                            // checks guard only the upper bounds, so a negative index other than
                            // the -1 markers throws and is caught below.
                            if ((indexChildren1 >= list_TreeData[indexIDroot].Children.Count)
                                        || (indexChildren2 >= list_TreeData[indexIDroot].Children[indexChildren1].Children.Count)
                                        || (indexChildren3 >= list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children.Count)
                                        || (indexChildren4 >= list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Children.Count))
                            {
                                Console.WriteLine("TREE VIEW out of range");
                                return;
                            }

                            if ((list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Children[indexChildren4].Value != value)
                                || (list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Children[indexChildren4].Description != description)
                                || (IconName != -1))
                            {
                                list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Children[indexChildren4].Value = value;
                                list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Children[indexChildren4].Description = description;
                                if (IconName != -1)
                                {
                                    list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Children[indexChildren4].IconName = IconName;
                                }
                                //Update only if leaf is expended
                                if (GUI_ObjectListView.IsExpanded(list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3]))
                                {
                                    GUI_ObjectListView.RefreshObject(list_TreeData[indexIDroot].Children[indexChildren1].Children[indexChildren2].Children[indexChildren3].Children[indexChildren4]);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions during the edit are only written to the console, so a bad path
                    // never reaches the caller; the lock statement still releases the control.
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Marks subsystem root indexSubsystem + 1 with the Source_Disconnected icon by queuing a tree-only TAG_UPDATE,
        /// then hands over to SecurityCenter_Disconnected. Example: indexSubsystem 0 queues a
        /// change for list_TreeData[1], so root 0 is never the target.
        /// </summary>
        private void SecurityCenter_DisconnectedState(int indexSubsystem)
        {
            try
            {
                int IDRoot = indexSubsystem + 1;
                int indexChildren1 = -1;
                int indexChildren2 = -1;
                int indexChildren3 = -1;
                int indexChildren4 = -1;
                // An empty value and description, with every child index at -1, address the root
                // row itself.
                string value = "";
                string description = "";
                Int16 iconName = (Int16)enumImageTree.Source_Disconnected;
                // The TAG_UPDATE goes straight into list_TAG_Update_Tree and bypasses
                // OPC_TAG_Update, so no OPC tag is written and neither the lock_TAG_MakerUpdate
                // check nor the window check applies.
                TAG_UPDATE _tag = new TAG_UPDATE(new PropertyTAG(-1, IDRoot, indexChildren1, indexChildren2, indexChildren3, indexChildren4, description, iconName), value);
                lock (list_TAG_Update_Tree)
                {
                    list_TAG_Update_Tree.Add(_tag);
                }

                // Called after queuing, so the icon change is already queued if
                // SecurityCenter_Disconnected then throws; that exception is written to the
                // console.
                SecurityCenter_Disconnected(indexSubsystem);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Queues the Source_Connected icon for root indexSubsystem + 1, the same way the disconnected handler queues
        /// its icon, but with no try block, so an exception reaches the caller.
        /// </summary>
        private void SecurityCenter_ConnectionStateConnected(int indexSubsystem)
        {
            int IDRoot = indexSubsystem+1;
            int indexChildren1 = -1;
            int indexChildren2 = -1;
            int indexChildren3 = -1;
            int indexChildren4 = -1;
            string value = "";
            string description = "";
            Int16 iconName = (Int16)enumImageTree.Source_Connected;
            TAG_UPDATE _tag = new TAG_UPDATE(new PropertyTAG(-1, IDRoot, indexChildren1, indexChildren2, indexChildren3, indexChildren4, description, iconName), value);
            lock (list_TAG_Update_Tree)
            {
                list_TAG_Update_Tree.Add(_tag);
                // Control.Update repaints the invalidated regions synchronously, and here it runs
                // while list_TAG_Update_Tree is locked, so the queue stays blocked for the length
                // of the repaint.
                GUI_ObjectListView.Update();
            }
        }

        /// <summary>
        /// Handles a subsystem becoming connected. It records the new state and republishes the
        /// connection tag, each entity's name and manual alarm flag, resets every scenario to Off,
        /// then queues the connected root icon. Every tag write passes updateTREE_Always true, so
        /// the tree queue is filled even when the form is hidden. A failure partway through the
        /// loops leaves the remaining tags unpublished and is only written to the console.
        /// </summary>
        private void SecurityCenter_ConnectionState(int indexSubsystem)
        {
            try
            {
                // The log entry is written before the assignment below, so it reports the previous
                // ConnectionState as the "from" value.
                OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("SUBSYSTEM [{0}]: Connection State change from {1} to {2}.",
                    (OPCInterface.listSUBSYSTEM[indexSubsystem].strDescription),
                    (OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState),
                    (SUBSYSTEMConnectionState.Connected)
                    ));

                OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState = SUBSYSTEMConnectionState.Connected;

                // The state enum is converted to Int16 before it goes to get_Int16_Value.
                // indexSubsystem isn't passed here, so the quality helper receives the default -1
                // for the connection tag.
                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionStateProperty,
                    OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionStateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].ConnectionState)),
                    updateTREE_Always: true);

                for (int iCamera = 0; iCamera < OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity.Count; iCamera++)
                {
                    OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].nameProperty,
                                OPCInterface.listSUBSYSTEM[indexSubsystem].get_string_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].nameProperty, OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].name),
                                indexSubsystem,
                                updateTREE_Always: true
                                );
                    // The manual alarm flag is rebuilt from Security Center: an active alarm on
                    // the entity's alarmGuid gives Alarmed and anything else gives Normal, so the
                    // live state replaces any earlier flag.
                    if (_sdk.AlarmManager.IsActive(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].alarmGuid))
                    {
                        OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].set_AlarmState(SUBSYSTEM_Entity_ManualAlarm.Alarmed);
                    }
                    else
                    {
                        OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].set_AlarmState(SUBSYSTEM_Entity_ManualAlarm.Normal);
                    }
                    OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].manualAlarmProperty,
                                OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].manualAlarmProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Entity[iCamera].get_ManualAlarm())),
                                indexSubsystem,
                                updateTREE_Always: true
                                );
                }
                for (int iScenario = 0; iScenario < OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari.Count; iScenario++)
                {
                    // Each scenario is forced to Off rather than read from Security Center, so a
                    // scenario that was On before the reconnection reads Off until a new command
                    // arrives.
                    OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[iScenario].set_State(SUBSYSTEMScenariState.Off);
                    OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[iScenario].stateProperty,
                                OPCInterface.listSUBSYSTEM[indexSubsystem].get_Int16_Value(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[iScenario].stateProperty, Convert.ToInt16(OPCInterface.listSUBSYSTEM[indexSubsystem].listOPC_Scenari[iScenario].get_State())),
                                indexSubsystem,
                                updateTREE_Always: true
                                );
                }

                SecurityCenter_ConnectionStateConnected(indexSubsystem);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Runs a scenario command only when the demo is running, or when the product is Licensed
        /// and this scenario's stateProperty is Licensed too; any other combination is logged and
        /// nothing changes. Example: a Licensed product with an unlicensed scenario tag lands in
        /// the log branch. Unlike the other commands, this one makes no connection check.
        /// </summary>
        private void SecurityCenter_Scenario_setCommand(SUBSYSTEMScenariState typeCommand, int indexSUBSYSTEM, int indexScenario)
        {
            if((OPC_LicenseState == LicenseState.DEMOversionRunning) 
                || ((OPC_LicenseState == LicenseState.Licensed)
                    && (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].stateProperty.isLicensed == enumTypeTAGstate_License.Licensed))
                )
            {
                // The state is set first, so the monitor display and the published tag both see
                // the new value.
                OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].set_State(typeCommand);
                SecurityCenter_DisplayScenarioIntoMonitor(typeCommand, indexSUBSYSTEM, indexScenario);
                // get_State() is published directly rather than through get_Int16_Value as in the
                // connection handler, so the quality helper that runs depends on its runtime type.
                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].stateProperty,
                            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].get_State(),
                            indexSUBSYSTEM,
                            updateTREE_Always: true
                            );
            }
            else
            {
                // The subsystem is shown 1-based (indexSUBSYSTEM + 1) and the scenario by its ID
                // rather than its list index.
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("Command: SUBSYSTEM({0} {1} Scenario({2})) Command ({3}) not executed because the scenario is not licensed",
                    (indexSUBSYSTEM + 1),
                    OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].strDescription,
                    OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Scenari[indexScenario].ID,
                    typeCommand
                    ));
            }
        }

        /// <summary>
        /// Triggers the Security Center alarm linked to the entity, with the entity's own Guid as
        /// the source. The command is refused with a log entry when the subsystem isn't connected,
        /// and SDK failures are logged with their message only.
        /// </summary>
        private void SecurityCenter_Alarm_setCommand(int indexGateway, int  indexEntity)
        {
            if(OPCInterface.listSUBSYSTEM[indexGateway].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            try
            {
                // The source comes from entity.Guid, while the alarm to trigger comes from the
                // separate alarmGuid field.
                Guid _guidSource = OPCInterface.listSUBSYSTEM[indexGateway].listOPC_Entity[indexEntity].entity.Guid;

                // The alarm is looked up by alarmGuid and cast with as, so an entity that isn't an
                // Alarm gives null rather than an InvalidCastException.
                Lantedor.Sdk.Entities.Alarm receiverAlarm = _sdk.GetEntity(OPCInterface.listSUBSYSTEM[indexGateway].listOPC_Entity[indexEntity].alarmGuid) as Lantedor.Sdk.Entities.Alarm;
                _sdk.AlarmManager.TriggerAlarm(receiverAlarm, _guidSource);
            }
            catch (Exception e)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("Command: {0}", e.Message));
            }
        }

        

        /// <summary>
        /// Starts recording on the entity's camera through ActionManager, addressed by entity.Guid,
        /// with TimeSpan.Zero as the duration argument and true as the third argument. No tag or
        /// tree update follows.
        /// </summary>
        private void SecurityCenter_StartRecording(int indexGateway, int indexEntity)
        {
            if (OPCInterface.listSUBSYSTEM[indexGateway].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            try
            {
                Guid receiverCamera = OPCInterface.listSUBSYSTEM[indexGateway].listOPC_Entity[indexEntity].entity.Guid;
                TimeSpan duration = TimeSpan.Zero;
                _sdk.ActionManager.StartRecording(receiverCamera, duration, true);

            }
            catch (Exception e)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("Command: {0}", e.Message));
            }
        }
        /// <summary>
        /// Stops recording on the camera addressed by entity.Guid. As with the start command, only
        /// the SDK call is made and no tag is updated.
        /// </summary>
        private void SecurityCenter_StopRecording(int indexGateway, int indexEntity)
        {
            if (OPCInterface.listSUBSYSTEM[indexGateway].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            try
            {
                Guid receiverCamera = OPCInterface.listSUBSYSTEM[indexGateway].listOPC_Entity[indexEntity].entity.Guid;
                TimeSpan stopDuration = TimeSpan.Zero;
                _sdk.ActionManager.StopRecording(receiverCamera);
            }
            catch (Exception e)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("Command: {0}", e.Message));
            }
        }

        /// <summary>
        /// Resets the entity's motion state to Stopped locally and publishes it, with no call to
        /// Security Center. There is no try block, so an invalid index throws to the caller, while
        /// failures inside OPC_TAG_Update are caught there.
        /// </summary>
        private void SecurityCenter_ResetMotionState(int indexSUBSYSTEM, int indexEntity)
        { 
            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].motionState = SUBSYSTEM_Entity_MotionState.Stopped;
            // motionState is passed as a boxed enum, which matches none of OPC_TAG_Update's typed
            // branches, so the tag gets quality GOOD.
            OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].motionStateProperty,
                        OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].motionState,
                        indexSUBSYSTEM
                        );

        }

        /// <summary>
        /// Clears tile KeyTile on the alarmed-monitor entry KeyMonitorAlarmed after the connection
        /// check. No ContainsKey check or try block is used here, so a missing key raises whatever
        /// the map's indexer throws, and it goes to the caller.
        /// </summary>
        private void SecurityCenter_ResetMonitorAlarmed(int indexSUBSYSTEM, int KeyMonitorAlarmed, int KeyTile)
        {
            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_MonitorAlarmedCamera[KeyMonitorAlarmed].resetTile(KeyTile);

        }

        /// <summary>
        /// Puts a camera into alarm: it publishes alarmedState Alarmed, then adds the camera's Guid
        /// to every alarmed monitor in the group the camera points to. The group is
        /// listOPC_MonitorAlarmed[indextMonitorAlarmed], a list of monitor logical IDs, each looked
        /// up in mapOPC_MonitorAlarmedCamera. Example: indextMonitorAlarmed 1, with group 1 listing
        /// monitors 10 and 11 and both in the map, calls addCameraInMonitorAlarmed on each; a false
        /// result means the camera was already shown and is only logged.
        /// </summary>
        private void SecurityCenter_AlarmState(int indexSUBSYSTEM, int indexEntity)
        {
            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            try
            {
                // The tag is published before the monitor work, so it reads Alarmed even if a
                // monitor lookup then fails.
                OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].alarmedState = SUBSYSTEM_Entity_AlarmState.Alarmed;
                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].alarmedStateProperty,
                            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].alarmedState,
                            indexSUBSYSTEM
                            );

                int cameraLogicalId = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId;
                Guid cameraGuid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].guid;
                int maxMonitorsInAlarmedGroup = OPCInterface.objSettings.maxCameraMonitorAlarmed;
                int listMonitorsAlarmedLenght = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_MonitorAlarmed.Count;

                int index = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].indextMonitorAlarmed;

                // Only the upper bound is checked. An index at or past the group count is logged
                // as having no linked monitor, while a negative index throws and ends in the error
                // log.
                if (index < listMonitorsAlarmedLenght)
                {
                    int lengthListIdMonitor = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_MonitorAlarmed[index].listLogicalIdMonitors.Count;
                    for (int i = 0; i < lengthListIdMonitor; i++)
                    {
                        int logicalIDmonitorAlarmed = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_MonitorAlarmed[index].listLogicalIdMonitors[i];
                        // A monitor ID missing from the map is logged and skipped, and the loop
                        // carries on with the group's remaining monitors.
                        if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_MonitorAlarmedCamera.ContainsKey(logicalIDmonitorAlarmed))
                        {
                            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_MonitorAlarmedCamera[logicalIDmonitorAlarmed].addCameraInMonitorAlarmed(cameraGuid) == false)
                            {
                                OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("Camera [{0}] already displayed in MONITOR[{1}]", cameraLogicalId, logicalIDmonitorAlarmed));
                            }
                        }
                        else
                        {
                            OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("MONITOR[{0}] is not added into map", logicalIDmonitorAlarmed));
                        }
                    }
                }
                else
                {
                    OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("CAMERA[{0}] no id monitor alarmed is linked to this Camera",
                        OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].EntityName));
                }



            }
            catch (Exception ex)
            {
                // Any exception after the connection check, from OPC or from the monitor map, is
                // logged as an error with the entity name, and the alarmedState already set stays
                // as it is.
                OPC_LOG(enumImageLOG.Error, "SecurityCenter", String.Format("CAMERA[{0}] command alarm on error. Exception:{1} ",
                            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].EntityName, 
                            ex.Message));
            }
        }


        /// <summary>
        /// Mirror of SecurityCenter_AlarmState: publishes NoAlarmed, then removes the camera's Guid
        /// from each alarmed monitor in its group. When removeCameraInMonitorAlarmed returns false,
        /// the camera wasn't shown on that monitor, and this is only logged.
        /// </summary>
        private void SecurityCenter_NoAlarmState(int indexSUBSYSTEM, int indexEntity)
        {
            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            try {     
                OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].alarmedState = SUBSYSTEM_Entity_AlarmState.NoAlarmed;
                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].alarmedStateProperty,
                            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].alarmedState,
                            indexSUBSYSTEM
                            );

                int cameraLogicalId = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].logicalId;
                Guid cameraGuid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].guid;
                int maxMonitorsInAlarmedGroup = OPCInterface.objSettings.maxCameraMonitorAlarmed;
                int listMonitorsAlarmedLenght = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_MonitorAlarmed.Count;

                int index = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].indextMonitorAlarmed;
                
                // Uses the same group lookup and bounds rule as the alarm path, so the camera is
                // removed from the same monitors it was added to, provided its group and the map
                // haven't changed.
                if (index < listMonitorsAlarmedLenght)
                {
                    int lengthListIdMonitor = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_MonitorAlarmed[index].listLogicalIdMonitors.Count;
                    for (int i = 0; i < lengthListIdMonitor; i++)
                    {
                        int logicalIDmonitorAlarmed = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_MonitorAlarmed[index].listLogicalIdMonitors[i];
                        if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_MonitorAlarmedCamera.ContainsKey(logicalIDmonitorAlarmed))
                        {
                            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].mapOPC_MonitorAlarmedCamera[logicalIDmonitorAlarmed].removeCameraInMonitorAlarmed(cameraGuid) == false)
                            {
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("Camera [{0} GUID:{1}] not displayed in MONITOR[{2}], is not removed into map", cameraLogicalId, cameraGuid, logicalIDmonitorAlarmed));
                            }
                        }
                        else
                        {
                            OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("MONITOR[{0}] is not removed into map", logicalIDmonitorAlarmed));
                        }
                    }
                }
                else
                {
                    OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("CAMERA[{0}] no id monitor alarmed is linked to this Camera",
                        OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].EntityName));
                }

                

            }
            catch (Exception ex)
            {
                OPC_LOG(enumImageLOG.Error, "SecurityCenter", String.Format("CAMERA[{0}] command alarm off error. Exception:{1} ",
                        OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].EntityName,
                        ex.Message));
            }
        }



        /// <summary>
        /// Starts the macro whose Guid is stored on the entity, then marks macroState Started and
        /// publishes it. The SDK call comes first, so if StartMacro throws, the state and tag stay
        /// as they were and only a log entry is written.
        /// </summary>
        private void SecurityCenter_Macro_Start(int indexSUBSYSTEM, int indexEntity)
        {
            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            try
            {
                Guid macroGuid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].guid;
                
                _sdk.ActionManager.StartMacro(macroGuid);
                OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].macroState = SUBSYSTE_Entity_MacroState.Started;
                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].macroStateProperty,
                            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].macroState,
                            indexSUBSYSTEM
                            );


            }
            catch (Exception e)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("Command: {0}", e.Message));
            }
        }
        /// <summary>
        /// Stops the macro by the entity's Guid and publishes macroState Stopped, in the same order
        /// as the start command, so a failed StopMacro leaves the published state unchanged.
        /// </summary>
        private void SecurityCenter_Macro_Stop(int indexSUBSYSTEM, int indexEntity)
        {
            if (OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("System is disconnected, command is not executed"));
                return;
            }
            try
            {
                Guid macroGuid = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].guid;
                
                _sdk.ActionManager.StopMacro(macroGuid);
                OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].macroState = SUBSYSTE_Entity_MacroState.Stopped;
                // macroState is passed as a boxed enum, so OPC_TAG_Update keeps quality GOOD for
                // this tag.
                OPC_TAG_Update(OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].macroStateProperty,
                            OPCInterface.listSUBSYSTEM[indexSUBSYSTEM].listOPC_Entity[indexEntity].macroState,
                            indexSUBSYSTEM
                            );


            }
            catch (Exception e)
            {
                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("Command: {0}", e.Message));
            }
        }
    }
}
