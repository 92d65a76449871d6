/*
 * Turns a list of cameras and video units into per-role delete actions, asking the user at most
 * once per kind of archive whether recorded media should be deleted too. DeleteCamera first loads
 * the video units and their devices in two batched queries, then walks the entities, gathers
 * camera ids, asks for confirmation, appends actions through AddAction and removes each entity
 * from the entity manager. The answers are kept in two fields and shared by every later entity and
 * every later call until Reset clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Utility class that delete video unit and cameras from server database
    /// </summary>
    public sealed class VideoUnitAndCameraDeleter
    {
        /// <summary>
        /// Unset means the question for that kind of archive has not yet been asked. Cancel stops
        /// DeleteCamera and persists until Reset or until a non-archive pass overwrites it.
        /// </summary>
        enum UserChoice
        {
            Unset,
            Yes,
            No,
            Cancel,
        }

        #region Fields

        /// <summary>
        /// Ghost cameras and ordinary cameras each have their own stored answer, so each question
        /// is asked at most once between Reset calls.
        /// </summary>
        private UserChoice m_userWantToDeleteGhostArchives = UserChoice.Unset;
        private UserChoice m_userWantToDeleteVideoArchives = UserChoice.Unset;

        #endregion

        #region Properties

        private IDatastoreProxy Proxy { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoUnitAndCameraDeleter"/> class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        public VideoUnitAndCameraDeleter(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Deletes the camera.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="deleteEntitiesActions">The delete entities actions.</param>
        /// <param name="validateIsVideoEncoderUnit">if set to <c>true</c> [validate is video encoder unit].</param>
        public void DeleteCamera(IList<IBOEntity> entities, ref List<DeleteEntitiesAction> deleteEntitiesActions, bool validateIsVideoEncoderUnit)
        {
            // With no proxy the call does nothing and the action list is left unchanged.
            if (Proxy != null)
            {
                // Preload video units.
                var entityGuidQuery = new EntityGuidQuery();
                foreach (var entit in entities)
                {
                    if (entit.Type == EntityType.VideoUnit)
                    {
                        // Only video units are queried here, with their members, so that their
                        // device lists are available to the next pass.
                        entityGuidQuery.AddQuery(entit.EntityGuid, entit.Type, ValidFlags.IncMembers);

                    }
                }
                if (entityGuidQuery.QueryData.Count > 0)
                {
                    Proxy.EntityManager.EntityQuery(entityGuidQuery);
                }

                // Preload IP Cameras.
                entityGuidQuery = new EntityGuidQuery();
                // This second pass depends on the first: it reads Devices from the units and
                // batches one query for all of them.
                foreach (var entit in entities)
                {
                    var videoUnitBusinessObject = entit as IBOVideoUnit;
                    if (null != videoUnitBusinessObject)
                    {
                        foreach (var deviceGuid in videoUnitBusinessObject.Devices)
                        {
                            var device = Proxy.EntityManager.GetEntity<IBODevice>(deviceGuid);
                            if (null != device)
                            {
                                entityGuidQuery.AddQuery(device.EntityGuid, device.Type, ValidFlags.IncActivities | ValidFlags.IncPrivilege);
                            }
                        }
                    }
                }
                // A query is skipped when nothing was added, as when the list holds only cameras.
                if (entityGuidQuery.QueryData.Count > 0)
                {
                    Proxy.EntityManager.EntityQuery(entityGuidQuery);
                }

                // Do the real process after preloading.
                foreach (var entity in entities)
                {
                    var id = entity.EntityGuid;
                    var entityIdsList = new List<Guid>();
                    // Roles and applications are read from the entity itself. Any IP cameras found
                    // below are added to these same lists.
                    var ownerRole = entity.Owners.Roles;
                    var ownerApplications = entity.Owners.Applications;
                    
                    var isGhostCamera = false;
                    var cameraBusinessObject = entity as IBOCamera;
                    if (null != cameraBusinessObject)
                    {
                        // Only cameras add their own id. A video unit contributes ids only through
                        // its network children below, and without validation it is removed but
                        // gets no delete action.
                        entityIdsList.Add(id);
                        isGhostCamera = cameraBusinessObject.IsGhostCamera;
                    }

                    // target video archives of non IP camera only if validateIsVideoEncoderUnit == true
                    // (which means this method is called by the server wizard from deleting a video server with its video units)
                    bool deleteVideoArchives = true;
                    // In this mode archives are deleted only if at least one network child
                    // resolves to a camera. A unit with none sets both answers to No.
                    if (validateIsVideoEncoderUnit)
                    {
                        deleteVideoArchives = false;
                        // get the guids of IP cameras attached to the video-unit
                        var videoUnitBusinessObject = Proxy.EntityManager.GetEntity<IBOVideoUnit>(entity.EntityGuid);
                        if (null != videoUnitBusinessObject)
                        {
                            foreach (var ipCameraId in videoUnitBusinessObject.NetworkChildren)
                            {
                                var container = Proxy.EntityManager.GetEntity<IBOCamera>(ipCameraId);
                                if (null != container)
                                {
                                    deleteVideoArchives = true; // IP camera found, delete media and index
                                    entityIdsList.Add(container.EntityGuid);
                                    ownerRole.AddRange(container.Owners.Roles);
                                    ownerApplications.AddRange(container.Owners.Applications);
                                }
                            }
                        }
                    }

                    // Confirm embedded media and archives deletion.
                    if (deleteVideoArchives)
                    {
                        // Ghost cameras skip this question and are asked the ghost-archive one
                        // below.
                        if (!isGhostCamera && m_userWantToDeleteVideoArchives == UserChoice.Unset)
                        {
                            // Ask confirmation for the video archives.
                            var result = EmoMessageBox.Show(TLanguage.GetString(7507), // "You are about to delete the Archive. Are you sure you want to proceed?"
                                String.Empty,
                                TLanguage.GetString(303), // "Yes, delete all..."
                                TLanguage.GetString(18), // Cancel
                                TLanguage.GetString(305), // "No, delete only..."
                                EmoMessageBoxImage.Exclamation);

                            // The first button stores Cancel and returns at once. Actions already
                            // appended for earlier entities stay in the list, and those entities
                            // have already been removed.
                            if (result.Input == EmoMessageBoxInput.FirstButton)
                            {
                                m_userWantToDeleteVideoArchives = UserChoice.Cancel;
                                return;
                            }
                            else if (result.Input == EmoMessageBoxInput.SecondButton)
                            {
                                // The second button means media is deleted for this and every
                                // later non-ghost camera until Reset.
                                m_userWantToDeleteVideoArchives = UserChoice.Yes;
                            }
                            else
                            {
                                // Any other input, including closing the box, is taken as No.
                                m_userWantToDeleteVideoArchives = UserChoice.No;
                            }
                        }

                        if (isGhostCamera && m_userWantToDeleteGhostArchives == UserChoice.Unset)
                        {
                            // Ask confirmation for the ghost archives.
                            var result = EmoMessageBox.Show(TLanguage.GetString(9585), // "You are about to delete the Ghost Archive. Are you sure you want to proceed?"
                                String.Empty,
                                TLanguage.GetString(303), // "Yes, delete all..."
                                TLanguage.GetString(18), // Cancel
                                TLanguage.GetString(305), // "No, delete only..."
                                EmoMessageBoxImage.Exclamation);

                            if (result.Input == EmoMessageBoxInput.FirstButton)
                            {
                                m_userWantToDeleteGhostArchives = UserChoice.Cancel;
                                return;
                            }
                            else if (result.Input == EmoMessageBoxInput.SecondButton)
                            {
                                m_userWantToDeleteGhostArchives = UserChoice.Yes;
                            }
                            else
                            {
                                m_userWantToDeleteGhostArchives = UserChoice.No;
                            }
                        }
                    }
                    else
                    {
                        // Overwrites any stored answer, Cancel included, so a later camera that
                        // does need archive deletion will not be asked again before Reset.
                        m_userWantToDeleteVideoArchives = UserChoice.No;
                        m_userWantToDeleteGhostArchives = UserChoice.No;
                    }

                    // Stops the process.
                    if (m_userWantToDeleteVideoArchives == UserChoice.Cancel || m_userWantToDeleteGhostArchives == UserChoice.Cancel)
                    {
                        // Reached when a Cancel stored earlier is still in place, so nothing more
                        // is processed in this call or later ones.
                        return;
                    }

                    // Example: a ghost camera while the ghost answer is Yes and the video answer
                    // is No gives deleteMedia true. The flag applies to every id in this entity's
                    // list.
                    var deleteMedia = isGhostCamera ? m_userWantToDeleteGhostArchives == UserChoice.Yes : m_userWantToDeleteVideoArchives == UserChoice.Yes;
                    foreach (var entityId in entityIdsList)
                    {
                        // Distinct avoids two entries for the same role when a unit and its IP
                        // camera share an owner. Example: ids A and B with roles R1 and R2 give
                        // two actions, each receiving entries for A and B.
                        foreach (var roleId in ownerRole.Distinct())
                        {
                            var deleteEntitiesActionObject = AddAction(entityId, roleId, ownerApplications, ref deleteEntitiesActions);
                            deleteEntitiesActionObject.Entities.Add(new DeleteEntitiesAction.DeleteEntity(entityId, EntityType.Camera, deleteMedia));
                        }
                    }

                    // remove all entities
                    // cameras tree node are handled elsewhere
                    Proxy.EntityManager.RemoveEntity(entity.EntityGuid);
                }
            }
        }

        /// <summary>
        /// Reset the delete archive data in case the user did enter the delete video unit process twice
        /// </summary>
        public void Reset()
        {
            // Needed before processing a new batch, otherwise the answers stored in the earlier
            // batch are reused silently.
            m_userWantToDeleteVideoArchives = UserChoice.Unset;
            m_userWantToDeleteGhostArchives = UserChoice.Unset;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Keeps one action per role, found by ExternalSystem. Recipient and destination
        /// applications come from the first entity that created the action. Later entities only
        /// append DeleteEntity items to it.
        /// </summary>
        private DeleteEntitiesAction AddAction(Guid entityId, Guid roleId, List<Guid> applications, ref List<DeleteEntitiesAction> deleteEntitiesActions)
        {
            var action = deleteEntitiesActions.FirstOrDefault(a => a.ExternalSystem == roleId);
            if (action == null)
            {
                RoutableAction generalAction = ActionBuilder.Build(ActionType.DeleteEntities);
                generalAction.Recipient = entityId;
                generalAction.ExternalSystem = roleId;
                // Destination applications are deduplicated once, at creation. Applications of
                // later entities with the same role are not merged in.
                generalAction.DestinationApplications.AddRange(applications.Distinct());
                // Stamps the new action with the proxy's application and current user before it is
                // added to the shared list.
                InitializeManualAction(ref generalAction, Proxy.ApplicationGuid, Proxy.CurrentUserGuid);
                action = generalAction as DeleteEntitiesAction;

                deleteEntitiesActions.Add(action);
            }

            return action;

        }

        /// <summary>
        /// Attaches a manually triggered source event recording the application, the user and the
        /// current UTC time.
        /// </summary>
        private void InitializeManualAction(ref RoutableAction action, Guid guidApp, Guid guidUser)
        {
            Event sourceEvent = EventBuilder.Build(EventType.ManuallyTriggeredEvent, true);
            sourceEvent.SourceApplication = guidApp;
            sourceEvent.SourceEntity = guidUser;
            sourceEvent.Timestamp = DateTime.UtcNow;
            action.SourceEvent = sourceEvent;
            // Every action built here gets the same schedule, whatever the entity.
            action.Schedule = Guids.AlwaysSchedule;

            // Actions not handled by the server are marked as handled by the client. A
            // server-handled action keeps its HandledByClient value.
            if (!action.HandleByServer)
            {
                action.HandledByClient = true;
            }
        }
        #endregion

    }
}
