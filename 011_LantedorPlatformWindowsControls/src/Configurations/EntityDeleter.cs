/*
 * Deletes configuration entities chosen in the UI and commits the deletion to the datastore.
 * CanDeleteEntities decides whether a selection allows a delete command. The public DeleteEntities
 * overloads turn a selection into whole-entity deletions plus parent-child link removals and pass
 * both to the private DeleteEntities(IList<Guid>, List<EntityRelationship>). That method runs
 * per-entity checks and confirmation prompts, removes entities through the proxy's entity manager
 * grouped by type, posts routable actions, then starts an asynchronous datastore update while a
 * modal waiting dialog blocks. OnProxyEntityUpdateCompleted ends that dialog or rolls back and
 * reports the error. Initialize must run first to set Workspace and Proxy and to subscribe to
 * LoggedOff, which Dispose undoes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Lantedor.Windows.Controls;
using Define = Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.Platform.Windows.Controls.Configurations
{
    /// <summary>
    /// Class that handles the deletion of configuration entities.
    /// </summary>
    public class EntityDeleter : DispatcherObject, IDisposable
    {
        #region Variables

        /// <summary>
        /// Created in Initialize and handed the proxy; camera and video encoder unit deletions go
        /// through it. While it is null (before Initialize), those deletions add no actions.
        /// </summary>
        private VideoUnitAndCameraDeleter m_videoUnitAndCameraDeleter;
        /// <summary>
        /// Makes the role-deletion question appear at most once per batch. It is set before the
        /// user answers, and InitializeDeleteMessages clears it.
        /// </summary>
        private bool m_isUserAlreadyAdvisedAboutLongRunningExternalSystemDeletion;
        /// <summary>
        /// Set only after a non-administrator agrees to the partition question, so later partitions
        /// in the same batch are not asked about again.
        /// </summary>
        private bool m_isPartitionMessageDisplayed;
        /// <summary>
        /// Set only after an administrator agrees to delete a partition that has children; it
        /// suppresses the same question for later partitions in the batch.
        /// </summary>
        private bool m_isPartitionChildrenMessageDisplayed;
        /// <summary>
        /// Modal dialog shown while BeginUpdateDS runs. The completion callback and the log-off
        /// handler end it through DialogResult and IsWaiting.
        /// </summary>
        private EmoWaitingDlg m_waitingDlg;

        #endregion

        #region Properties

        /// <summary>
        /// Returns true if entities are currently being deleted from the database.
        /// </summary>
        public bool IsDeleting { get; private set; }

        #endregion

        #region Private Data


        /// <summary>
        /// Taken from the workspace in Initialize and null until then; every datastore, event and
        /// login call in this class goes through it.
        /// </summary>
        private Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get; set;
        }

        /// <summary>
        /// Set together with Proxy in Initialize. Privileges, relation managers and the owner
        /// window for the waiting dialog come from it.
        /// </summary>
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace
        {
            get; set;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the operation to delete entities has finished.
        /// </summary>
        public EventHandler<DeleteCompletedEventArgs> DeleteCompleted;

        /// <summary>
        /// Event raised if the proxy generates an error when attempting to update an entity.
        /// </summary>
        public EventHandler ProxyEntityUpdateFailed;

        #endregion

        #region Methods

        /// <summary>
        /// Releases resources prior to the garbage collector calling the finalizer of the object.
        /// </summary>
        public void Dispose()
        {
            // Only detaches the LoggedOff handler; Proxy and Workspace stay set.
            UnsubscribeProxy();
        }

        /// <summary>
        /// This event is raised when the proxy completes the update operation for the entity that
        /// was deleted by the user.
        /// This fires both in the case the operation is successful or not.
        /// </summary>
        private void OnProxyEntityUpdateCompleted(IAsyncResult asyncResult)
        {
            // Completes the asynchronous update started by BeginUpdateDS in the private
            // DeleteEntities, and gives the success flag and error details.
            var result = Proxy.EntityManager.EndUpdateDS(asyncResult);

            if (result.Success)
            {
                // A true DialogResult is what ShowDialog in the deleting method reports, so that
                // method can return true; the check skips a dialog that is missing or already
                // stopped waiting.
                if (m_waitingDlg != null
                    && m_waitingDlg.IsWaiting)
                {
                    m_waitingDlg.DialogResult = true;
                }
            }
            else
            {
                var errMsg = new StringBuilder();
                // Rollback discards the local changes that the failed update carried, before the
                // error text is built from the entities still known locally.
                Proxy.EntityManager.Rollback();

                if (result.Error != null)
                {
                    // The dependency list stays null unless the error is of the
                    // SEE_LIST_OF_DELETED_DEPENDENCIES type and the failing entity is known
                    // locally.
                    List<Guid> dependencies = null;
                    var localEntity = Proxy.EntityManager.GetEntity<TBOEntity>(result.Error.Guid);
                    if (localEntity != null &&
                        result.Error.ErrorType == Synergis.Common.Enumerations.ErrorType.SEE_LIST_OF_DELETED_DEPENDENCIES)
                    {
                        dependencies = localEntity.DeleteDependencies;
                        // GuidParam names one more blocking dependency; an empty Guid means there
                        // is none to add.
                        if (result.Error.GuidParam != Guid.Empty)
                        {
                            if (dependencies == null)
                            {
                                dependencies = new List<Guid>();
                            }
                            dependencies.Add(result.Error.GuidParam);
                        }
                    }

                    // Dependency form of the message: a header naming the entity, a second
                    // heading, then one tab-indented line per dependency. For example, two
                    // dependencies where only one resolves give one line with its delete display
                    // name and one line with string 708.
                    if (dependencies != null && dependencies.Count > 0)
                    {
                        errMsg.AppendFormat(TLanguage.GetString(867), localEntity.DeleteDisplayName);
                        errMsg.AppendFormat("\r\n\r\n{0}:\r\n\r\n", TLanguage.GetString(868));

                        foreach (var guid in dependencies)
                        {
                            var entity = Proxy.EntityManager.GetEntity<TBOEntity>(guid);
                            if (entity != null)
                            {
                                errMsg.AppendFormat("\t{0}\r\n", entity.DeleteDisplayName);
                            }
                            else
                            {
                                errMsg.AppendFormat("\t{0}\r\n", TLanguage.GetString(708));
                            }
                        }
                    }
                    else if (localEntity != null)
                    {
                        // Reached when no dependencies were listed. Roles and areas get string 973
                        // for the dependency error type and 867 otherwise; other types get 867
                        // followed by the error's own resource string on a new line.
                        switch (localEntity.Type)
                        {
                            case EntityType.Role:
                            case EntityType.Area:
                                if (result.Error.ErrorType == Synergis.Common.Enumerations.ErrorType.SEE_LIST_OF_DELETED_DEPENDENCIES)
                                {
                                    errMsg.AppendFormat(TLanguage.GetString(973), localEntity.DeleteDisplayName);
                                }
                                else
                                {
                                    errMsg.AppendFormat(TLanguage.GetString(867), localEntity.DeleteDisplayName);
                                }
                                break;
                            default:
                                errMsg.AppendFormat(TLanguage.GetString(867), localEntity.DeleteDisplayName);
                                errMsg.AppendFormat("\r\n{0}", TLanguage.GetString(result.Error.ResourceId));
                                break;
                        }
                    }
                    else
                    {
                        // With no local entity, the error's resource string is the whole message.
                        errMsg.Append(TLanguage.GetString(result.Error.ResourceId));
                    }

                    // Falls back to the exception message, or to the error's ToString when that is
                    // empty, so the warning never shows blank text.
                    if (errMsg.Length == 0)
                    {
                        errMsg.Append(string.IsNullOrEmpty(result.Error.ExceptionMessage) ? result.Error.ToString() : result.Error.ExceptionMessage);
                    }

                    EmoMessageBox.Show(errMsg.ToString(), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);
                }
                else
                {
                    // A failed result with no error object gets the generic string 1062.
                    EmoMessageBox.Show(TLanguage.GetString(1062), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);
                }

                // Raised after the warning box, which blocks until it is dismissed, so subscribers
                // react once the user has seen the message.
                if (ProxyEntityUpdateFailed != null)
                {
                    ProxyEntityUpdateFailed(this, new EventArgs());
                }
            }

            // Runs for both outcomes. On failure DialogResult was never set, so when the dialog
            // ends, GetValueOrDefault in the deleting method sees false.
            if (m_waitingDlg != null)
            {
                m_waitingDlg.IsWaiting = false;
            }
        }

        /// <summary>
        /// Dispatcher.BeginInvoke queues the close on the thread that owns this object, so the
        /// dialog is touched from its own thread whichever thread raises LoggedOff.
        /// </summary>
        private void OnProxyLogOff(object sender, LoggedOffEventArgs e)
        {
            Action closeEmoWaitingDlg = (() =>
            {
                if (m_waitingDlg != null)
                {
                    m_waitingDlg.IsWaiting = false;
                }
            });
            this.Dispatcher.BeginInvoke(closeEmoWaitingDlg);
        }

        /// <summary>
        /// Determines if a group of configuration entities can be deleted.
        /// </summary>
        public bool CanDeleteEntities(IList<EntityItem> entitiesToDelete, bool arePartitionsDisplayed)
        {
            // Counting stops at two, because the method only needs to know whether the count is
            // zero.
            int nbItemCanBeDeleted = 0;
            // Becomes true once any checked item grants Administer; together with the global
            // administrator flag, it decides whether the count matters at all.
            bool administerPrivilegesFound = false;
            bool globalAdminPrivilege = false;

            // A missing proxy or a logged-off session leaves every flag false, so the method
            // returns false.
            if (Proxy != null && Proxy.Login.IsLoggedOn)
            {
                globalAdminPrivilege = Proxy.IsAdministrator;

                if (entitiesToDelete == null)
                {
                    return false;
                }

                var guids = entitiesToDelete.Select(selectedItem => selectedItem.Guid).ToList();
                // One prefetch of parents and security for the whole selection, so the per-item
                // reads below use cached data.
                PrefetchHelper.PrefetchEntitiesStandard(Workspace.Proxy, guids, ValidFlags.Parents | ValidFlags.Security);
                // Each (parent, child) pair accepted as a link removal is stored here, so later
                // items for the same entity object do not count that parent again. Example: an
                // entity under three parents selected three times sees 3 parents, then 2, then 1,
                // and the third falls back to IsDeletable.
                var prefetchEntityRelation = new List<Tuple<IBOEntity, IBOEntity>>();

                foreach (EntityItem selectedItem in entitiesToDelete)
                {
                    // The session can end while the loop runs; if it does, the answer is false at
                    // once.
                    if (!Proxy.Login.IsLoggedOn)
                    {
                        return false;
                    }

                    // Null items and default system entities are skipped entirely, including the
                    // privilege check.
                    if (selectedItem != null && (!Guids.IsDefaultSystemGuid(selectedItem.Guid)))
                    {
                        // The privilege lookup is skipped once any Administer right is found or
                        // the user is a global administrator.
                        if (!globalAdminPrivilege && !administerPrivilegesFound)
                        {
                            administerPrivilegesFound = Workspace.Privileges.HasPrivilege(selectedItem.Guid, Synergis.Common.Enumerations.EntityAccessLevel.Administer);
                        }

                        var entity = selectedItem.Entity;
                        if (entity != null)
                        {
                            // Hierarchical entity types are counted by their hierarchical parents;
                            // all others by their plain parents. Except also drops duplicates.
                            var parent = Define.GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type)
                                ? entity.HierarchicalParents : entity.Parents;
                            int parentCountWithoutRemoveRelation = parent.Except(
                                prefetchEntityRelation.Where((relation) =>
                                relation.Item2 == entity).Select((relation) =>
                                    relation.Item1.EntityGuid)).Count();
                            int partitionsCount = entity.Partitions.Except(
                                prefetchEntityRelation.Where((relation) =>
                                relation.Item2 == entity).Select((relation) =>
                                    relation.Item1.EntityGuid)).Count();

                            var browserItem = selectedItem as BrowserItem;
                            bool isDeletable;

                            // An entity with several parents, or several partitions when
                            // partitions are shown, counts as deletable when its browser parent's
                            // relation manager can remove the link; otherwise IsDeletable decides.
                            if (browserItem != null && (parentCountWithoutRemoveRelation > 1 || (arePartitionsDisplayed && partitionsCount > 1)))
                            {
                                BrowserItem parentItem = browserItem.Parent;

                                if (parentItem != null)
                                {
                                    //If multiple parents, we skip the verification of an entity that can be deleted.
                                    // Then, we check if the relation can be deleted to go into the deletion process.
                                    var relationsManager = EntityRelation.GetManager(parentItem.Type,
                                        this.Workspace);
                                    if (relationsManager != null && relationsManager.SupportsRemove(parentItem.Entity, entity))
                                    {
                                        prefetchEntityRelation.Add(new Tuple<IBOEntity, IBOEntity>(parentItem.Entity, entity));
                                        isDeletable = true;
                                    }
                                    else
                                    {
                                        isDeletable = entity.IsDeletable;
                                    }
                                }
                                else
                                {
                                    isDeletable = entity.IsDeletable;
                                }
                            }
                            else
                            {
                                isDeletable = entity.IsDeletable;
                            }
                            // The current user's own entity never counts. Running applications and
                            // access points are ruled out just below.
                            if (isDeletable && (entity.EntityGuid != Proxy.CurrentUserGuid))
                            {
                                // Entity type specifics.
                                if ((entity.Type != EntityType.Application && entity.Type != EntityType.AccessPoint) || !entity.Running)
                                {
                                    // Map items count only for administrators.
                                    if (entity.Type == EntityType.MapItem && Proxy.IsAdministrator == false)
                                    {
                                        continue;
                                    }

                                    // LPR units of type Fuzori never count toward the result.
                                    if (entity.Type == EntityType.LprUnit)
                                    {
                                        var lprUnitEntity = (IBOLprUnit)entity;
                                        if (lprUnitEntity.LprUnitType == LprUnitType.Fuzori)
                                        {
                                            continue;
                                        }
                                    }

                                    // Custom entities count only when they have the
                                    // UserCreatedAtProvisioning capability.
                                    if (entity.Type == EntityType.CustomEntity)
                                    {
                                        var customEntity = (IBOCustomEntity)entity;
                                        if (!customEntity.HasCapabilities(CustomEntityTypeCapabilities.UserCreatedAtProvisioning))
                                        {
                                            continue;
                                        }
                                    }

                                    nbItemCanBeDeleted++;

                                    // A second deletable item cannot change the outcome, so the
                                    // loop stops here.
                                    if (nbItemCanBeDeleted > 1)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A nonzero count is not enough on its own; the user must be a global administrator or
            // hold Administer on a checked item.
            if (globalAdminPrivilege || administerPrivilegesFound)
            {
                return nbItemCanBeDeleted != 0;
            }

            return false;
        }

        /// <summary>
        /// Deletes a list of items from the database.
        /// </summary>
        /// <param name="items">The items to delete.</param>
        /// <param name="arePartitionsDisplayed">If cameras are displayed in their partition.</param>
        /// <returns>true if the entities were deleted, otherwise false.</returns>
        public bool DeleteEntities(IList<EntityItem> items, bool arePartitionsDisplayed)
        {
            // Without Initialize (no Workspace) or with no items, nothing is deleted and the
            // result is false. Proxy is set together with Workspace, so it is used unchecked
            // below.
            if (Workspace == null || items == null)
            {
                return false;
            }

            // Referenced entities and partitions are prefetched for the whole selection, ahead of
            // the per-item parent and partition counts.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, items.Select(p => p.Guid), ValidFlags.ReferencedEntities | ValidFlags.Partitions);

            var entityGuidsToDelete = new List<Guid>();
            var listRelation = new List<EntityRelationship>();
            // Master role of the current user, compared below so users cannot delete the role they
            // belong to.
            var currentUserRole = ((IBOEntity)Proxy.EntityManager.CurrentUser).Owners.MasterRole;

            // Clears the once-per-batch prompt flags, so a new selection gets every question
            // again.
            InitializeDeleteMessages();
            // The loop enumerates a snapshot, so changes to the caller's list while prompts are
            // open do not disturb it.
            var itemsCopy = new List<EntityItem>(items);

            foreach (EntityItem item in itemsCopy)
            {
                var entity = item.Entity;

                if (entity != null)
                {
                    var parent = Define.GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type)
                                ? entity.HierarchicalParents : entity.Parents;
                    // Same parent discount as in CanDeleteEntities, using the link removals
                    // already queued in listRelation for this entity object.
                    int parentCountWithoutRemoveRelation = parent.Except(
                        listRelation.Where((relation) =>
                                                relation.Child == entity).Select((relation) =>
                        relation.Parent.EntityGuid)).Count();
                    int partitionsCount = entity.Partitions.Except(
                        listRelation.Where((relation) =>
                                                relation.Child == entity).Select((relation) =>
                        relation.Parent.EntityGuid)).Count();

                    // A candidate is either deletable itself or removable as one link among
                    // several parents or partitions.
                    if (entity.IsDeletable || parentCountWithoutRemoveRelation > 1 || (arePartitionsDisplayed && partitionsCount > 1))
                    {
                        var app = entity as IBOApplication;
                        // Only a running IBOApplication is excluded here; other entity types pass.
                        if (app == null || !app.Running)
                        {
                            // Non-administrators skip map items silently, as in CanDeleteEntities.
                            if (entity.Type == EntityType.MapItem && Proxy.IsAdministrator == false)
                            {
                                continue;
                            }

                            // Items without Administer rights, or with a default system Guid, are
                            // skipped without any message.
                            if (Workspace.Privileges.HasPrivilege(item.Guid, Synergis.Common.Enumerations.EntityAccessLevel.Administer)
                            && (!Guids.IsDefaultSystemGuid(item.Guid)))
                            {
                                // The entity to delete is the current user's role
                                if (currentUserRole == entity.EntityGuid)
                                {
                                    // Deleting the user's own role is refused with a warning; the
                                    // rest of the batch continues.
                                    EmoMessageBox.Show(TLanguage.GetString(3471), entity.Name, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                                }
                                else
                                {
                                    var browserItem = item as BrowserItem;
                                    // For a multi-parent item: with no browser parent it is
                                    // skipped; with no relation manager the whole entity is
                                    // deleted; a manager that refuses the link skips it; otherwise
                                    // only the link to that parent is queued.
                                    if (browserItem != null && (parentCountWithoutRemoveRelation > 1 || (arePartitionsDisplayed && partitionsCount > 1)))
                                    {
                                        BrowserItem parentItem = browserItem.Parent;
                                        if (parentItem == null)
                                        {
                                            continue;
                                        }

                                        var relationManager = EntityRelation.GetManager(parentItem.Type, Workspace);

                                        if (relationManager == null)
                                        {
                                            entityGuidsToDelete.Add(item.Guid);
                                            continue;
                                        }
                                        else
                                        {
                                            if (!relationManager.SupportsRemove(parentItem.Entity, entity))
                                            {
                                                continue;
                                            }

                                            listRelation.Add(new EntityRelationship() { Child = entity, Parent = parentItem.Entity, ParentType = parentItem.Type });
                                            continue;
                                        }
                                    }

                                    // Plain items go on the whole-entity deletion list.
                                    entityGuidsToDelete.Add(item.Guid);
                                }
                            }
                        }
                    }
                }
            }

            // All checks, confirmations and the datastore update happen in the shared private
            // overload.
            return DeleteEntities(entityGuidsToDelete, listRelation);
        }

        /// <summary>
        /// Deletes a list of items from the database.
        /// </summary>
        /// <param name="entities">List of entity guids.</param>
        public bool DeleteEntities(IList<Guid> entities)
        {
            // No link removals are queued. Unlike the item-based overload, this path does not
            // reset the once-per-batch prompt flags.
            var listRelation = new List<EntityRelationship>();
            return DeleteEntities(entities, listRelation);
        }

        /// <summary>
        /// Initializes the entity deleter object.
        /// </summary>
        /// <param name="workspace">Workspace object.</param>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // A null workspace leaves the deleter as it was, so Proxy may remain null.
            if (workspace == null)
            {
                return;
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;
            m_videoUnitAndCameraDeleter = new VideoUnitAndCameraDeleter(Proxy);
            SubscribeProxy();
        }

        /// <summary>
        /// Determines if an item can be deleted.
        /// </summary>
        private bool CanDeleteEntity(IBOEntity entity)
        {
            // A false return makes the caller drop the whole batch, not only this entity.
            if (entity.Type == EntityType.Role)
            {
                var role = entity as IBORole;
                // A privacy protector role that still has cameras is refused with a warning naming
                // them; with no cameras it may be deleted.
                if (role != null && role.RoleType == Define.RoleGuids.PrivacyProtector)
                {
                    var cameraNames = GetMediaProcessorCameraNames(role);
                    if (cameraNames.Count == 0)
                    {
                        return true;
                    }

                    // The name list holds at most six entries, so six means more than five
                    // cameras. For example, six names become the first five plus "...".
                    if (cameraNames.Count >= 6)
                    {
                        cameraNames = cameraNames.Take(5).ToList();
                        cameraNames.Add("...");
                    }

                    EmoMessageBox.Show(TLanguage.GetString(268435979),
                        TLanguage.GetString(1450) + ":" + Environment.NewLine + "- " + cameraNames.StringJoin(Environment.NewLine + "- "),
                        TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                    return false;
                }
                else
                {
                    // Other roles get a single question per batch; answering with the first button
                    // cancels everything.
                    if (!this.m_isUserAlreadyAdvisedAboutLongRunningExternalSystemDeletion)
                    {
                        this.m_isUserAlreadyAdvisedAboutLongRunningExternalSystemDeletion = true;
                        var buttonTypeAnswered = WorkspaceMessageBox.Show(
                            TLanguage.GetString(3586),
                            string.Empty,
                            TLanguage.GetString(3381),
                            TLanguage.GetString(18), EmoMessageBoxImage.Question);

                        if (buttonTypeAnswered.Input == EmoMessageBoxInput.FirstButton)
                        {
                            return false;
                        }
                    }
                }
            }
            else if (entity.Type == EntityType.Partition)
            {
                // Non-administrators get one question per batch for partitions, and the flag is
                // set only when they go on.
                if (Proxy != null && !Proxy.IsAdministrator)
                {
                    if (!m_isPartitionMessageDisplayed)
                    {
                        var buttonTypeAnswered = EmoMessageBox.Show(
                         TLanguage.GetString(4803),
                         string.Empty,
                         TLanguage.GetString(3381),
                         TLanguage.GetString(18), EmoMessageBoxImage.Question);

                        if (buttonTypeAnswered.Input == EmoMessageBoxInput.FirstButton)
                        {
                            return false;
                        }

                        m_isPartitionMessageDisplayed = true;
                    }
                }
                else
                {
                    // Administrators are asked only about partitions with children. The Children
                    // data comes from the Subtrees and Children prefetch in the caller.
                    if (entity.Children != null && entity.Children.Count > 0 && !m_isPartitionChildrenMessageDisplayed)
                    {
                        var buttonTypeAnswered = EmoMessageBox.Show(
                            TLanguage.GetString(5409),
                            string.Empty,
                            TLanguage.GetString(3381),
                            TLanguage.GetString(18), EmoMessageBoxImage.Question);

                        if (buttonTypeAnswered.Input == EmoMessageBoxInput.FirstButton)
                        {
                            return false;
                        }

                        m_isPartitionChildrenMessageDisplayed = true;
                    }
                }
            }
            else if (entity.Type == EntityType.Server)
            {
                // A server still referenced by other entities is refused. Each reference is listed
                // by name, or by string 1745 when it is not loaded locally.
                var server = (IBOServer)entity;
                var serverReferences = server.GetServerReferences();
                if (serverReferences.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var r in serverReferences)
                    {
                        var refEntity = Proxy.EntityManager.GetEntity<IBOEntity>(r);
                        if (refEntity != null)
                        {
                            sb.AppendLine("- " + refEntity.Name);
                        }
                        else
                        {
                            sb.AppendLine("- " + TLanguage.GetString(1745));
                        }
                    }
                    EmoMessageBox.Show(TLanguage.GetString(6731), TLanguage.GetString(5113) + ":"
                        + Environment.NewLine + sb, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                    
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the stream children of a role into camera names, stopping at six so the caller
        /// can tell whether more than five exist.
        /// </summary>
        private List<string> GetMediaProcessorCameraNames(IBORole boRole)
        {
            var cameraNames = new List<string>();

            var streams = new List<IBOStream>();
            var streamGuids = new List<Guid>();
            foreach (var guid in boRole.Children)
            {
                // Empty Guids are skipped, and only children that load as stream entities are
                // kept.
                if (guid != Guid.Empty)
                {
                    var stream = Proxy.EntityManager.GetEntity<IBOEntity>(guid) as IBOStream;
                    if (stream != null && stream.Type == EntityType.Stream)
                    {
                        streamGuids.Add(guid);
                        streams.Add(stream);
                    }
                }
            }

            // One batched prefetch of stream configuration, so Camera can be read from each stream
            // without separate loads.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, streamGuids, EntityType.Stream, ValidFlags.Configuration);

            foreach (var stream in streams)
            {
                // Streams with no camera assigned add nothing.
                if (stream.Camera != Guid.Empty)
                {
                    var camera = Proxy.EntityManager.GetEntity<IBOCamera>(stream.Camera, EntityType.Camera, ValidFlags.ReferencedEntities);
                    if (camera != null)
                    {
                        cameraNames.Add(camera.Name);
                        if (cameraNames.Count >= 6)
                        {
                            break;
                        }
                    }
                }
            }

            return cameraNames;
        }

        /// <summary>
        /// Deletes a list of items from the database.
        /// </summary>
        /// <param name="entities">list of entities to delete.</param>
        private void DeleteEntities(IList<IBOEntity> entities)
        {
            // Only posts deletion actions for roles; it does not call RemoveEntity, and entities
            // of other types are ignored.
            foreach (IBOEntity entity in entities)
            {
                if (entity.Type == EntityType.Role)
                {
                    var role = entity as IBORole;
                    if (role != null)
                    {
                        // Some roles if not executed properly during the deletion, can stay in a state where 
                        // the IsBeingDeleted flag is stuck at true.
                        // In those cases, we bypass deletion notification as it would not be executed anyway
                        // because the action checks the flag internally
                        if (!role.IsBeingDeleted || role.RunningState == RunningState.NotRunning)
                        {
                            role.IsBeingDeleted = true;

                            // A role with no current server, or whose descriptor reports it cannot
                            // execute, gets its deletion action posted from here. With no
                            // descriptor, the role counts as executable.
                            bool defaultSoapService = role.CurrentServer == Guid.Empty;
                            if (!defaultSoapService)
                            {
                                var roleDescriptor = Lantedor.RoleManagement.RolesProvider.GetRoleDescriptor(role.RoleType, true);
                                if (roleDescriptor != null)
                                {
                                    defaultSoapService = !roleDescriptor.CanExecute;
                                }
                            }

                            if (defaultSoapService) // This role will never be executed by a Sentinel Server
                            {
                                // The action targets the role as both recipient and external
                                // system, and is sent in its own begin/add/end event transaction.
                                RoutableAction action = Lantedor.Synergis.Routables.Actions.ActionBuilder.Build(ActionType.ActionEntityDeleted);
                                action.Recipient = entity.EntityGuid;
                                action.ExternalSystem = entity.EntityGuid;
                                InitializeManualAction(ref action, this.Proxy.ApplicationGuid, this.Proxy.CurrentUserGuid);
                                int eventTranslId = Proxy.EventManager.BeginEventTransaction();
                                Proxy.EventManager.AddAction(eventTranslId, action);
                                Proxy.EventManager.EndEventTransaction(eventTranslId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the user cancels, when a check refuses an entity, or when nothing is
        /// selected. It returns false when no changes are pending or the waiting dialog does not
        /// end with true.
        /// </summary>
        private bool DeleteEntities(IList<Guid> entities, List<EntityRelationship> entityRelationsToDelete)
        {
            // Referenced entities and partitions are loaded for every Guid before the entities are
            // read and grouped below.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, entities, ValidFlags.ReferencedEntities | ValidFlags.Partitions);

            var entityDictionary = new Dictionary<EntityType, IList<IBOEntity>>();
            var entitiesAlreadyRemoved = new List<Guid>();

            //classify entities by entity type
            foreach (Guid entityGuid in entities)
            {
                // Guids that do not resolve to a local entity are dropped silently and never
                // reported as removed.
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);

                if (entity != null)
                {
                    IList<IBOEntity> entitiesOfType;

                    if (!entityDictionary.TryGetValue(entity.Type, out entitiesOfType))
                    {
                        entitiesOfType = new List<IBOEntity>();
                        entityDictionary.Add(entity.Type, entitiesOfType);
                    }

                    entitiesOfType.Add(entity);
                }
            }

            if (entityDictionary.ContainsKey(EntityType.Partition))
            {
                // Partition subtrees and children are loaded because CanDeleteEntity checks
                // Children for administrators.
                PrefetchHelper.PrefetchEntitiesStandard(Proxy, entityDictionary[EntityType.Partition].Select(e => e.EntityGuid), EntityType.Partition, ValidFlags.Subtrees | ValidFlags.Children);
            }


            foreach (IList<IBOEntity> value in entityDictionary.Values)
            {

                foreach (var entity in value)
                {
                    // The first refusal ends the whole operation with nothing removed; any prompts
                    // already answered stay answered.
                    if (!CanDeleteEntity(entity))
                    {
                        return true;
                    }
                }
            }

            // An empty selection with no link removals needs no confirmation.
            if (entityDictionary.Count == 0 && entityRelationsToDelete.Count == 0)
            {
                return true;
            }

            // build confirmation string

            string strConfirmation = string.Empty;
            var guidsToDelete = new List<Guid>();

            foreach (IList<IBOEntity> entityCollection in entityDictionary.Values)
            {
                foreach (IBOEntity entity in entityCollection)
                {
                    guidsToDelete.Add(entity.EntityGuid);
                }
            }

            // Any role in the batch selects the fixed string 1504, whatever the count.
            if (entityDictionary.ContainsKey(EntityType.Role))
            {
                strConfirmation = TLanguage.GetString(1504);
            }
            else
            {
                // Entities and link-removal children are counted once each. For example, deleting
                // A and B and unlinking C and A gives {A, B, C}, so string 198 is formatted with
                // 3.
                int entityCount = guidsToDelete.Union(entityRelationsToDelete.Select(p => p.Child.EntityGuid).ToList()).Distinct().Count();
                if (entityCount > 1)
                {
                    strConfirmation = string.Format(TLanguage.GetString(198), entityCount);
                }
                else if (entityCount == 1)
                {
                    // With exactly one target, it is the single deleted entity when one type group
                    // exists, otherwise the child of the first link removal.
                    var entity = entityDictionary.Count == 1 ? Proxy.EntityManager.GetEntity<IBOEntity>(guidsToDelete.FirstOrDefault()) : entityRelationsToDelete[0].Child;
                    strConfirmation = string.Format(TLanguage.GetString(3476), entity.Name);
                }
            }

            // prompt the user for confirmation
            var buttonTypeAnswered = WorkspaceMessageBox.Show(strConfirmation,
                string.Empty,
                TLanguage.GetString(3479),
                TLanguage.GetString(18), EmoMessageBoxImage.Question);
            // A first-button answer cancels before anything is changed.
            if (buttonTypeAnswered.Input == EmoMessageBoxInput.FirstButton)
            {
                return true;
            }

            // If the session ended during the prompt, nothing is changed.
            if (!Proxy.Login.IsLoggedOn)
            {
                return true;
            }

            // Only the first shared entity triggers the extra question; once the user goes on, the
            // others are not asked about.
            foreach (Guid id in guidsToDelete)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(id);

                if (entity != null && entity.Shared)
                {
                    // The current entity is shared on multiple roles.

                    buttonTypeAnswered = EmoMessageBox.Show(
                    TLanguage.GetString(7819),
                    string.Empty,
                    TLanguage.GetString(3381),
                    TLanguage.GetString(18), EmoMessageBoxImage.Question);

                    if (buttonTypeAnswered.Input == EmoMessageBoxInput.FirstButton)
                    {
                        return true;
                    }

                    break;
                }
            }

            // Children are prefetched once per parent, so each RemoveChild below works on loaded
            // data.
            foreach (var entityRelationGroup in entityRelationsToDelete.GroupBy(rel => rel.Parent))
            {
                EntityRelation.Prefetch(entityRelationGroup.Select(r => r.Child), entityRelationGroup.Key, Workspace);
            }

            // Links reach this list only after GetManager returned a manager that supports
            // removal, so the manager is used without a null check.
            foreach (EntityRelationship entityRelation in entityRelationsToDelete)
            {
                var relationManager = EntityRelation.GetManager(entityRelation.ParentType, Workspace);
                relationManager.RemoveChild(entityRelation.Parent, entityRelation.Child);
            }

            // Filled by the camera and video encoder deleter, and sent as event transactions after
            // all removals.
            var deleteMediaDriverActions = new List<DeleteEntitiesAction>();
            foreach (var pair in entityDictionary)
            {
                EntityType entityType = pair.Key;

                switch (entityType)
                {
                    // Running applications are left in place and are not listed as removed.
                    case EntityType.Application:
                        {
                            foreach (IBOEntity entity in pair.Value)
                            {
                                var app = entity as IBOApplication;
                                if (app != null && !app.Running)
                                {
                                    entitiesAlreadyRemoved.Add(entity.EntityGuid);
                                    Proxy.EntityManager.RemoveEntity(entity.EntityGuid);
                                }
                            }
                        }

                        break;
                    // Roles are listed as removed here, but are only given deletion actions;
                    // RemoveEntity is not called for them.
                    case EntityType.Role:
                        List<IBOEntity> removeRolesList = new List<IBOEntity>();

                        foreach (IBOEntity entity in pair.Value)
                        {
                            removeRolesList.Add(entity);
                            entitiesAlreadyRemoved.Add(entity.EntityGuid);
                        }

                        DeleteEntities(removeRolesList);

                        break;
                    // Cameras are passed with validateIsVideoEncoderUnit false and video encoder
                    // units below with true; the deleter builds the actions.
                    case EntityType.Camera:
                        List<IBOEntity> removeCameraList = new List<IBOEntity>();

                        foreach (IBOEntity entity in pair.Value)
                        {
                            removeCameraList.Add(entity);
                            entitiesAlreadyRemoved.Add(entity.EntityGuid);
                        }

                        DeleteEntities(removeCameraList, ref deleteMediaDriverActions, false);

                        break;
                    case EntityType.VideoEncoderUnit:
                        List<IBOEntity> removeVideoEncoderList = new List<IBOEntity>();

                        foreach (IBOEntity entity in pair.Value)
                        {
                            removeVideoEncoderList.Add(entity);
                            entitiesAlreadyRemoved.Add(entity.EntityGuid);
                        }

                        DeleteEntities(removeVideoEncoderList, ref deleteMediaDriverActions, true);

                        break;
                    case EntityType.Door:
                    case EntityType.Elevator:
                    case EntityType.Floor:
                    case EntityType.Gate:
                    case EntityType.RevolvingDoor:
                        {
                            // Children, contact configuration and hardware handling rules are
                            // loaded before removal, then one batch query loads the access point
                            // and hierarchical children.
                            PrefetchHelper.PrefetchEntitiesStandard(Proxy, pair.Value.Select(o => o.EntityGuid),
                                ValidFlags.Children | ValidFlags.ContactConfiguration | ValidFlags.HardwareHandlingRules);

                            var query = new EntityGuidQuery();

                            foreach (IBOEntity entity in pair.Value)
                            {
                                var accessPottentialParent = entity as IBOAccessPointGroup;

                                if (accessPottentialParent != null)
                                {
                                    foreach (Guid id in accessPottentialParent.Children)
                                    {
                                        query.AddQuery(id, EntityType.AccessPoint, ValidFlags.InputState | ValidFlags.ContactConfiguration | ValidFlags.Security);
                                    }

                                    foreach (Guid hierarchicalId in accessPottentialParent.HierarchicalChildren)
                                    {
                                        var hirearchicalChild = Proxy.EntityManager.GetEntity<IBOEntity>(hierarchicalId);

                                        if (hirearchicalChild != null)
                                        {
                                            query.AddQuery(hierarchicalId, hirearchicalChild.Type, ValidFlags.Security);
                                        }
                                    }
                                }
                            }

                            if (query.QueryData.Count > 0)
                            {
                                Proxy.EntityManager.ExecuteEntityQuery(query);
                            }

                            foreach (IBOEntity entity in pair.Value)
                            {
                                // The Guid is listed as removed before RemoveEntity, so it stays
                                // listed even when the proxy denies the removal and a warning is
                                // shown.
                                entitiesAlreadyRemoved.Add(entity.EntityGuid);

                                try
                                {
                                    Proxy.EntityManager.RemoveEntity(entity.EntityGuid);
                                }
                                catch (OperationDeniedByProxyException ex)
                                {
                                    EmoMessageBox.Show(ex.Message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                                }
                            }
                        }
                        break;
                    case EntityType.IntrusionDetectionUnit:
                        {
                            // The relation callback queues the unit's intrusion areas and input
                            // devices, so they are loaded with the unit before removal.
                            PrefetchHelper.PrefetchEntitiesWithRelation(Proxy, pair.Value.Select(e => e.EntityGuid), ValidFlags.Subtrees | ValidFlags.Children, EntityType.IntrusionDetectionUnit,
                                new List<Action<Guid, EntityGuidQuery>>()
                                    {
                                        (g, q) =>
                                            {
                                                var intUnit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(g);
                                                foreach (var areaGuid in intUnit.IntrusionAreas)
                                                    q.AddQuery(areaGuid, EntityType.IntrusionArea, ValidFlags.CardReaders | ValidFlags.Configuration);
                                                foreach (var deviceGuid in intUnit.Devices)
                                                    q.AddQuery(deviceGuid, EntityType.Input, ValidFlags.DisplayInformation | ValidFlags.Configuration);
                                            }
                                    });

                            foreach (IBOEntity entity in pair.Value)
                            {
                                entitiesAlreadyRemoved.Add(entity.EntityGuid);

                                try
                                {
                                    Proxy.EntityManager.RemoveEntity(entity.EntityGuid);
                                }
                                catch (OperationDeniedByProxyException ex)
                                {
                                    EmoMessageBox.Show(ex.Message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                                }
                            }
                            break;
                        }
                    // Every other type is removed directly, with the same warning on proxy denial.
                    default:
                        {
                            foreach (IBOEntity entity in pair.Value)
                            {
                                entitiesAlreadyRemoved.Add(entity.EntityGuid);

                                try
                                {
                                    Proxy.EntityManager.RemoveEntity(entity.EntityGuid);
                                }
                                catch (OperationDeniedByProxyException ex)
                                {
                                    EmoMessageBox.Show(ex.Message, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                                }
                            }

                            break;
                        }
                }
            }

            // Every action gets its own transaction, and all of them are ended only after every
            // action has been added.
            if (deleteMediaDriverActions.Count > 0)
            {
                List<int> eventTransactionList = new List<int>();

                foreach (DeleteEntitiesAction actionEntity in deleteMediaDriverActions)
                {
                    RoutableAction action = actionEntity;
                    int eventTransationId = Proxy.EventManager.BeginEventTransaction();
                    Proxy.EventManager.AddAction(eventTransationId, action);
                    eventTransactionList.Add(eventTransationId);
                }

                foreach (int eventTransationId in eventTransactionList)
                {
                    Proxy.EventManager.EndEventTransaction(eventTransationId);
                }
            }

            // With no pending changes there is no datastore update; subscribers still get the
            // removed list, and the result is false.
            if (!Proxy.EntityManager.HasChanges)
            {
                if (DeleteCompleted != null)
                {
                    DeleteCompleted(this, new DeleteCompletedEventArgs(entitiesAlreadyRemoved));
                }

                return false;
            }

            try
            {
                // IsDeleting stays true for the whole time the modal dialog is shown, and the
                // finally block clears it.
                IsDeleting = true;
                Proxy.EntityManager.BeginUpdateDS(OnProxyEntityUpdateCompleted, null);

                m_waitingDlg = new EmoWaitingDlg(TLanguage.GetString(3440));
                // The active monitor's window becomes the dialog owner when it exists.
                Window mainWindow = Workspace.ActiveMonitor.Window;
                if (mainWindow != null)
                {
                    m_waitingDlg.Owner = mainWindow;
                }

                // ShowDialog blocks until the callback or a log-off ends the dialog; any result
                // other than true returns false.
                if (!m_waitingDlg.ShowDialog().GetValueOrDefault())
                {
                    return false;
                }
            }
            finally
            {
                // Runs on every exit from the try, so DeleteCompleted is raised even when the
                // update fails or an exception escapes.
                IsDeleting = false;

                if (DeleteCompleted != null)
                {
                    DeleteCompleted(this, new DeleteCompletedEventArgs(entitiesAlreadyRemoved));
                }
            }

            return true;
        }

        /// <summary>
        /// Deletes a list of items from the database.
        /// </summary>
        /// <param name="entities">list of entities to delete.</param>
        /// <param name="deleteEntitiesActions">The delete entities actions.</param>
        /// <param name="validateIsVideoEncoderUnit">if set to <c>false</c> [validate is video encoder unit].</param>
        private void DeleteEntities(IList<IBOEntity> entities, ref List<DeleteEntitiesAction> deleteEntitiesActions, bool validateIsVideoEncoderUnit)
        {
            // With no deleter (before Initialize), no camera or encoder actions are added.
            if (m_videoUnitAndCameraDeleter != null)
                m_videoUnitAndCameraDeleter.DeleteCamera(entities, ref deleteEntitiesActions, validateIsVideoEncoderUnit);
        }

        /// <summary>
        /// Called once at the start of each item-based deletion, so every prompt can appear again
        /// for the new batch.
        /// </summary>
        private void InitializeDeleteMessages()
        {
            m_isPartitionChildrenMessageDisplayed = false;
            m_isPartitionMessageDisplayed = false;

            if (m_videoUnitAndCameraDeleter != null)
            {
                m_videoUnitAndCameraDeleter.Reset();
            }

            this.m_isUserAlreadyAdvisedAboutLongRunningExternalSystemDeletion = false;
        }

        /// <summary>
        /// Gives the action a UserChange source event from the current application and user,
        /// stamped with UTC time and the always schedule. Actions not handled by the server are
        /// marked as handled by the client.
        /// </summary>
        private void InitializeManualAction(ref RoutableAction action, Guid guidApp, Guid guidUser)
        {
            Lantedor.Synergis.Routables.Events.Event userChangeEvent = Lantedor.Synergis.Routables.Events.EventBuilder.Build(EventType.UserChange, true);

            userChangeEvent.SourceApplication = guidApp;
            userChangeEvent.SourceEntity = guidUser;
            userChangeEvent.Timestamp = DateTime.UtcNow;
            action.SourceEvent = userChangeEvent;
            action.Schedule = Guids.AlwaysSchedule;

            if (!action.HandleByServer)
            {
                action.HandledByClient = true;
            }
        }

        /// <summary>
        /// Does nothing while Proxy is null.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                this.Proxy.LoggedOff += OnProxyLogOff;
            }
        }

        /// <summary>
        /// Uses the same handler as SubscribeProxy so the removal matches.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                this.Proxy.LoggedOff -= this.OnProxyLogOff;
            }
        }

        #endregion

        #region Structures

        /// <summary>
        /// One queued link removal: the child is detached from the parent instead of deleted, and
        /// ParentType selects the relation manager that performs it.
        /// </summary>
        internal struct EntityRelationship
        {
            public IBOEntity Child;
            public IBOEntity Parent;
            public EntityType ParentType;
        }

        #endregion
    }
}
