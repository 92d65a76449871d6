/*
 * Builds or refreshes the OPC tags that mirror the security-system state held in OPCInterface. A
 * creation call sizes and allocates listTags and TagHandle, then creates each tag through
 * WtOPCsvr_DLL. An update call walks the same sequence and only pushes new values and qualities
 * into the existing handles. Both passes share one running index, so the order of SETTINGS tags,
 * per-subsystem tags, entities, scenarios and monitor tiles must be the same in each. Every
 * value's property gets its tag index and license state, licensed tags are counted, and the
 * statistics grid shows the total and the start time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO.Ports;

using System.Windows.Forms;
using System.Drawing;

using WtOPCsvr_Library;


using Lantedor.Sdk;

namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// A true _isCreation sizes, allocates and creates every tag. A false one updates the
        /// values of tags made earlier, matching them by position alone. Creation must therefore
        /// run before any update, and the subsystems, entities, scenarios and monitor tiles must
        /// not change count or order between the two. Otherwise TagHandle[tagCounter] and
        /// listTags[tagCounter] would point at a different item's tag, or past the end of the
        /// arrays. Whole-pass exceptions are caught and written to the console, so callers never
        /// see them.
        /// </summary>
        private void OPC_Tags_Maker(bool _isCreation, bool _isAllTagUpdate)
        {

            // The flag is tested before any lock is taken, so a call that arrives while a pass
            // holds it returns at once and does nothing, instead of waiting its turn. Every early
            // return further down clears the flag before leaving. Without that, later calls would
            // keep skipping their work until the process restarts.
            if (!lock_TAG_MakerUpdate)
            {
                lock_TAG_MakerUpdate = true;

                // Lock_TAG_OPC is held for the whole pass: counting, creation or update, the
                // statistics grid update and the final log call. Other code that takes the same
                // object cannot see listTags or TagHandle half-built.
                lock (Lock_TAG_OPC)
                {
                    // This is the running position shared by listTags and TagHandle. Every tag
                    // created or updated below moves it on by exactly one, and at the end it
                    // becomes OPC_numberTag.
                    int tagCounter = 0;
                    int existingTagCount = OPCInterface.listTags.Count;

                    // An update with no tags made yet has no handles to write into, so it clears
                    // the flag and returns. A creation call goes on even when the list is empty.
                    if (!_isCreation && (existingTagCount == 0))
                    {
                        lock_TAG_MakerUpdate = false;
                        return;
                    }

                    try
                    {
                        // When the license is expired or missing, nothing is built or refreshed.
                        // On creation, listTags and TagHandle then keep whatever they held before
                        // the call.
                        if (OPC_LicenseState == LicenseState.DEMOversionExpired || OPC_LicenseState == LicenseState.None)
                        {
                            lock_TAG_MakerUpdate = false;
                            return;
                        }

                        // This counts the tags treated as licensed and is compared with tagCounter
                        // at the end to colour the statistics cell. It starts from the three
                        // SETTINGS tags and the three fixed tags of subsystem 0. Entity, scenario
                        // and tile tags add to it only in the update branches and only when
                        // licensed, so after a creation pass it holds just those fixed counts.
                        int internalTagCounter = 0;

                        string strName = "";
                        string strNameFullPath = "";

                        int subsystemSize = OPCInterface.listSUBSYSTEM.Count;

                        // These three states are handed to every set_IndexOPC_TAG call. The
                        // subsystem loop resets the configured and license states for each
                        // subsystem, and the entity, scenario and tile loops use their own license
                        // state.
                        enumTypeTAGstate_License typeTAGstate_License;
                        enumTypeTAGstate_Configured typeTAGstate_Configured;
                        enumTypeTAGstate_Type typeTAGstate_Type;

                        if (_isCreation)
                        {
                            // The vendor string is set on every creation pass, before any tag is
                            // created.
                            WtOPCsvr_DLL.SetVendorInfo("BRADATO OPC Server - Security Center");

                            // The SETTINGS group always holds three tags: reconnection frequency,
                            // XML upload date and license state. The SETTINGS block below creates
                            // exactly these, in this order.
                            int numberTag = 3;

                            OPC_TagCount = numberTag;

                            //COMPUTE how many OPC_Tag you need...
                            for (int i = 0; i < subsystemSize; i++)
                            {
                                // Counts this subsystem's entities by type, because each type
                                // yields a different number of tags below. A camera gives six, a
                                // macro gives one, and any other type gives Name and ManualAlarm.
                                int numberEntity = 0;
                                int numberMacro = 0;
                                int numberOthers = 0;

                                for (int j = 0; j < OPCInterface.listSUBSYSTEM[i].listOPC_Entity.Count; j++)
                                {
                                    if (OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].entityType == EntityType.Camera)
                                    {
                                        numberEntity++;
                                    }
                                    else if (OPCInterface.listSUBSYSTEM[i].listOPC_Entity[j].entityType == EntityType.Macro)
                                    {
                                        numberMacro++;
                                    }
                                    else
                                    {
                                        numberOthers++;
                                    }
                                }

                                // Each subsystem adds its three fixed tags (Configured,
                                // Description, Connection), one per scenario and the per-entity
                                // counts. Example: 2 cameras, 1 macro, 1 zone and 3 scenarios give
                                // 3 + 3 + 12 + 1 + 2 = 21. With the 3 SETTINGS tags and one
                                // monitor of 4 tiles, OPC_TagCount comes to 28. If this formula
                                // and the creation code below disagree, tagCounter overruns or
                                // underfills the arrays.
                                OPC_TagCount += (3 + OPCInterface.listSUBSYSTEM[i].listOPC_Scenari.Count + numberEntity * 6 + numberMacro + numberOthers * 2);

                                // Each alarm monitor adds one tag per tile,
                                // numberMaxCameraOnMonitor in all, matching the tile loop at the
                                // end of each subsystem.
                                foreach (KeyValuePair<int, OPC_MonitorAlarmedCamera> entry in OPCInterface.listSUBSYSTEM[i].mapOPC_MonitorAlarmedCamera)
                                {
                                    for (int k = 0; k < entry.Value.numberMaxCameraOnMonitor; k++)
                                    {
                                        OPC_TagCount++;
                                    }
                                }
                            }

                            // The tag list is rebuilt from scratch, so each entry's intIndexTags
                            // equals its position. That is the same index used for its handle in
                            // TagHandle.
                            OPCInterface.listTags.Clear();
                            for (int i = 0; i < OPC_TagCount; i++)
                            {
                                OPCInterface.listTags.Add(new TagsProperty() { intIndexTags = i });
                            }

                            uint numberTag_m = (uint)OPC_TagCount;

                            // The old handle array is zeroed before a new one of the computed size
                            // replaces it. The new array starts all zeros until CreateTag fills
                            // each slot.
                            if (TagHandle != null)
                            {
                                Array.Clear(TagHandle, 0, TagHandle.Length);
                            }

                            TagHandle = new uint[numberTag_m];

                            if (TagHandle == null)
                            {
                                MessageBox.Show("Memory Allocation Error", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                lock_TAG_MakerUpdate = false;
                                return;
                            }
                        }

                        // The states are reset to Unknown before the SETTINGS block, which sets
                        // each of them explicitly anyway.
                        typeTAGstate_License = enumTypeTAGstate_License.Unknown;
                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Unknown;
                        typeTAGstate_Type = enumTypeTAGstate_Type.Unknown;

                        // The current TagHandle array object is locked while handles are written
                        // on creation or read on update. On creation this is the array that was
                        // just allocated.
                        lock (TagHandle)
                        {
                            try
                            {
                                if (_isCreation)
                                {
                                    // The delimiter is read from the configuration only on
                                    // creation and kept in OPC_Delimiter. Every path built in this
                                    // pass joins its levels with it.
                                    OPC_Delimiter = OPCInterface.objOPC_Property.strDelimiter;
                                    strName = "SETTINGS" + OPC_Delimiter;
                                }

                                // Reconnection frequency tag. It is the only SETTINGS tag marked
                                // as a command (CommandSettingsReconnection). The -1 values mean
                                // it belongs to no subsystem, entity, tile or input.
                                if (_isCreation == true)
                                {
                                        OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandSettingsReconnection;
                                        OPCInterface.listTags[tagCounter].indexSUBSYSTEM = -1;
                                        OPCInterface.listTags[tagCounter].indexEntity = -1;
                                        OPCInterface.listTags[tagCounter].keyTile = -1;
                                        OPCInterface.listTags[tagCounter].intInput = -1;

                                        typeTAGstate_License = enumTypeTAGstate_License.Licensed;
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Configured;
                                        typeTAGstate_Type = enumTypeTAGstate_Type.Tag;

                                        // The property is told which tag index it is bound to and
                                        // with which license, configured and type states. Settings
                                        // tags are always Licensed, Configured and Tag.
                                        OPCInterface.objSettings.intReconnectionFrequencyProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                        // With a delimiter of ".", the path is
                                        // "SETTINGS.System_status_update[s]".
                                        strNameFullPath = strName + "System_status_update[s]";

                                        OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                        OPCInterface.listTags[tagCounter].description = "System_status_update[s]";
                                        OPCInterface.listTags[tagCounter].typeOfTag = 10;

                                        OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int32;

                                        int valueTag = OPCInterface.objSettings.intReconnectionFrequency;
                                        // The raw reconnection frequency goes through
                                        // get_Int32_Value_Without_Config_Check together with its
                                        // property, and the tag is given the returned value rather
                                        // than the raw one.
                                        valueTag = get_Int32_Value_Without_Config_Check(OPCInterface.objSettings.intReconnectionFrequencyProperty, valueTag);

                                        // CreateTag returns the server handle, which is kept at
                                        // the same index as the listTags entry. Settings tags
                                        // always start with good quality. The last argument is
                                        // true here and false for the other two SETTINGS tags.
                                        TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD, true);
                                        tagCounter++;
                                    
                                }
                                else
                                {
                                        // The update branch re-stamps the same states on the
                                        // property and pushes the new value into the handle made
                                        // on creation. It needs no name, description or tag
                                        // record, because those were set up on creation.
                                        typeTAGstate_License = enumTypeTAGstate_License.Licensed;
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Configured;
                                        typeTAGstate_Type = enumTypeTAGstate_Type.Tag;

                                        OPCInterface.objSettings.intReconnectionFrequencyProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                        int valueTag = OPCInterface.objSettings.intReconnectionFrequency;
                                        valueTag = get_Int32_Value_Without_Config_Check(OPCInterface.objSettings.intReconnectionFrequencyProperty, valueTag);

                                        WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD);
                                        tagCounter++;
                                    
                                }

                                // XML upload date tag, a read-only string. Its value is the text
                                // that ToString returns for dateXMLUploaded, after
                                // get_string_Value_Without_Config_Check.
                                if (_isCreation == true)
                                    {
                                        OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.NoCommandTag;
                                        OPCInterface.listTags[tagCounter].indexSUBSYSTEM = -1;
                                        OPCInterface.listTags[tagCounter].indexEntity = -1;
                                        OPCInterface.listTags[tagCounter].keyTile = -1;
                                        OPCInterface.listTags[tagCounter].intInput = -1;

                                        typeTAGstate_License = enumTypeTAGstate_License.Licensed;
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Configured;
                                        typeTAGstate_Type = enumTypeTAGstate_Type.Tag;

                                        OPCInterface.dateXMLUploadedProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                        strNameFullPath = strName + "Date_XML_Upload";

                                        OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                        OPCInterface.listTags[tagCounter].description = "Date_XML_Upload";
                                        OPCInterface.listTags[tagCounter].typeOfTag = 0;

                                        OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.String;

                                        string valueTag = OPCInterface.dateXMLUploaded.ToString();

                                        valueTag = get_string_Value_Without_Config_Check(OPCInterface.dateXMLUploadedProperty, valueTag);

                                        TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD, false);
                                        tagCounter++;
                                    }
                                    else
                                    {
                                        typeTAGstate_License = enumTypeTAGstate_License.Licensed;
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Configured;
                                        typeTAGstate_Type = enumTypeTAGstate_Type.Tag;

                                        OPCInterface.dateXMLUploadedProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                        string valueTag = OPCInterface.dateXMLUploaded.ToString();

                                        valueTag = get_string_Value_Without_Config_Check(OPCInterface.dateXMLUploadedProperty, valueTag);

                                        WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD);
                                        tagCounter++;
                                    }

                                    // License state tag, Int16, read from get_LicenseState and
                                    // passed through the Int16 helper. Like the other SETTINGS
                                    // tags, it always has good quality.
                                    if (_isCreation == true)
                                    {
                                        OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.NoCommandTag;
                                        OPCInterface.listTags[tagCounter].indexSUBSYSTEM = -1;
                                        OPCInterface.listTags[tagCounter].indexEntity = -1;
                                        OPCInterface.listTags[tagCounter].keyTile = -1;
                                        OPCInterface.listTags[tagCounter].intInput = -1;

                                        typeTAGstate_License = enumTypeTAGstate_License.Licensed;
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Configured;
                                        typeTAGstate_Type = enumTypeTAGstate_Type.Tag;

                                        OPCInterface.objSettings.intLicenseStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                        strNameFullPath = strName + "License_State";

                                        OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                        OPCInterface.listTags[tagCounter].description = "License_State";
                                        OPCInterface.listTags[tagCounter].typeOfTag = 0;

                                        OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int16;

                                        short valueTag = OPCInterface.objSettings.get_LicenseState();

                                        valueTag = get_Int16_Value_Without_Config_Check(OPCInterface.objSettings.intLicenseStateProperty, valueTag);

                                        TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD, false);
                                        tagCounter++;
                                    }
                                    else
                                    {
                                        typeTAGstate_License = enumTypeTAGstate_License.Licensed;
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Configured;
                                        typeTAGstate_Type = enumTypeTAGstate_Type.Tag;

                                        OPCInterface.objSettings.intLicenseStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                        short valueTag = OPCInterface.objSettings.get_LicenseState();

                                        valueTag = get_Int16_Value_Without_Config_Check(OPCInterface.objSettings.intLicenseStateProperty, valueTag);

                                        WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD);
                                        tagCounter++;
                                    }
                            }
                            catch (Exception exc)
                            {
                                // A failure in the SETTINGS block is only logged. The subsystem
                                // loop still runs, starting from whatever tagCounter the exception
                                // left behind.
                                Console.WriteLine(string.Format("Exception OPC TAG MAKER -- SETTINGS {0}", exc.ToString()));
                            }

                            // The three SETTINGS tags are always counted as licensed, even if the
                            // block above threw part way.
                            internalTagCounter += 3;

                            // The subsystem count is read again here. The creation sizing above
                            // used the count taken before the lock on TagHandle.
                            int subsystemSizeLocal = OPCInterface.listSUBSYSTEM.Count;
                            for (int subsystemCounter = 0; subsystemCounter < subsystemSizeLocal; subsystemCounter++)
                            {
                                try
                                {
                                    if (_isCreation == true)
                                    {
                                        // The subsystem prefix is its strTAG_Name plus the
                                        // delimiter, built only on creation because updates never
                                        // use tag names.
                                        strName = string.Format("{0}{1}", OPCInterface.listSUBSYSTEM[subsystemCounter].strTAG_Name, OPC_Delimiter);
                                    }

                                    typeTAGstate_Type = enumTypeTAGstate_Type.Tag;

                                    // The licensed scenario and camera limits are read for each
                                    // subsystem. Their counters are declared inside the loop, so
                                    // every subsystem counts from zero against the same limits.
                                    int numLicensedScenari = m_FormViewLicense.getLicenseSecurityCenter_NumScenari();
                                    int scenariCounter = 0;

                                    int numLicensedCamera = m_FormViewLicense.getLicenseSecurityCenter_NumCamera();
                                    int cameraCounter = 0;


                                    // A Configured ConfiguredFromXML maps to Configured, and any
                                    // other value maps to NoConfigured. The result applies
                                    // to every tag of this subsystem.
                                    if (OPCInterface.listSUBSYSTEM[subsystemCounter].ConfiguredFromXML == SUBSYSTEMConfigured.Configured)
                                    {
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.Configured;
                                    }
                                    else
                                    {
                                        typeTAGstate_Configured = enumTypeTAGstate_Configured.NoConfigured;
                                    }

                                    //Check only the subsystem 0 for Licensing 
                                    //everyone else subsystem is unlicensed...
                                    if (subsystemCounter == 0)
                                    {
                                        // Only subsystem 0 is licensed, and its three fixed tags
                                        // (Configured, Description, Connection) are added to the
                                        // licensed count here. Every other subsystem's fixed tags
                                        // are stamped Unlicensed.
                                        internalTagCounter += 3;

                                        typeTAGstate_License = enumTypeTAGstate_License.Licensed;
                                    }
                                    else
                                    {
                                        typeTAGstate_License = enumTypeTAGstate_License.Unlicensed;
                                    }

                                    ///Configured................................................

                                    if (_isCreation == true)
                                        {
                                            // The Configured tag carries the subsystem index but
                                            // no entity, tile or input. typeOfTag numbers such as
                                            // 0 here are stored as they stand.
                                            OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.NoCommandTag;
                                            OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                            OPCInterface.listTags[tagCounter].indexEntity = -1;
                                            OPCInterface.listTags[tagCounter].keyTile = -1;
                                            OPCInterface.listTags[tagCounter].intInput = -1;

                                            OPCInterface.listSUBSYSTEM[subsystemCounter].ConfiguredFromXMLProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                            strNameFullPath = strName + "Configured";

                                            OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                            OPCInterface.listTags[tagCounter].description = "Configured";
                                            OPCInterface.listTags[tagCounter].typeOfTag = 0;

                                            OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int16;

                                            // The configured value is converted to Int16, passed
                                            // through the subsystem's get_Int16_Value with its
                                            // property, and created with good quality.
                                            short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].ConfiguredFromXML);

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].ConfiguredFromXMLProperty, valueTag);

                                            TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD, false);
                                            tagCounter++;
                                        }
                                        else
                                        {
                                            OPCInterface.listSUBSYSTEM[subsystemCounter].ConfiguredFromXMLProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                            short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].ConfiguredFromXML);

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].ConfiguredFromXMLProperty, valueTag);

                                            WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD);
                                            tagCounter++;
                                        }


                                        ///DESCRIPTION................................................

                                        if (_isCreation == true)
                                        {
                                            OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.NoCommandTag;
                                            OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                            OPCInterface.listTags[tagCounter].indexEntity = -1;
                                            OPCInterface.listTags[tagCounter].keyTile = -1;
                                            OPCInterface.listTags[tagCounter].intInput = -1;

                                            // The Description property gets the subsystem's
                                            // license state here. Later, the entity, scenario and
                                            // tile loops read strDescriptionProperty.isLicensed as
                                            // the subsystem-wide licence test, so this call must
                                            // come before them.
                                            OPCInterface.listSUBSYSTEM[subsystemCounter].strDescriptionProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                            strNameFullPath = strName + "Description";

                                            OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                            // The tag path ends in Description, while the
                                            // description recorded in the tag list is "ID".
                                            OPCInterface.listTags[tagCounter].description = "ID";
                                            OPCInterface.listTags[tagCounter].typeOfTag = 0;

                                            OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.String;

                                            string valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].strDescription;

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_string_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].strDescriptionProperty, valueTag);

                                            TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD, false);
                                            tagCounter++;
                                        }
                                        else
                                        {

                                            OPCInterface.listSUBSYSTEM[subsystemCounter].strDescriptionProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                            string valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].strDescription;

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_string_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].strDescriptionProperty, valueTag);

                                            WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD);
                                            tagCounter++;
                                        }

                                        ///CONNECTION................................................

                                        if (_isCreation == true)
                                        {
                                            OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.NoCommandTag;
                                            OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                            OPCInterface.listTags[tagCounter].indexEntity = -1;
                                            OPCInterface.listTags[tagCounter].keyTile = -1;
                                            OPCInterface.listTags[tagCounter].intInput = -1;

                                            // The Connection tag gets typeOfTag 1 and its value
                                            // from get_ConnectionState. Like the other fixed
                                            // subsystem tags, it is always created and updated
                                            // with good quality.
                                            OPCInterface.listSUBSYSTEM[subsystemCounter].ConnectionStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);

                                            strNameFullPath = strName + "Connection";

                                            OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                            OPCInterface.listTags[tagCounter].description = "Connection";
                                            OPCInterface.listTags[tagCounter].typeOfTag = 1;

                                            OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int16;

                                            short valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_ConnectionState();

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].ConnectionStateProperty, valueTag);

                                            TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD, false);
                                            tagCounter++;
                                        }
                                        else
                                        {

                                            OPCInterface.listSUBSYSTEM[subsystemCounter].ConnectionStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_License, typeTAGstate_Configured, typeTAGstate_Type);


                                            short valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_ConnectionState();

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].ConnectionStateProperty, valueTag);

                                            WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, WtOPCsvr_DLL.OPC_QUALITY_GOOD);
                                            tagCounter++;
                                        }

                                    ///ENTITIES................................................

                                    int cameraSize = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity.Count;

                                    // j is the entity's position in listOPC_Entity. Each entity
                                    // tag stores it as both indexEntity and intInput, so the
                                    // entity can be found again from the tag.
                                    for (int j = 0; j < cameraSize; j++)
                                    {
                                        // This switch picks the path segment for the entity and
                                        // its starting license state. The segment is joined to the
                                        // entity's logicalId in every path below.
                                        EntityType entityTypeLocal = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].entityType;

                                        enumTypeTAGstate_License typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;

                                        string strEntityName;

                                        switch (entityTypeLocal)
                                        {
                                            // Cameras are licensed in list order up to
                                            // numLicensedCamera. For example, with a limit of 2
                                            // and three cameras, the counter reaches 1, 2, 3, and
                                            // the third camera's six tags are Unlicensed.
                                            case EntityType.Camera:
                                                {
                                                    strEntityName = "ENTITY";
                                                    cameraCounter++;

                                                    if (cameraCounter > numLicensedCamera)
                                                    {
                                                        typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;
                                                    }
                                                    else
                                                    {
                                                        typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Licensed;
                                                    }


                                                }
                                                break;

                                            // Zone, Area, Macro and all other types are always
                                            // licensed at this point, whatever their number.
                                            case EntityType.Zone:
                                                {
                                                    strEntityName = "Zone";
                                                    typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Licensed;
                                                }
                                                break;

                                            case EntityType.Area:
                                                {
                                                    strEntityName = "Area";
                                                    typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Licensed;
                                                }
                                                break;

                                            case EntityType.Macro:
                                                {
                                                    strEntityName = "MACRO";
                                                    typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Licensed;
                                                }
                                                break;

                                            default:
                                                {
                                                    // Any other type uses its EntityType name as the
                                                    // path segment.
                                                    strEntityName = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].entityType.ToString();
                                                    typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Licensed;
                                                }
                                                break;
                                        }

                                        // Whatever the per-type result, an entity in a subsystem
                                        // whose Description property is not Licensed becomes
                                        // Unlicensed. In practice, this covers every subsystem
                                        // except 0.
                                        if (OPCInterface.listSUBSYSTEM[subsystemCounter].strDescriptionProperty.isLicensed != enumTypeTAGstate_License.Licensed)
                                        {
                                            typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;
                                        }

                                        ///Name ................................................
                                        if (OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].entityType != EntityType.Macro)
                                        {
                                            // Every non-macro entity gets Name and ManualAlarm
                                            // tags. Cameras then get Running, RecordingState,
                                            // MotionState and AlarmedState, giving the six counted
                                            // in the sizing step.
                                            if (_isCreation == true)
                                            {
                                                OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.NoCommandTag;
                                                OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                OPCInterface.listTags[tagCounter].indexEntity = j;
                                                OPCInterface.listTags[tagCounter].keyTile = -1;
                                                OPCInterface.listTags[tagCounter].intInput = j;

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].nameProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                // With a delimiter of "." and a subsystem named SC1,
                                                // camera 5's Name tag becomes "SC1.ENTITY5.Name".
                                                strNameFullPath = strName + strEntityName + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].logicalId + OPC_Delimiter + "Name";

                                                OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                OPCInterface.listTags[tagCounter].description = "Name";
                                                OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.String;

                                                string valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].name;

                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_string_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].nameProperty, valueTag);

                                                // Entity tags take their quality from
                                                // OPC_get_Quality_from_Value_Str, given the value,
                                                // the property and the subsystem index, instead of
                                                // always being good.
                                                ushort quality = OPC_get_Quality_from_Value_Str(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].nameProperty, subsystemCounter);

                                                // The Name tag is created with the last CreateTag
                                                // argument true, although its record is marked
                                                // NoCommandTag.
                                                TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                                tagCounter++;
                                            }
                                            else
                                            {
                                                // The licensed count grows only in this update
                                                // branch, and only when the entity's final license
                                                // state is Licensed. The other entity, scenario and
                                                // tile update branches repeat the same rule.
                                                if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                {
                                                    internalTagCounter++;
                                                }

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].nameProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                string valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].name;
                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_string_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].nameProperty, valueTag);

                                                ushort quality = OPC_get_Quality_from_Value_Str(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].nameProperty, subsystemCounter);

                                                WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                tagCounter++;
                                            }

                                            ///manualAlarm................................................

                                            if (_isCreation == true)
                                            {
                                                // ManualAlarm is a command tag
                                                // (CommandEntity_ManualAlarm). Its Int16 value comes
                                                // from get_ManualAlarm and its quality from the
                                                // Int16 quality helper.
                                                OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandEntity_ManualAlarm;
                                                OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                OPCInterface.listTags[tagCounter].indexEntity = j;
                                                OPCInterface.listTags[tagCounter].keyTile = -1;
                                                OPCInterface.listTags[tagCounter].intInput = j;

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].manualAlarmProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                strNameFullPath = strName + strEntityName + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].logicalId + OPC_Delimiter + "ManualAlarm";

                                                OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                OPCInterface.listTags[tagCounter].description = "ManualAlarm";
                                                OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int32;
                                                
                                                short valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].get_ManualAlarm();

                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].manualAlarmProperty, valueTag);

                                                ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].manualAlarmProperty, subsystemCounter);

                                                TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                                tagCounter++;
                                            }
                                            else
                                            {
                                                if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                {
                                                    internalTagCounter++;
                                                }

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].manualAlarmProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                short valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].get_ManualAlarm();
                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].manualAlarmProperty, valueTag);

                                                ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].manualAlarmProperty, subsystemCounter);

                                                WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                tagCounter++;
                                            }

                                            // The four state tags below are built for cameras
                                            // only. Other non-macro types stop after ManualAlarm.
                                            if (OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].entityType == EntityType.Camera)
                                            {
                                                ///runningProperty................................................
                                                if (_isCreation == true)
                                                {
                                                    // Running is the one camera state tag marked
                                                    // NoCommandTag. It is created with the last
                                                    // CreateTag argument false.
                                                    OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.NoCommandTag;
                                                    OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                    OPCInterface.listTags[tagCounter].indexEntity = j;
                                                    OPCInterface.listTags[tagCounter].keyTile = -1;
                                                    OPCInterface.listTags[tagCounter].intInput = j;

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].runningProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    strNameFullPath = strName + strEntityName + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].logicalId + OPC_Delimiter + "Running";

                                                    OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                    OPCInterface.listTags[tagCounter].description = "Running";
                                                    OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                    OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int32;

                                                    // The camera's running value is converted to Int16
                                                    // before it goes through get_Int16_Value and the
                                                    // quality helper.
                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].running);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].runningProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].runningProperty, subsystemCounter);

                                                    TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, false);
                                                    tagCounter++;
                                                }
                                                else
                                                {
                                                    if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                    {
                                                        internalTagCounter++;
                                                    }

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].runningProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].running);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].runningProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].runningProperty, subsystemCounter);

                                                    WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                    tagCounter++;
                                                }


                                                ///recordingState................................................
                                                if (_isCreation == true)
                                                {
                                                    // RecordingState is a command tag
                                                    // (CommandCamera_RecordingState), built from
                                                    // recordingState in the same way as Running.
                                                    OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandCamera_RecordingState;
                                                    OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                    OPCInterface.listTags[tagCounter].indexEntity = j;
                                                    OPCInterface.listTags[tagCounter].keyTile = -1;
                                                    OPCInterface.listTags[tagCounter].intInput = j;

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    strNameFullPath = strName + strEntityName + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].logicalId + OPC_Delimiter + "RecordingState";

                                                    OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                    OPCInterface.listTags[tagCounter].description = "RecordingState";
                                                    OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                    OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int32;

                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingState);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingStateProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingStateProperty, subsystemCounter);

                                                    TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                                    tagCounter++;
                                                }
                                                else
                                                {
                                                    if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                    {
                                                        internalTagCounter++;
                                                    }

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingState);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingStateProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].recordingStateProperty, subsystemCounter);

                                                    WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                    tagCounter++;
                                                }

                                                ///motionState................................................
                                                if (_isCreation == true)
                                                {
                                                    // MotionState is a command tag
                                                    // (CommandCamera_MotionState), built from
                                                    // motionState converted to Int16.
                                                    OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandCamera_MotionState;
                                                    OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                    OPCInterface.listTags[tagCounter].indexEntity = j;
                                                    OPCInterface.listTags[tagCounter].keyTile = -1;
                                                    OPCInterface.listTags[tagCounter].intInput = j;

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    strNameFullPath = strName + strEntityName + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].logicalId + OPC_Delimiter + "MotionState";

                                                    OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                    OPCInterface.listTags[tagCounter].description = "MotionState";
                                                    OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                    OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int32;

                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionState);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionStateProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionStateProperty, subsystemCounter);

                                                    TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                                    tagCounter++;
                                                }
                                                else
                                                {
                                                    if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                    {
                                                        internalTagCounter++;
                                                    }

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionState);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionStateProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].motionStateProperty, subsystemCounter);

                                                    WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                    tagCounter++;
                                                }

                                                ///alarmedState................................................
                                                if (_isCreation == true)
                                                {
                                                    // AlarmedState is a command tag
                                                    // (CommandCamera_AlarmedState), built from
                                                    // alarmedState converted to Int16.
                                                    OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandCamera_AlarmedState;
                                                    OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                    OPCInterface.listTags[tagCounter].indexEntity = j;
                                                    OPCInterface.listTags[tagCounter].keyTile = -1;
                                                    OPCInterface.listTags[tagCounter].intInput = j;

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    strNameFullPath = strName + strEntityName + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].logicalId + OPC_Delimiter + "AlarmedState";

                                                    OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                    OPCInterface.listTags[tagCounter].description = "AlarmedState";
                                                    OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                    OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int32;

                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedState);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedStateProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedStateProperty, subsystemCounter);

                                                    TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                                    tagCounter++;
                                                }
                                                else
                                                {
                                                    if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                    {
                                                        internalTagCounter++;
                                                    }

                                                    OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                    short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedState);

                                                    valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedStateProperty, valueTag);

                                                    ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].alarmedStateProperty, subsystemCounter);

                                                    WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                    tagCounter++;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ///Macro................................................

                                            if (_isCreation == true)
                                            {
                                                // A macro gets one command tag
                                                // (CommandCamera_MacroState), holding macroState as
                                                // Int16.
                                                OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandCamera_MacroState;
                                                OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                OPCInterface.listTags[tagCounter].indexEntity = j;
                                                OPCInterface.listTags[tagCounter].keyTile = -1;
                                                OPCInterface.listTags[tagCounter].intInput = j;

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                // The macro path has no suffix after the logicalId.
                                                // With a delimiter of ".", subsystem SC1 and macro
                                                // 7, it becomes "SC1.MACRO7".
                                                strNameFullPath = strName + strEntityName + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].logicalId;

                                                OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                OPCInterface.listTags[tagCounter].description = "State";
                                                OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int16;

                                                short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroState);

                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroStateProperty, valueTag);

                                                ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroStateProperty, subsystemCounter);

                                                TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                                tagCounter++;
                                            }
                                            else
                                            {
                                                if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                {
                                                    internalTagCounter++;
                                                }

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroStateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroState);

                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroStateProperty, valueTag);

                                                ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Entity[j].macroStateProperty, subsystemCounter);

                                                WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                tagCounter++;
                                            }



                                        }
                                    }

                                    ///LISTSCENARI................................................

                                    int ListScenariSize = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari.Count;

                                    // Each scenario yields one State tag, in list order, which
                                    // matches the scenario count used in sizing.
                                    for (int j = 0; j < ListScenariSize; j++)
                                    {
                                        
                                        enumTypeTAGstate_License typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;

                                        // Scenarios count against numLicensedScenari only inside a
                                        // licensed subsystem. With a limit of 1 and two scenarios,
                                        // the first is Licensed and the second Unlicensed. In an
                                        // unlicensed subsystem the counter never moves, and every
                                        // scenario is Unlicensed.
                                        if (OPCInterface.listSUBSYSTEM[subsystemCounter].strDescriptionProperty.isLicensed == enumTypeTAGstate_License.Licensed)
                                        {
                                            scenariCounter++;

                                            if (scenariCounter > numLicensedScenari)
                                            {
                                                typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;
                                            }
                                            else
                                            {
                                                typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Licensed;
                                            }

                                        }
                                        else
                                        {
                                            typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;
                                        }
                                        
                                        ///STATE................................................

                                        if (_isCreation == true)
                                        {
                                            OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandScenari_State;
                                            OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                            OPCInterface.listTags[tagCounter].indexEntity = j;
                                            OPCInterface.listTags[tagCounter].keyTile = -1;
                                            OPCInterface.listTags[tagCounter].intInput = j;

                                            OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].stateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                            // The path uses the scenario's ID, while the
                                            // description uses its 1-based position. With ID 12 in
                                            // third place, the path ends "Scenario12" and the
                                            // description reads "Scenario3".
                                            strNameFullPath = strName + "Scenario" + OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].ID;

                                            OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                            OPCInterface.listTags[tagCounter].description = "Scenario" + (j + 1);
                                            OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                            OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int16;

                                            short valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].get_State();

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].stateProperty, valueTag);

                                            ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].stateProperty, subsystemCounter);

                                            TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                            tagCounter++;
                                        }
                                        else
                                        {
                                            if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                            {
                                                internalTagCounter++;
                                            }

                                            OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].stateProperty.set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                            short valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].get_State();

                                            valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].stateProperty, valueTag);

                                            ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].listOPC_Scenari[j].stateProperty, subsystemCounter);

                                            WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                            tagCounter++;
                                        }
                                    }

                                    ///MonitorAlarmedTiles ................................................

                                    foreach (KeyValuePair<int, OPC_MonitorAlarmedCamera> entry in OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera)
                                    {
                                        // The monitor key is stored on each tile tag as
                                        // keyMonitor, and used to look the monitor up again in
                                        // mapOPC_MonitorAlarmedCamera.
                                        int Key = entry.Key;

                                        for (int j = 0; j < entry.Value.numberMaxCameraOnMonitor; j++)
                                        {
                                            // Tile numbers are 1-based, while stateProperty is
                                            // indexed from 0. Tile intTile therefore pairs with
                                            // stateProperty[j] and getState(intTile).
                                            int intTile = j + 1;

                                            enumTypeTAGstate_License typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;

                                            // Tiles have no count limit of their own. They follow
                                            // the subsystem's license state alone.
                                            if (OPCInterface.listSUBSYSTEM[subsystemCounter].strDescriptionProperty.isLicensed == enumTypeTAGstate_License.Licensed)
                                            {
                                                typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Licensed;
                                            }
                                            else
                                            {
                                                typeTAGstate_LicenseTMP = enumTypeTAGstate_License.Unlicensed;
                                            }

                                            if (_isCreation == true)
                                            {
                                                OPCInterface.listTags[tagCounter].enumIsWrite = TypeTAG.CommandMonitorAlarmed_State;
                                                OPCInterface.listTags[tagCounter].indexSUBSYSTEM = subsystemCounter;
                                                OPCInterface.listTags[tagCounter].indexEntity = j;
                                                // Only tile tags set keyMonitor. Their keyTile is
                                                // the 1-based tile number instead of -1.
                                                OPCInterface.listTags[tagCounter].keyMonitor = Key;
                                                OPCInterface.listTags[tagCounter].keyTile = intTile;
                                                OPCInterface.listTags[tagCounter].intInput = j;

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].stateProperty[j].set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                // The tile segment is joined with a literal dot, not
                                                // OPC_Delimiter. Monitor 2, tile 3 under SC1
                                                // (delimiter ".") gives "SC1.MonitorAlarmed2.Tile3".
                                                strNameFullPath = strName + "MonitorAlarmed" + Key + ".Tile" + intTile;

                                                OPCInterface.listTags[tagCounter].fullTagName = strNameFullPath;
                                                OPCInterface.listTags[tagCounter].description = "MonitorAlarmed" + Key + ".Tile" + intTile;
                                                OPCInterface.listTags[tagCounter].typeOfTag = 6;

                                                OPCInterface.listTags[tagCounter].ValueType = enumTypeVariable.Int16;

                                                short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].getState(intTile));

                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].stateProperty[j], valueTag);

                                                ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].stateProperty[j], subsystemCounter);

                                                TagHandle[tagCounter] = WtOPCsvr_DLL.CreateTag(strNameFullPath, valueTag, quality, true);
                                                tagCounter++;
                                            }
                                            else
                                            {
                                                if (typeTAGstate_LicenseTMP == enumTypeTAGstate_License.Licensed)
                                                {
                                                    internalTagCounter++;
                                                }

                                                OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].stateProperty[j].set_IndexOPC_TAG(tagCounter, typeTAGstate_LicenseTMP, typeTAGstate_Configured, typeTAGstate_Type);

                                                short valueTag = Convert.ToInt16(OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].getState(intTile));

                                                valueTag = OPCInterface.listSUBSYSTEM[subsystemCounter].get_Int16_Value(OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].stateProperty[j], valueTag);

                                                ushort quality = OPC_get_Quality_from_Value_Int16(valueTag, OPCInterface.listSUBSYSTEM[subsystemCounter].mapOPC_MonitorAlarmedCamera[Key].stateProperty[j], subsystemCounter);

                                                WtOPCsvr_DLL.UpdateTag(TagHandle[tagCounter], valueTag, quality);
                                                tagCounter++;
                                            }

                                        }

                                    }

                                }
                                catch (Exception exc)
                                {
                                    // A failure inside one subsystem is logged with its index, and
                                    // the loop goes on to the next subsystem. tagCounter keeps the
                                    // value it had when the exception was thrown.
                                    Console.WriteLine(string.Format("Exception OPC TAG MAKER -- SUBSYSTM{0} {1}", subsystemCounter, exc.ToString()));
                                }
                            }


                            // OPC_numberTag is the number of tags actually created or updated in
                            // this pass. It can differ from the sized OPC_TagCount if a block
                            // threw part way.
                            OPC_numberTag = tagCounter;

                            // The start time is refreshed on every pass, creation or update. Row 1
                            // shows it without zero padding, so five minutes past the hour appears
                            // as 5 rather than 05.
                            OPC_StartTime = System.DateTime.Now;

                            GUI_dataGridViewStatistics.Rows[1].Cells[1].Value = string.Format("{0}/{1}/{2} ({3}:{4}:{5})", OPC_StartTime.Year, OPC_StartTime.Month, OPC_StartTime.Day,
                                OPC_StartTime.Hour, OPC_StartTime.Minute, OPC_StartTime.Second);

                            // Only a fully licensed server compares the tag total with the
                            // licensed count. For example, 40 tags with internalTagCounter 30 show
                            // in red as "40 [only 30 Tags are Licensed]", while 30 or fewer show
                            // the bare number in black.
                            if (OPC_LicenseState == LicenseState.Licensed)
                            {
                                string strVisual;

                                DataGridViewCellStyle textstyle = new DataGridViewCellStyle();
                                textstyle = new DataGridViewCellStyle();

                                if (OPC_numberTag <= internalTagCounter)
                                {
                                    textstyle.ForeColor = Color.Black;
                                    strVisual = string.Format("{0}", OPC_numberTag);
                                }
                                else
                                {
                                    textstyle.ForeColor = Color.Red;
                                    strVisual = string.Format("{0} [only {1} Tags are Licensed]", OPC_numberTag, internalTagCounter);
                                }

                                GUI_dataGridViewStatistics.Rows[0].Cells[1].Style = textstyle;
                                GUI_dataGridViewStatistics.Rows[0].Cells[1].Value = strVisual;
                            }
                            else
                            {
                                // Any other license state that reaches this point shows the plain
                                // tag count in black, with no licensed limit.
                                DataGridViewCellStyle textstyle = new DataGridViewCellStyle();
                                textstyle = new DataGridViewCellStyle();

                                textstyle.ForeColor = Color.Black;

                                GUI_dataGridViewStatistics.Rows[0].Cells[1].Style = textstyle;
                                GUI_dataGridViewStatistics.Rows[0].Cells[1].Value = OPC_numberTag;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception outside the inner catches, including grid access failures,
                        // is logged to the console. The flag is still cleared below.
                        Console.WriteLine(string.Format("Exception OPC TAG MAKER {0}", ex.ToString()));
                    }

                    // The flag stays set for another 100 ms after the work ends, so calls arriving
                    // in that window are skipped as well.
                    Thread.Sleep(100);
                    lock_TAG_MakerUpdate = false;



                    // Both messages report OPC_numberTag, which keeps its earlier value if the
                    // outer try threw before it was set. Only a creation pass then rebuilds the
                    // tree view from the new tag list.
                    if (_isCreation == true)
                    {
                        OPC_LOG(enumImageLOG.Info, "OPC Server", "OPC TAG(s) created successfully:(" + OPC_numberTag + " tags)");
                        OPC_TreeView_Maker();
                    }
                    else
                    {
                        OPC_LOG(enumImageLOG.Info, "OPC Server", "OPC TAG(s) update successfully:(" + OPC_numberTag + " tags)");
                    }
                }
            }

            
        }

    }
}
