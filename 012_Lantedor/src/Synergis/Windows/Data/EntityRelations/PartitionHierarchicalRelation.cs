/*
 * Keeps track of which partitions an entity belongs to, treating each partition as a parent and a
 * fixed set of entity types as its possible children. The system configuration node stands in for
 * the root partition. AddChild and RemoveChild change the partition's own child list right away
 * and return at once. When the child is an area or a qualifying role, they also expand its related
 * entities on a worker task and assign or unassign all of them. Meanwhile a waiting dialog stays
 * open until a continuation on the UI thread closes it. SupportsAdd, SupportsRemove, HasAccess and
 * SupportsCopy decide whether a move is allowed, based on the logged-on user's access levels, the
 * system partition and the parent's shared or synchronised state.
 */
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Windows.Controls;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Entity hierarchical relation partition
    /// </summary>
    public sealed class PartitionHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="PartitionHierarchicalRelation"/>.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PartitionHierarchicalRelation(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace) : base(workspace)
        {
            // These are the child types a partition accepts; AddChild, RemoveChild and SupportsAdd
            // reject any child whose type is not listed here, so an entity type only becomes
            // partitionable once it is added to this list.
            SupportedTypes.Add(EntityType.Alarm);
            SupportedTypes.Add(EntityType.Area);
            SupportedTypes.Add(EntityType.AreaAbstract);
            SupportedTypes.Add(EntityType.ArmingStrategyAbstract);
            SupportedTypes.Add(EntityType.Camera);
            SupportedTypes.Add(EntityType.CardholderGroup);
            SupportedTypes.Add(EntityType.Cardholder);
            SupportedTypes.Add(EntityType.CardFormat);
            SupportedTypes.Add(EntityType.Credential);
            SupportedTypes.Add(EntityType.CredentialProfile);
            SupportedTypes.Add(EntityType.Device);
            SupportedTypes.Add(EntityType.DoorGroup);
            SupportedTypes.Add(EntityType.Door);
            SupportedTypes.Add(EntityType.Elevator);
            SupportedTypes.Add(EntityType.Fence);
            SupportedTypes.Add(EntityType.GuardTour);
            SupportedTypes.Add(EntityType.HardwareGroup);
            SupportedTypes.Add(EntityType.AccessRule);
            SupportedTypes.Add(EntityType.Input);
            SupportedTypes.Add(EntityType.InputTrigger);
            SupportedTypes.Add(EntityType.Software);
            SupportedTypes.Add(EntityType.IntrusionPanel);
            SupportedTypes.Add(EntityType.Intrusion);
            SupportedTypes.Add(EntityType.LPRCamera);
            SupportedTypes.Add(EntityType.LPRLane);
            SupportedTypes.Add(EntityType.Macro);
            SupportedTypes.Add(EntityType.MacroGroup);
            SupportedTypes.Add(EntityType.PrivilegeGroup);
            SupportedTypes.Add(EntityType.ScheduleDayType);
            SupportedTypes.Add(EntityType.ScheduleTemplate);
            SupportedTypes.Add(EntityType.ScheduleUnit);
            SupportedTypes.Add(EntityType.Schedule);
            SupportedTypes.Add(EntityType.TasksSubroutine);
            SupportedTypes.Add(EntityType.VideoUnit);
            SupportedTypes.Add(EntityType.Sounder);
            SupportedTypes.Add(EntityType.Partition);
            SupportedTypes.Add(EntityType.Zone);
            SupportedTypes.Add(EntityType.VisitorInviter);
            SupportedTypes.Add(EntityType.VisitorGroup);
            SupportedTypes.Add(EntityType.Visitor);
            SupportedTypes.Add(EntityType.VisitorOptions);
            SupportedTypes.Add(EntityType.MustBindUnitSecured);
            SupportedTypes.Add(EntityType.KeyManagement);
            SupportedTypes.Add(EntityType.KeyCabinet);
            SupportedTypes.Add(EntityType.KeyGroup);
            SupportedTypes.Add(EntityType.CardGeneric);
            SupportedTypes.Add(EntityType.KeyCabinetUnitAssignment);
            SupportedTypes.Add(EntityType.User);
            SupportedTypes.Add(EntityType.UserGroup);
            SupportedTypes.Add(EntityType.BiometricProfile);
            SupportedTypes.Add(EntityType.WeigandFormat);
            SupportedTypes.Add(EntityType.IntrusionBypassStrategy);
            SupportedTypes.Add(EntityType.IntrusionSeal);
            SupportedTypes.Add(EntityType.WearableDevice);
            SupportedTypes.Add(EntityType.AudioDevice);
        }

        #endregion Constructors

        #region EntityRelation Members

        /// <summary>
        /// Adds a child to its new entity parent.
        /// </summary>
        /// <param name="parent">Child's new parent.</param>
        /// <param name="child">The child to add.</param>
        /// <param name="specificPartition">Specify the partition where the move is occurring (null will check for the current logged on partition)</param>
        /// <returns></returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            // Dropping onto the system configuration node means assigning to the root partition;
            // if that lookup returns null, the cast below yields null and the method returns
            // false.
            if (parent != null && parent.EntityGuid == Guids.SystemConfiguration)
                parent = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);

            // A null parent or any non-partition parent returns false here, before anything has
            // been changed.
            IBOPartition partition = parent as IBOPartition;
            if (partition == null)
                return false;

            if (SupportedTypes.Contains(child.Type))
            {
                // The direct assignment happens synchronously, and the method returns true even
                // while the cascade below is still running or if it later fails.
                parent.AddChild(child.EntityGuid);
                List<Guid> areas = new List<Guid>();
                List<Guid> roles = new List<Guid>();
                // Only areas, and roles whose RoleType is in RolesWithPartitionRelatedChildren,
                // start the cascade; every other child, including other roles, is only added
                // directly above.
                if (child is IBOArea)
                    areas.Add(child.EntityGuid);
                else if (child is IBORole
                    && Lantedor.Sentinel.Common.Config.Define.GlobalTypes.RolesWithPartitionRelatedChildren.Contains(((IBORole)child).RoleType))
                    roles.Add(child.EntityGuid);

                // When neither list has an entry, no dialog is shown and no background work
                // starts.
                if (areas.Count > 0 || roles.Count > 0)
                {
                    // Create the waiting window
                    EmoWaitingDlg waitingDlg = new EmoWaitingDlg(Lantedor.Sentinel.Resources.TLanguage.GetString(9324)); // Assigning ...
                    // The scheduler is captured on the calling thread so the dialog-closing
                    // continuations run back on it; FromCurrentSynchronizationContext throws
                    // InvalidOperationException if this thread has no synchronization context, so
                    // the method must be called from the UI thread.
                    TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    // Compute the children areas
                    Task<List<Guid>> expandChildrenTask = Task<List<Guid>>.Factory.StartNew(() =>
                    {
                        // Runs on a thread-pool thread; the returned Guid list is then extended
                        // with the child itself and passed to AddChildrenExpanded.
                        return ExpandChildrenForAdding(Proxy, areas, roles);
                    });
                    // This continuation has no scheduler, so it runs on the thread pool; that is
                    // why every change to the dialog is sent to uiScheduler instead of being made
                    // directly.
                    expandChildrenTask.ContinueWith((x) =>
                    {
                        // If the expansion throws, only the direct assignment made above takes
                        // effect and the exception is not rethrown; the dialog is just closed.
                        if (x.IsFaulted)
                        {
                            // Close the waiting window
                            Task.Factory.StartNew(() =>
                            {
                                waitingDlg.IsWaiting = false;
                                waitingDlg.WaitingMessages.Clear();
                            }, CancellationToken.None, TaskCreationOptions.None, uiScheduler);
                            return;
                        }
                        // Reading Result does not block here, because the continuation starts only
                        // after the task has finished and the faulted case has already returned.
                        List<Guid> entitiesAndChildren = expandChildrenTask.Result;
                        // The child itself is appended so it is assigned together with its
                        // expanded entities in the same batch.
                        entitiesAndChildren.Add(child.EntityGuid);
                        // Add in the new partition
                        Task<bool> t1 = Task<bool>.Factory.StartNew(() =>
                        {
                            // Assigns every collected Guid to this single partition on another
                            // pool task; the bool it returns is never checked.
                            return AddChildrenExpanded(Proxy, entitiesAndChildren, new List<IBOPartition>() { partition });
                        });
                        // Close the waiting window when the operation is done
                        t1.ContinueWith((y) =>
                        {
                            // This continuation has no TaskContinuationOptions, so it runs whether
                            // t1 succeeds or faults; clearing IsWaiting is what ends the wait on
                            // the dialog shown below.
                            waitingDlg.IsWaiting = false;
                            waitingDlg.WaitingMessages.Clear();
                        }, uiScheduler);
                    });

                    // The tasks are already running at this point, but their closing continuations
                    // are posted to the captured UI context, so they only run once this thread
                    // processes messages.
                    waitingDlg.Owner = Workspace.ActiveMonitor.Window;
                    waitingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    waitingDlg.ShowDialogIfNeeded();
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Removes a child from its parent (i.e.: the parent is removing the child).
        /// </summary>
        /// <param name="parent">The parent</param>
        /// <param name="child">The child to remove.</param>
        /// <param name="newParent"> </param>
        /// <param name="specificPartition">Specify the partition where the move is occurring (null will check for the current logged on partition)</param>
        /// <param name="newSpecificPartition">Specify the new partition where the move is occurring (null will check for the current logged on partition)</param>
        /// <returns></returns>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            // Same mapping as in AddChild: removing from the system configuration node means
            // removing from the root partition.
            if (parent != null && parent.EntityGuid == Guids.SystemConfiguration)
                parent = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);

            IBOPartition partition = parent as IBOPartition;
            if (partition == null)
                return false;

            // Refuses moves that would not leave this partition. With no target partition, a move
            // to a non-partition parent that already lists this partition keeps the child here.
            // For example, moving a door from partition P to an area already in P returns false.
            // With a target partition, the move is refused when it is this same partition.
            if (newSpecificPartition == null)
            {
                if (newParent != null && (newParent.Type != EntityType.Partition)
                    && newParent.Partitions.Contains(parent.EntityGuid))
                    return false;
            }
            else if (parent.EntityGuid == newSpecificPartition.EntityGuid)
                return false;

            if (SupportedTypes.Contains(child.Type))
            {
                parent.RemoveChild(child.EntityGuid);
                List<Guid> areas = new List<Guid>();
                List<Guid> roles = new List<Guid>();
                // Unlike AddChild, any role starts the cascade here, not only roles whose RoleType
                // is in RolesWithPartitionRelatedChildren.
                if (child is IBOArea)
                    areas.Add(child.EntityGuid);
                else if (child is IBORole)
                    roles.Add(child.EntityGuid);

                if (areas.Count > 0 || roles.Count > 0)
                {
                    // Create the waiting window
                    EmoWaitingDlg waitingDlg = new EmoWaitingDlg(Lantedor.Sentinel.Resources.TLanguage.GetString(9327)); // Unassigning ...
                    TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    // Compute the children areas
                    Task<HashSet<Guid>> expandChildrenTask = Task<HashSet<Guid>>.Factory.StartNew(() =>
                    {
                        return ExpandChildrenForRemoving(Proxy, areas, roles);
                    });
                    expandChildrenTask.ContinueWith((x) =>
                    {
                        if (x.IsFaulted)
                        {
                            // Close the waiting window
                            Task.Factory.StartNew(() =>
                            {
                                waitingDlg.IsWaiting = false;
                                waitingDlg.WaitingMessages.Clear();
                            }, CancellationToken.None, TaskCreationOptions.None, uiScheduler);
                            return;
                        }
                        // The set starts with the child and then takes the expanded Guids, so an
                        // entity that appears in both is unassigned only once.
                        HashSet<Guid> entitiesAndChildren = new HashSet<Guid>();
                        entitiesAndChildren.Add(child.EntityGuid);
                        foreach (Guid entity in expandChildrenTask.Result)
                            entitiesAndChildren.Add(entity);

                        // Remove from the partition
                        Task<bool> t1 = Task<bool>.Factory.StartNew(() =>
                        {
                            // Unassigns the whole set from this one partition only; the bool
                            // result is not checked.
                            return RemoveChildrenExpanded(Proxy, entitiesAndChildren, new List<IBOPartition>() { partition });
                        });
                        // Close the waiting window when the operation is done
                        t1.ContinueWith((y) =>
                        {
                            waitingDlg.IsWaiting = false;
                            waitingDlg.WaitingMessages.Clear();
                        }, uiScheduler);
                    });

                    waitingDlg.Owner = Workspace.ActiveMonitor.Window;
                    waitingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    waitingDlg.ShowDialogIfNeeded();
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// This indicates if the relation supports the 'Add' operation.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <param name="sourceParent"></param>
        /// <param name="insufficientPrivilege">Specify if the move is not possible due to insufficient privilege</param>
        /// <returns></returns>
        public override bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            // The out parameter is set before any early return; only a HasAccess failure later
            // sets it to true.
            insufficientPrivilege = false;

            if (parent == null)
                return false;

            if (parent.EntityGuid == Guids.SystemConfiguration)
            {
                // If the root partition cannot be loaded, the add is refused instead of going on
                // with the system configuration node as parent.
                IBOPartition rootPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
                if (rootPartition == null)
                    return false;
                parent = rootPartition;
            }

            if (child == null)
                return false;

            // Shared parents, synchronised parents and the system partition accept no new
            // children, and the system partition itself cannot be placed in any partition.
            if (parent.Shared)
                return false;

            if (child.EntityGuid == Guids.SystemPartition)
                return false;

            if (parent.Synchronised)
                return false;

            if (parent.EntityGuid == Guids.SystemPartition)
                return false;

            if (!SupportedTypes.Contains(child.Type))
                return false;

            // A HasAccess failure is the only refusal reported as insufficient privilege; the
            // Assign check below returns false with insufficientPrivilege still false.
            if (!HasAccess(parent, child))
            {
                insufficientPrivilege = true;
                return false;
            }

            // Check that the current user privilege are at least "Assign" on the child's partition
            if (!Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Assign, child.EntityGuid))
                return false;

            return true;
        }

        /// <summary>
        /// This indicates if the relation supports the 'Remove' operation.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public override bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            // If the parent is the System Configuration, remove it from the root partition.
            if (parent.EntityGuid == Guids.SystemConfiguration)
            {
                // Same substitution as in SupportsAdd; if the root partition is missing, the
                // removal is refused.
                IBOPartition rootPartition = Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition);
                if (rootPartition == null)
                    return false;
                parent = rootPartition;
            }

            // The Unassign level on the child is required before the base relation rules are
            // consulted.
            if (!Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Unassign, child.EntityGuid))
                return false;

            return base.SupportsRemove(parent, child);
        }

        /// <summary>
        /// Check if the partition has access for the relation.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        protected override bool HasAccess(IBOEntity parent, IBOEntity child)
        {
            // Moving a partition into another partition also requires View on the parent
            // partition; every child type requires View on the child itself.
            if (child.Type == EntityType.Partition)
            {
                if (!Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, parent.EntityGuid))
                    return false;
            }

            if (!Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, child.EntityGuid))
                return false;

            return true;
        }

        /// <summary>
        /// Copying is refused for the system partition and for any entity that belongs to it;
        /// otherwise the base rules decide.
        /// </summary>
        public override bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
        {
            if (child.EntityGuid == Guids.SystemPartition || child.Partitions.Contains(Guids.SystemPartition))
                return false;

            return base.SupportsCopy(parent, child, specificParentPartition);
        }

        #endregion EntityRelation Members
    }
}
