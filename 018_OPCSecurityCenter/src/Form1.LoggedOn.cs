/*
 * Handles the Security Center SDK logon event by loading the configured entities into the
 * in-memory model of one subsystem, then rebuilding everything derived from that model. A single
 * entity configuration report is run for nine entity types. Each returned row is resolved to an
 * SDK entity, rejected if its LogicalId is negative, and otherwise stored in the subsystem's list
 * for its type. Cameras, zones, areas and macros also get an OPC_Entity, which either replaces the
 * slot with the same logical id and type or is appended and indexed by GUID text in mapOPC_Entity;
 * alarms instead make sure an XML_Alarm exists for their GUID. After the report the connection
 * state is updated, alarmed monitors get their default camera, the XML and the entity object list
 * are saved, and the OPC tags are deleted, recreated and updated; a failed report logs off and
 * skips all of that later work.
 */
using Lantedor.Sdk;
using Lantedor.Sdk.Entities;
using Lantedor.Sdk.Queries;
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        #region Metodi
        #region LoggedOn Event

        /// <summary>
        /// Runs once for each logon raised by _sdk. indexSubSystem stays 0 for the whole method, so
        /// every list, map and log line here refers to the first entry of
        /// OPCInterface.listSUBSYSTEM and XMLInterface.listSUBSYSTEM, and both must already hold
        /// that entry when the event fires. The method only appends to the per-type entity lists;
        /// it never clears them.
        /// </summary>
        private void _sdk_LoggedOn(object sender, LoggedOnEventArgs e)
        {
            // Security Center non garantisce l'ordine di chiamata del sottosistema. per questo motivo viene fatta l'interrogazione a ciclo su tutti
            int indexSubSystem = 0;// OPCInterface.listSUBSYSTEM[indexSubSystem]

            #region Query Entity: for Entity
            // CreateReportQuery returns a general query object, so it is cast to
            // EntityConfigurationQuery, the type matching ReportType.EntityConfiguration, to reach
            // its EntityTypeFilter.
            EntityConfigurationQuery configurationQuery = (EntityConfigurationQuery)_sdk.ReportManager.CreateReportQuery(ReportType.EntityConfiguration);
            configurationQuery.EntityTypeFilter.Clear(); //questa funzione è molto importante per specificare quali tipi di entità verranno elaborati con il report
            // After the Clear, the filter holds exactly the nine types added here. Door rows can
            // come back from the query, but the switch below has no Door case, so they are read
            // and then ignored.
            configurationQuery.EntityTypeFilter.Add(EntityType.Monitor);
            configurationQuery.EntityTypeFilter.Add(EntityType.Camera);
            configurationQuery.EntityTypeFilter.Add(EntityType.CameraSequence);
            configurationQuery.EntityTypeFilter.Add(EntityType.Zone);
            configurationQuery.EntityTypeFilter.Add(EntityType.Map);
            configurationQuery.EntityTypeFilter.Add(EntityType.Area);
            configurationQuery.EntityTypeFilter.Add(EntityType.Door);
            configurationQuery.EntityTypeFilter.Add(EntityType.Macro);
            configurationQuery.EntityTypeFilter.Add(EntityType.Alarm);
            // Query() hands back the completed result directly, so the rows can be read on the
            // next lines without waiting for a completion event.
            QueryCompletedEventArgs queryResult = configurationQuery.Query();

            // When the query fails, nothing is stored: the else branch logs the error, logs off
            // and returns before the connection state change, the XML saves and the tag rebuild.
            if (queryResult.Success == true)
            {
                
                // The subsystem number is logged 1-based, so index 0 appears as SUBSYSTEM(1 ...).
                OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}). Read all entity configuren in the system...", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription));

                // Each row of the report table describes one entity, and only column 0, the entity
                // GUID, is read from it.
                DataTable dataTable = queryResult.Data;

                // Rows are handled in the order the report returns them. A camera row can
                // therefore be processed before or after the alarm rows that add XML_Alarm entries
                // to the same subsystem.
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // Column 0 is unboxed as a Guid, so a value of any other type would throw
                    // InvalidCastException here. The entity is fetched once here to learn its
                    // type, then fetched again inside the chosen case to get the typed object.
                    EntityType entType = _sdk.GetEntity((System.Guid)dataRow[0]).EntityType; //GUID ENTITY

                    // Every case applies the same gate. A LogicalId of 0 or more is accepted. A
                    // negative one is only logged at Attention level and the entity is stored
                    // nowhere. Types without a case leave the switch with no effect.
                    switch (entType)
                    {
                        #region Add Monitor: EntityType.Monitor  | Monitor Alarmed
                        case EntityType.Monitor:
                            // The as cast gives the typed Monitor, so its LogicalId, Name and Guid
                            // can be read below.
                            Monitor newMonitor = _sdk.GetEntity((System.Guid)dataRow[0]) as Monitor; //GUID ENTITY

                            // Monitors are only collected in listMonitor. Unlike cameras, zones,
                            // areas and macros, they get no OPC_Entity and no key in
                            // mapOPC_Entity.
                            if (newMonitor.LogicalId >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listMonitor.Add(newMonitor);
                                // Per-entity detail lines are written only when LOGdetail is High,
                                // so accepted entities are otherwise silent in the log.
                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) MONITOR ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newMonitor.LogicalId, newMonitor.Name, newMonitor.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                // The message carries the rejected LogicalId, for example -1,
                                // together with type, GUID and name, so the log shows which entity
                                // was skipped and why.
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. LogicalId[{2}] not valid. Type[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newMonitor.EntityType, newMonitor.LogicalId, newMonitor.Guid, newMonitor.Name));
                                #endregion
                            }
                            break;
                        #endregion


                        #region Add Camera: EntityType.Camera    | OPC_Entity | OPC_MonitorAlarmedCamera
                        // Camera is the first of four cases (camera, zone, area, macro) that share
                        // one pattern: store the SDK object in its own list, then reconcile it
                        // with listOPC_Entity.
                        case EntityType.Camera:
                            Camera newCamera = _sdk.GetEntity((System.Guid)dataRow[0]) as Camera; //GUID ENTITY

                            // check if entity in the xml is empty, because the in Security Center is not empty valid id entity (in this case it is a bug/issue of security center)
                            if (newCamera.LogicalId >= 0)
                            {
                                // The raw Camera goes into listCamera whether or not an OPC_Entity
                                // for it already exists.
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listCamera.Add(newCamera);

                                #region Add OPC_Entity | check XML if exist xml
                                // is_Add_XMLEntity records whether a slot for this camera was
                                // found, and so decides between replacing in place and appending.
                                bool is_Add_XMLEntity = false;
                                // This is a linear search over listOPC_Entity. A match needs both
                                // the same logicalId and the same entityType, so a zone and a
                                // camera that both have logicalId 5 occupy different slots. The
                                // break means only the first match is used.
                                for (int n = 0; n < OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count; n++)
                                {
                                    // trovo il rispettivo con lo stesso logicalId
                                    if (OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].logicalId == newCamera.LogicalId && OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].entityType == newCamera.EntityType)
                                    {
                                        // The matching slot is overwritten with a new OPC_Entity
                                        // built from the live camera, the subsystem's default tag
                                        // value and its XML alarm list. The slot keeps its index,
                                        // and this branch does not touch mapOPC_Entity.
                                        OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n] = new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newCamera, XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm);
                                        is_Add_XMLEntity = true;
                                        break;
                                    }
                                }
                                // This branch is reached only when no slot had this logicalId and
                                // type, which means the camera is new to listOPC_Entity.
                                if (is_Add_XMLEntity == false)
                                {
                                    OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Add(new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newCamera, XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm));
                                    // The new entity is the last element, so its index is Count -
                                    // 1. With four entries before the Add, Count becomes 5 and the
                                    // index stored for this camera is 4.
                                    int indexlistOPCEntity = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count - 1;

                                    #region Create HashMap<String, Integer>(): dynamic key=GUID
                                    // NEW metodo più moderno per trovare con chiave di attributi dinamici
                                    String actualGUID = newCamera.Guid.ToString();
                                    // This Info line is written for every appended camera,
                                    // regardless of LOGdetail. The zone, area and macro cases have
                                    // no equivalent line before their key step.
                                    OPC_LOG(enumImageLOG.Info, "OPC Server", String.Format("LoggedOn: [CAMERA] this entity is not exist in the xml. GUID[{0}] LogicalId[{1}]. In elaboration....", actualGUID, newCamera.LogicalId));
                                    // Keys are the GUID's string form, so any lookup into
                                    // mapOPC_Entity has to use the same Guid.ToString() format to
                                    // find them.
                                    if (actualGUID != null && actualGUID != "")
                                    {
                                        // ContainsKey is checked before Add because Add with an
                                        // existing key would throw, and nothing in this handler
                                        // catches that.
                                        if (!OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.ContainsKey(actualGUID))
                                        {
                                            // Maps the camera's GUID text to its position in
                                            // listOPC_Entity, for example to index 4 in the case
                                            // above, so the OPC_Entity can be reached without
                                            // scanning the list.
                                            OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Add(actualGUID, indexlistOPCEntity);
                                            OPC_LOG(enumImageLOG.Info, "OPC Server", String.Format("LoggedOn: [CAMERA]  Key added in HashMap[count:{0}]. Key:GUID[{1}], Value:IndexList[{2}]", OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Count, actualGUID, indexlistOPCEntity));
                                        }
                                        else
                                        {
                                            // The key already exists, so the earlier index is kept
                                            // and the new position is not recorded. The stored
                                            // index is read only to report what it points at.
                                            int valueMap = OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity[actualGUID];  // <--- VALORE
                                            // valueMap can lie outside the current list bounds.
                                            // The list indexer would then throw
                                            // ArgumentOutOfRangeException, which the catch turns
                                            // into an Error log instead of ending the handler.
                                            try
                                            {
                                                int findlogicalId = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].logicalId; // <--- VALORE
                                                // The stored entity's guid is read back as text so
                                                // the warning can set it beside the key and show
                                                // whether the slot still holds the same entity.
                                                String findGUID = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].guid.ToString();
                                                // The warning shows both sides: the index, logicalId
                                                // and GUID reached through the existing key, against
                                                // the LogicalId of the camera now being processed.
                                                OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: WARNING [{0}] Key is already added in the Has-Map. In the memory the Key:GUID[{1}] is linked to entity: index[{2}] logicalId[{3}] GUID [{4}], but the current entity has logicalId[{5}]", newCamera.EntityType, actualGUID, valueMap, findlogicalId, findGUID, newCamera.LogicalId));
                                            }
                                            catch (Exception e_map_OPC_Entity)
                                            {
                                                // Only the exception message is logged, and
                                                // processing continues with the next row.
                                                OPC_LOG(enumImageLOG.Error, "OPC Server", String.Format("LoggedOn: Error [{0}] Key is already added Key:GUID[{1}] but is linked to other entity: {2}", newCamera.EntityType, actualGUID, e_map_OPC_Entity.Message));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: [CAMERA] GUID empty..."));
                                    }
                                    #endregion
                                }
                                #endregion

                                // This line comes after the OPC_Entity step, so it appears on both
                                // the replace path and the append path.
                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) CAMERA ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newCamera.LogicalId, newCamera.Name, newCamera.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                // This is the same rejection path as for monitors: the camera is
                                // kept out of both listCamera and listOPC_Entity.
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. LogicalId[{2}] not valid. Type[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newCamera.EntityType, newCamera.LogicalId, newCamera.Guid, newCamera.Name));
                                #endregion
                            }
                            break;
                        #endregion


                        #region Add CameraSequence : EntityType.CameraSequence
                        // Camera sequences, like monitors and maps, are stored only in their own
                        // list and get no OPC_Entity.
                        case EntityType.CameraSequence:
                            CameraSequence newCameraSequence = _sdk.GetEntity((System.Guid)dataRow[0]) as CameraSequence; //GUID ENTITY

                            // check if entity in the xml is empty, because the in Security Center is not empty valid id entity (in this case it is a bug/issue of security center)
                            if (newCameraSequence.LogicalId >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listCameraSequence.Add(newCameraSequence);
                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) CAMERA SEQUENCE ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newCameraSequence.LogicalId, newCameraSequence.Name, newCameraSequence.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. LogicalId[{2}] not valid. Type[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newCameraSequence.EntityType, newCameraSequence.LogicalId, newCameraSequence.Guid, newCameraSequence.Name));
                                #endregion
                            }
                            break;
                        #endregion


                        #region Add Zone:  EntityType.Zone       | OPC_Entity
                        // Zone follows the camera pattern: keep the object in listZone, then
                        // either replace the slot with the same logicalId and Zone type, or append
                        // it and key it by GUID.
                        case EntityType.Zone:
                            Zone newZone = _sdk.GetEntity((System.Guid)dataRow[0]) as Zone; //GUID ENTITY

                            // check if entity in the xml is empty, because the in Security Center is not empty valid id entity (in this case it is a bug/issue of security center)
                            if (newZone.LogicalId >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listZone.Add(newZone);

                                #region Add OPC_Entity | check XML if exist xml
                                bool is_Add_XMLEntity = false;
                                for (int n = 0; n < OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count; n++)
                                {
                                    // trovo il rispettivo con lo stesso logicalId
                                    if (OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].logicalId == newZone.LogicalId && OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].entityType == newZone.EntityType)
                                    {
                                        // As with cameras, the zone's OPC_Entity receives the
                                        // subsystem's XML alarm list and default tag value.
                                        OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n] = new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newZone, XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm);
                                        is_Add_XMLEntity = true;
                                        break;
                                    }
                                }
                                if (is_Add_XMLEntity == false)
                                {
                                    OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Add(new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newZone, XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm));
                                    // The just-appended zone sits at Count - 1, and this index is
                                    // what goes into mapOPC_Entity.
                                    int indexlistOPCEntity = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count - 1;

                                    #region Create HashMap<String, Integer>(): dynamic key=GUID
                                    // NEW metodo più moderno per trovare con chiave di attributi dinamici
                                    String actualGUID = newZone.Guid.ToString();
                                    if (actualGUID != null && actualGUID != "")
                                    {
                                        // This is the same duplicate-key guard as for cameras. An
                                        // existing key keeps its earlier index, and the clash is
                                        // only logged.
                                        if (!OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.ContainsKey(actualGUID))
                                        {
                                            OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Add(actualGUID, indexlistOPCEntity);
                                            OPC_LOG(enumImageLOG.Info, "OPC Server", String.Format("LoggedOn: [ZONE]  Key added in HashMap[count:{0}]. Key:GUID[{1}], Value:IndexList[{2}]", OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Count, actualGUID, indexlistOPCEntity));
                                        }
                                        else
                                        {
                                            int valueMap = OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity[actualGUID];  // <--- VALORE
                                            try
                                            {
                                                int findlogicalId = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].logicalId; // <--- VALORE
                                                String findGUID = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].guid.ToString();
                                                OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: WARNING [{0}] Key is already added in the Has-Map. In the memory the Key:GUID[{1}] is linked to entity: index[{2}] logicalId[{3}] GUID [{4}], but the current entity has logicalId[{5}]", newZone.EntityType, actualGUID, valueMap, findlogicalId, findGUID, newZone.LogicalId));
                                            }
                                            catch (Exception e_map_OPC_Entity)
                                            {
                                                OPC_LOG(enumImageLOG.Error, "OPC Server", String.Format("LoggedOn: Error [{0}] Key is already added Key:GUID[{1}] but is linked to other entity: {2}", newZone.EntityType, actualGUID, e_map_OPC_Entity.Message));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: [ZONE] GUID empty..."));
                                    }
                                    #endregion
                                }
                                #endregion

                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) ZONE ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newZone.LogicalId, newZone.Name, newZone.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. LogicalId[{2}] not valid. Type[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newZone.EntityType, newZone.LogicalId, newZone.Guid, newZone.Name));
                                #endregion
                            }
                            break;
                        #endregion


                        #region Add Map : EntityType.Map
                        // Maps are only collected in listMap, with no OPC_Entity and no map key.
                        case EntityType.Map:
                            Map newMap = _sdk.GetEntity((System.Guid)dataRow[0]) as Map; //GUID ENTITY

                            // check if entity in the xml is empty, because the in Security Center is not empty valid id entity (in this case it is a bug/issue of security center)
                            if (newMap.LogicalId >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listMap.Add(newMap);
                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) MAP ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newMap.LogicalId, newMap.Name, newMap.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. LogicalId[{2}] not valid. Type[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newMap.EntityType, newMap.LogicalId, newMap.Guid, newMap.Name));
                                #endregion
                            }
                            break;
                        #endregion


                        #region Add Area  : EntityType.Area      | OPC_Entity
                        // Area follows the camera pattern. It is listed in listArea, then
                        // reconciled with listOPC_Entity by logicalId and Area type.
                        case EntityType.Area:
                            Area newArea = _sdk.GetEntity((System.Guid)dataRow[0]) as Area; //GUID ENTITY

                            // check if entity in the xml is empty, because the in Security Center is not empty valid id entity (in this case it is a bug/issue of security center)
                            if (newArea.LogicalId >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listArea.Add(newArea);

                                #region Add OPC_Entity | check XML if exist xml
                                bool is_Add_XMLEntity = false;
                                for (int n = 0; n < OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count; n++)
                                {
                                    // trovo il rispettivo con lo stesso logicalId
                                    if (OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].logicalId == newArea.LogicalId && OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].entityType == newArea.EntityType)
                                    {
                                        OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n] = new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newArea, XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm);
                                        is_Add_XMLEntity = true;
                                        break;
                                    }
                                }
                                if (is_Add_XMLEntity == false)
                                {
                                    // The appended area's OPC_Entity is built the same way as in
                                    // the replace branch above, so both paths yield the same kind
                                    // of object.
                                    OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Add(new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newArea, XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm));
                                    int indexlistOPCEntity = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count - 1;

                                    #region Create HashMap<String, Integer>(): dynamic key=GUID
                                    // NEW metodo più moderno per trovare con chiave di attributi dinamici
                                    String actualGUID = newArea.Guid.ToString();
                                    if (actualGUID != null && actualGUID != "")
                                    {
                                        // Areas add keys to the same mapOPC_Entity as cameras and
                                        // zones, so the dictionary holds GUIDs of several entity
                                        // kinds side by side.
                                        if (!OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.ContainsKey(actualGUID))
                                        {
                                            OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Add(actualGUID, indexlistOPCEntity);
                                            OPC_LOG(enumImageLOG.Info, "OPC Server", String.Format("LoggedOn: [AREA]  Key added in HashMap[count:{0}]. Key:GUID[{1}], Value:IndexList[{2}]", OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Count, actualGUID, indexlistOPCEntity));
                                        }
                                        else
                                        {
                                            int valueMap = OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity[actualGUID];  // <--- VALORE
                                            try
                                            {
                                                int findlogicalId = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].logicalId; // <--- VALORE
                                                String findGUID = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].guid.ToString();
                                                OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: WARNING [{0}] Key is already added in the Has-Map. In the memory the Key:GUID[{1}] is linked to entity: index[{2}] logicalId[{3}] GUID [{4}], but the current entity has logicalId[{5}]", newArea.EntityType, actualGUID, valueMap, findlogicalId, findGUID, newArea.LogicalId));
                                            }
                                            catch (Exception e_map_OPC_Entity)
                                            {
                                                OPC_LOG(enumImageLOG.Error, "OPC Server", String.Format("LoggedOn: Error [{0}] Key is already added Key:GUID[{1}] but is linked to other entity: {2}", newArea.EntityType, actualGUID, e_map_OPC_Entity.Message));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: [AREA] GUID empty..."));
                                    }
                                    #endregion
                                }
                                #endregion

                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) AREA ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newArea.LogicalId, newArea.Name, newArea.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. LogicalId[{2}] not valid. Type[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newArea.EntityType, newArea.LogicalId, newArea.Guid, newArea.Name));
                                #endregion
                            }
                            break;
                        #endregion


                        #region Add Macro : EntityType.Macro     | OPC_Entity
                        // Macro follows the camera pattern with one difference: its OPC_Entity is
                        // built without the XML alarm list.
                        case EntityType.Macro:
                            Macro newMacro = _sdk.GetEntity((System.Guid)dataRow[0]) as Macro; //GUID ENTITY

                            // check if entity in the xml is empty, because the in Security Center is not empty valid id entity (in this case it is a bug/issue of security center)
                            if (newMacro.LogicalId >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listMacro.Add(newMacro);

                                #region Add OPC_Entity | check XML if exist xml
                                bool is_Add_XMLEntity = false;
                                for (int n = 0; n < OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count; n++)
                                {
                                    // trovo il rispettivo con lo stesso logicalId
                                    if (OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].logicalId == newMacro.LogicalId && OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n].entityType == newMacro.EntityType)
                                    {
                                        OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[n] = new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newMacro, null);  // <<-- Alarm = null!
                                        is_Add_XMLEntity = true;
                                        break;
                                    }
                                }
                                if (is_Add_XMLEntity == false)
                                {
                                    // Appended macros, like the others, use Count - 1 as the value
                                    // stored under their GUID key.
                                    OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Add(new OPC_Entity(this, OPCInterface.listSUBSYSTEM[indexSubSystem].intDefault_Value_TAG, newMacro, null));  // <<-- Alarm = null!
                                    int indexlistOPCEntity = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count - 1;

                                    #region Create HashMap<String, Integer>(): dynamic key=GUID
                                    // NEW metodo più moderno per trovare con chiave di attributi dinamici
                                    String actualGUID = newMacro.Guid.ToString();
                                    if (actualGUID != null && actualGUID != "")
                                    {
                                        // Macro keys share mapOPC_Entity with cameras, zones and
                                        // areas, and pass through the same check against existing
                                        // keys.
                                        if (!OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.ContainsKey(actualGUID))
                                        {
                                            OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Add(actualGUID, indexlistOPCEntity);
                                            OPC_LOG(enumImageLOG.Info, "OPC Server", String.Format("LoggedOn: [MACRO]  Key added in HashMap[count:{0}]. Key:GUID[{1}], Value:IndexList[{2}]", OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity.Count, actualGUID, indexlistOPCEntity));
                                        }
                                        else
                                        {
                                            int valueMap = OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_Entity[actualGUID];  // <--- VALORE
                                            try
                                            {
                                                int findlogicalId = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].logicalId; // <--- VALORE
                                                String findGUID = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[valueMap].guid.ToString();
                                                OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: WARNING [{0}] Key is already added in the Has-Map. In the memory the Key:GUID[{1}] is linked to entity: index[{2}] logicalId[{3}] GUID [{4}], but the current entity has logicalId[{5}]", newMacro.EntityType, actualGUID, valueMap, findlogicalId, findGUID, newMacro.LogicalId));
                                            }
                                            catch (Exception e_map_OPC_Entity)
                                            {
                                                OPC_LOG(enumImageLOG.Error, "OPC Server", String.Format("LoggedOn: Error [{0}] Key is already added Key:GUID[{1}] but is linked to other entity: {2}", newMacro.EntityType, actualGUID, e_map_OPC_Entity.Message));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        OPC_LOG(enumImageLOG.Attention, "OPC Server", String.Format("LoggedOn: [MACRO] Key empty..."));
                                    }
                                    #endregion
                                }
                                #endregion

                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) MACRO ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newMacro.LogicalId, newMacro.Name, newMacro.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. LogicalId[{2}] not valid. Type[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newMacro.EntityType, newMacro.LogicalId, newMacro.Guid, newMacro.Name));
                                #endregion
                            }
                            break;
                        #endregion


                        #region Add Alarm : EntityType.Alarm     | OPC_Entity | OPC_MonitorAlarmedCamera
                        // Alarms create no OPC_Entity. They only make sure XMLInterface holds an
                        // XML_Alarm entry for their GUID, besides being kept in listAlarm.
                        case EntityType.Alarm:
                            Alarm newAlarm = _sdk.GetEntity((System.Guid)dataRow[0]) as Alarm; //GUID ENTITY

                            // check if entity in the xml is empty, because the in Security Center is not empty valid id entity (in this case it is a bug/issue of security center)
                            if (newAlarm.LogicalId >= 0)
                            {
                                OPCInterface.listSUBSYSTEM[indexSubSystem].listAlarm.Add(newAlarm);

                                #region Add XML Alarm
                                // is_Add_XMLAlarm becomes true when the XML list already has an
                                // entry for this alarm's GUID.
                                bool is_Add_XMLAlarm = false;
                                // Existing XML alarms are matched by comparing
                                // newAlarm.Guid.ToString() with alarmGUID. The stored text must
                                // use the same format, or every alarm will look new.
                                for (int n = 0; n < XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm.Count; n++)
                                {
                                    // trovo il rispettivo con lo stesso guid
                                    if (newAlarm.Guid.ToString() == XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm[n].alarmGUID)
                                    {
                                        is_Add_XMLAlarm = true;
                                        break;
                                    }
                                }
                                // Only missing alarms get a new XML_Alarm built from the GUID
                                // string alone. Existing entries stay as they are, so a second
                                // logon adds no duplicate for an alarm already listed.
                                if (is_Add_XMLAlarm == false)
                                {
                                    // creo una nuova XML Alarm perchè non esiste
                                    XMLInterface.listSUBSYSTEM[indexSubSystem].listXML_Alarm.Add(new XML_Alarm(newAlarm.Guid.ToString()));
                                    // This Info line is logged for each newly added alarm,
                                    // independent of LOGdetail.
                                    OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) Add new Alarm [{2} - {3}] Important link alarm with an entity!", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newAlarm.Name, newAlarm.Guid));
                                }
                                #endregion

                                if (LOGdetail == enumLOGdetail.High) OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) ALARM ID[{2}][{3}] GUID[{4}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newAlarm.LogicalId, newAlarm.Name, newAlarm.Guid));
                            }
                            else
                            {
                                #region Not valid ID: Event Log
                                OPC_LOG(enumImageLOG.Attention, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}) This entity is not added. Type[{2}] not valid. LogicalId[{3}] GUID[{4}] Name[{5}]", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription, newAlarm.EntityType, newAlarm.LogicalId, newAlarm.Guid, newAlarm.Name));
                                #endregion
                            }
                            break;
                            #endregion
                    }
                }

                // Marks the end of the row loop. Rejected rows are only logged one by one and are
                // not counted.
                OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}). Read all entity configuren in the system. Completed!", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription));

            }
            else
            {
                OPC_LOG(enumImageLOG.Error, "SecurityCenter", String.Format("LoggedOn: SUBSYSTEM({0} {1}). Entity configuration query failed.", indexSubSystem + 1, OPCInterface.listSUBSYSTEM[indexSubSystem].strDescription));
                // Logging off ends the SDK session. The return that follows keeps the remaining
                // steps from running on an empty or partial model.
                _sdk.LogOff();
                return;
            }
            #endregion

            #region SecurityCenter_ConnectionState  |  CHANGE STATE
            // Index 0 here is the same subsystem as indexSubSystem. SecurityCenter_ConnectionState
            // runs only when the state is not already Connected, so a logon in an already
            // connected state makes no transition and writes no log line.
            if (OPCInterface.listSUBSYSTEM[0].ConnectionState != SUBSYSTEMConnectionState.Connected)
            {
                // The log line is written before the call, so it still shows the old state, moving
                // from its current value to Connected.
                OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("SUBSYSTEM [{0}]: Connection State change from {1} to {2}.", OPCInterface.listSUBSYSTEM[0].strDescription, OPCInterface.listSUBSYSTEM[0].ConnectionState, SUBSYSTEMConnectionState.Connected));
                SecurityCenter_ConnectionState(indexSubSystem);
            }
            #endregion


            //Set Default Camera Alarmed
            Guid guidDefaultCameraAlarmed = new Guid();
            #region Get GUID DEFAULT_CAMERA_ALARMED
            try
            {
                // The lookup runs only for a positive logical id. For 0 or a negative value,
                // guidDefaultCameraAlarmed keeps its default-constructed value.
                if (OPCInterface.objSettings.logicalIdCameraDefaultMonitorAlarmed > 0)
                {
                    
                    // The configured logical id is cast to int and resolved as a camera. Any
                    // exception in the lookup or in reading cam.Guid goes to the catch, and the
                    // guid keeps its default.
                    Entity cam = _sdk.GetEntity(EntityType.Camera, (int)OPCInterface.objSettings.logicalIdCameraDefaultMonitorAlarmed); //GUID ENTITY
                    guidDefaultCameraAlarmed = cam.Guid;
                    OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("Default Camera Alarmed: [{0}] {1}", cam.LogicalId, cam.Name));
                }
                else
                {
                    OPC_LOG(enumImageLOG.Info, "SecurityCenter", String.Format("Default Camera Alarmed: empty, logical id [0]"));
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged and does not stop the handler, so the monitors below
                // still receive whatever guid was set.
                OPC_LOG(enumImageLOG.Error, "SecurityCenter", String.Format("Get guid default camera alamered {0}", ex.Message));
            }
            #endregion

            //Set Monitor Alarmed
            foreach (System.Collections.Generic.KeyValuePair<int, OPC_MonitorAlarmedCamera> pair in OPCInterface.listSUBSYSTEM[indexSubSystem].mapOPC_MonitorAlarmedCamera)
            {
                // Each alarmed-monitor entry of this subsystem gets the SDK instance and the same
                // default camera guid. This happens after the entity load and the connection state
                // step.
                pair.Value.setDefaultAlarmMonitor(_sdk, guidDefaultCameraAlarmed);
            }

            #region Workers

            #region Save XML
            // saveXML runs after the row loop, by which point any XML_Alarm entries added during
            // this logon are in XMLInterface.
            XMLInterface.saveXML();
            #endregion

            #region clear & create listObjectclass
            // listObjectsEntity is cleared first so it mirrors listOPC_Entity exactly, one
            // ObjectClass per entry, instead of growing across logons.
            XMLInterface.listObjectsEntity.Clear();
            // p walks listOPC_Entity from 0, so listObjectsEntity[p] describes listOPC_Entity[p]
            // in the same order.
            for (int p = 0; p < OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity.Count; p++)
            {
                String name = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[p].name;
                // The entity type is written as the text of its numeric enum value, through the
                // int cast, not as its name.
                String type = ((int)OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[p].entityType).ToString();
                String logicalid = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[p].logicalId.ToString();
                String guid = OPCInterface.listSUBSYSTEM[indexSubSystem].listOPC_Entity[p].guid.ToString();
                XMLInterface.listObjectsEntity.Add(new ObjectClass(name, type, logicalid, guid));
            }
            // The object list is saved only once it has been completely rebuilt from
            // listOPC_Entity.
            XMLInterface.saveListObject();
            #endregion

            #region Delete - Maker - Update TAGs - OPC
            // The tags are rebuilt after the entity load and both saves: the existing ones are
            // deleted, then created again from the model, then updated with the configuration
            // loaded from the SDK.
            OPC_Tags_Delete();
            OPC_Tags_Maker(true, true);
            //Update TAG with configuration entity loaded from sdk
            OPC_Tags_Update(true);
            #endregion
            #endregion
        }
        #endregion

        #endregion
    }
}
