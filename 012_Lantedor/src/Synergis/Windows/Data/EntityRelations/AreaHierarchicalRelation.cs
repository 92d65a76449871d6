/*
 * Links an area to its child entities and mirrors those links in partitions. The static AddChild
 * and RemoveChild choose an IBOArea method from the child's type. The overrides call them and then
 * update the given partition. For a child that is itself an area, a background task first expands
 * it into its descendants. The whole set is then added to or removed from the partition while a
 * waiting dialog is shown. Any other child is handled by a single partition call.
 * FillPrefetchQuery builds entity queries in numbered steps for access point groups. SupportsAdd
 * and SupportsCopy refuse the system configuration root and limit synchronised areas.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Entity relation between IBOArea and other IBOEntity
    /// </summary>
    public sealed class AreaHierarchicalRelation : EntityRelation
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace">Current workspace</param>
        public AreaHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Each type listed here has a matching case in both static switches below. A type
            // added here also needs a case there, or the static methods return false for it.
            SupportedTypes.Add(EntityType.Area);
            SupportedTypes.Add(EntityType.Camera);
            SupportedTypes.Add(EntityType.CashRegister);
            SupportedTypes.Add(EntityType.Door);
            SupportedTypes.Add(EntityType.Elevator);
            SupportedTypes.Add(EntityType.Patroller);
            SupportedTypes.Add(EntityType.LprUnit);
            SupportedTypes.Add(EntityType.Zone);
            SupportedTypes.Add(EntityType.Sequence);
            SupportedTypes.Add(EntityType.Intrusion);
            SupportedTypes.Add(EntityType.HierarchicalRelation);
            SupportedTypes.Add(EntityType.EmbeddedDsalmAlarmInput);
            SupportedTypes.Add(EntityType.AccessPoint);
            SupportedTypes.Add(EntityType.RouteRelation);
            SupportedTypes.Add(EntityType.UnknownEntity);
            SupportedTypes.Add(EntityType.GraphicsInstance);
            SupportedTypes.Add(EntityType.GenericHierRelation);
        }

        /// <summary>
        /// Create a hierarchical relation from the Area to the Child (AccessPointGroup)
        /// </summary>
        /// <param name="area">Area entity</param>
        /// <param name="child">AccessPointGroup entity</param>
        /// <returns>True if it succeeded, False otherwise</returns>
        public static bool AddChild(IBOArea area, IBOEntity child)
        {
            // A null area or child returns false without any call. The overrides pass `parent as
            // IBOArea`, so a parent that is not an area also ends here.
            if (null == area || null == child)
            {
                return false;
            }

            // Concrete entity kinds go to their own typed method on the area. Relation kinds,
            // graphics instances, embedded alarm inputs and unknown entities all go to the generic
            // hierarchical children list.
            switch (child.Type)
            {
                case EntityType.AccessPoint:
                    area.AddAccessPoint(child.EntityGuid);
                    break;
                case EntityType.Area:
                    area.AddArea(child.EntityGuid);
                    break;
                case EntityType.Camera:
                    area.AddCamera(child.EntityGuid);
                    break;
                case EntityType.CashRegister:
                    area.AddCashRegister(child.EntityGuid);
                    break;
                case EntityType.Door:
                    area.AddDoor(child.EntityGuid);
                    break;
                case EntityType.Elevator:
                    area.AddElevator(child.EntityGuid);
                    break;
                case EntityType.Intrusion:
                    area.AddIntrusionArea(child.EntityGuid);
                    break;
                case EntityType.LprUnit:
                    area.AddLprUnit(child.EntityGuid);
                    break;
                case EntityType.Patroller:
                    area.AddPatroller(child.EntityGuid);
                    break;
                case EntityType.Zone:
                    area.AddZone(child.EntityGuid);
                    break;
                case EntityType.Sequence:
                    area.AddSequence(child.EntityGuid);
                    break;
                // These six cases share the generic list, so removal must use
                // RemoveHierarchicalChildren for the same types.
                case EntityType.HierarchicalRelation:
                    area.AddHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.GraphicsInstance:
                    area.AddHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.EmbeddedDsalmAlarmInput:
                    area.AddHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.RouteRelation:
                    area.AddHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.UnknownEntity:
                    area.AddHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.GenericHierRelation:
                    area.AddHierarchicalChildren(child.EntityGuid);
                    break;
                // An unlisted type leaves the area unchanged and reports false.
                default:
                    return false;
            }

            // True means a matching area method was called; the return value does not show whether
            // the area actually changed.
            return true;
        }

        /// <summary>
        /// Remove the hierarchical realtion between the Area and its Children.
        /// </summary>
        /// <param name="area">Area to update</param>
        /// <param name="child">AccessPointGroup entity to remove</param>
        /// <returns>True if it succeeded, False otherwise</returns>
        public static bool RemoveChild(IBOArea area, IBOEntity child)
        {
            // The same null guard as for adding, and it applies the same way when the parent is
            // not an area.
            if (null == area || null == child)
            {
                return false;
            }

            switch (child.Type)
            {
                case EntityType.AccessPoint:
                    area.RemoveAccessPoint(child.EntityGuid);
                    break;
                case EntityType.Area:
                    area.RemoveArea(child.EntityGuid);
                    break;
                case EntityType.Camera:
                    area.RemoveCamera(child.EntityGuid);
                    break;
                case EntityType.CashRegister:
                    area.RemoveCashRegister(child.EntityGuid);
                    break;
                case EntityType.Door:
                    area.RemoveDoor(child.EntityGuid);
                    break;
                case EntityType.Elevator:
                    area.RemoveElevator(child.EntityGuid);
                    break;
                case EntityType.Intrusion:
                    area.RemoveIntrusionArea(child.EntityGuid);
                    break;
                case EntityType.LprUnit:
                    area.RemoveLprUnit(child.EntityGuid);
                    break;
                case EntityType.Patroller:
                    area.RemovePatroller(child.EntityGuid);
                    break;
                case EntityType.Zone:
                    area.RemoveZone(child.EntityGuid);
                    break;
                case EntityType.Sequence:
                    area.RemoveSequence(child.EntityGuid);
                    break;
                // Removal mirrors the add grouping: the same six types go through the generic
                // hierarchical children list.
                case EntityType.HierarchicalRelation:
                    area.RemoveHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.GraphicsInstance:
                    area.RemoveHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.EmbeddedDsalmAlarmInput:
                    area.RemoveHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.RouteRelation:
                    area.RemoveHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.UnknownEntity:
                    area.RemoveHierarchicalChildren(child.EntityGuid);
                    break;
                case EntityType.GenericHierRelation:
                    area.RemoveHierarchicalChildren(child.EntityGuid);
                    break;
                // An unlisted type returns false with no change to the area.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Create a hierarchical relation from the Area to the Child (AccessPointGroup)
        /// </summary>
        /// <param name="parent">Area entity</param>
        /// <param name="child">AccessPointGroup entity</param>
        /// <returns>True if it succeeded, False otherwise</returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            // At this point success reflects only the area update. The partition branch below may
            // then raise it.
            var success = AddChild(parent as IBOArea, child);
            if (specificPartition != null)
            {
                // An area child drags its whole subtree into the partition, so its descendants are
                // expanded first. Every other child needs only one partition call.
                if (child is IBOArea)
                {
                    // The dialog is created before the tasks start, so their continuations can
                    // refer to it. Its text comes from localized string resource 9324.
                    var waitingDlg = new EmoWaitingDlg(TLanguage.GetString(9324));
                    // The scheduler is captured on the calling thread, so the final feedback
                    // continuation runs there and can touch the dialog.
                    var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    // ExpandChildrenForAdding runs on a worker task. It starts from the child's
                    // guid and an empty second list.
                    var expandChildrenTask = Task<List<Guid>>.Factory.StartNew(() => ExpandChildrenForAdding(Proxy, new List<Guid> { child.EntityGuid }, new List<Guid>()));
                    expandChildrenTask.ContinueWith(x =>
                        {
                            // once result is available, attempt to add it to folder and continue with UI feedback...
                            Task addTask = x;
                            // If the expansion faulted, addTask remains the faulted expansion
                            // task. The feedback continuation then still runs and sees its
                            // exception.
                            if (!x.IsFaulted)
                            {
                                var entitiesAndChildren = expandChildrenTask.Result;
                                // The child's own guid is appended to the expanded list, so the
                                // child goes into the partition together with its descendants.
                                entitiesAndChildren.Add(child.EntityGuid);
                                addTask = Task.Factory.StartNew(() => AddChildrenExpanded(Proxy, entitiesAndChildren, new List<IBOPartition> { specificPartition }));
                            }

                            // This continuation runs on the captured UI scheduler whether the add
                            // succeeded or failed.
                            addTask
                                .ContinueWith(y =>
                                {
                                    // feedback after task has been terminated.
                                    success = y.Exception == null;

                                    // Clearing the waiting flag and the messages ends the dialog's
                                    // wait, on both the success path and the failure path.
                                    if (waitingDlg != null)
                                    {
                                        waitingDlg.IsWaiting = false;
                                        waitingDlg.WaitingMessages.Clear();
                                    }
                                }, uiScheduler);
                        });
                    
                    // The dialog is owned by and centred on the active monitor window. It is shown
                    // only after the background work has been queued.
                    waitingDlg.Owner = Workspace.ActiveMonitor.Window;
                    waitingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    waitingDlg.ShowDialogIfNeeded();
                }
                else
                {
                // A child that is not an area is added to the partition directly, and the result
                // is combined with the area result.
                success |= specificPartition.AddChild(child.EntityGuid);
            }
            }

            return success;
        }

        /// <summary>
        /// Fill the query needed to created the children for a given category pane
        /// </summary>
        /// <param name="query">Query to fill</param>
        /// <param name="parent">Entity for which we're looking for the children</param>
        /// <param name="queryId">QueryId that we need to pay attention to in order to create the children. If the query ids are understandable, you can ignore them but need to make sure the query Ids matches the countings.</param>
        public override void FillPrefetchQuery(EntityGuidQuery query, IBOEntity child, IBOEntity parent, int queryId)
        {
            // Only an access point group child produces queries. The area may be null, and each
            // step checks it separately.
            var area = parent as IBOArea;
            var accessPointGroup = child as IBOAccessPointGroup;
            if (null == accessPointGroup)
            {
                return;
            }

            // queryId selects one stage: 0 loads the group and area bases, 1 loads child access
            // points, 2 loads the area's in, out and captive access points, and 3 loads the
            // children of those access points.
            switch (queryId)
            {
                case 0:
                    // Get the Access Point Group
                    query.AddQuery(accessPointGroup.EntityGuid, accessPointGroup.Type, ValidFlags.Base | ValidFlags.Members);

                    // Get the parent Area
                    if (null != area)
                    {
                        // Only the base data of the parent area is needed at this stage.
                        query.AddQuery(area.EntityGuid, EntityType.Area, ValidFlags.Base);
                    }
                    break;

                case 1:
                    // Get the children Access Point
                    foreach (var accessPointGuid in accessPointGroup.Children)
                    {
                        // Group children also request Unit and PhysicalDevices flags, while area
                        // children below request only Name and Type.
                        query.AddQuery(accessPointGuid, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Type | ValidFlags.Unit | ValidFlags.PhysicalDevices);
                    }

                    // Get the children Access Point
                    if (null != area)
                    {
                        foreach (var accessPointGuid in area.Children)
                        {
                            query.AddQuery(accessPointGuid, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Type); // Name + types
                        }
                    }
                    break;
                case 2:
                    if (null != area)
                    {
                        var accessPointIn = area.AccessPointIn;
                        // Guid.Empty means no access point is assigned to this role, so no query
                        // is added for it.
                        if (accessPointIn != Guid.Empty)
                        {
                            query.AddQuery(accessPointIn, EntityType.AccessPoint, ValidFlags.Base);
                        }

                        var accessPointOut = area.AccessPointOut;
                        if (accessPointOut != Guid.Empty)
                        {
                            query.AddQuery(accessPointOut, EntityType.AccessPoint, ValidFlags.Base);
                        }

                        var accessPointCaptive = area.AccessPointCaptive;
                        if (accessPointCaptive != Guid.Empty)
                        {
                            query.AddQuery(accessPointCaptive, EntityType.AccessPoint, ValidFlags.Base);
                        }
                    }
                    break;
                case 3:
                    // This stage reads access point entities through Proxy.EntityManager. A null
                    // result for any of the three roles simply skips that role's children.
                    if (null != area)
                    {
                        // Get AccessPointNames
                        var accessPointIn = Proxy.EntityManager.GetEntity<IBOAccessPoint>(area.AccessPointIn);
                        if (accessPointIn != null)
                        {
                            foreach (var apGuid in accessPointIn.Children)
                            {
                                query.AddQuery(apGuid, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Type);
                            }
                        }

                        var accessPointOut = Proxy.EntityManager.GetEntity<IBOAccessPoint>(area.AccessPointOut);
                        if (accessPointOut != null)
                        {
                            foreach (var apGuid in accessPointOut.Children)
                            {
                                query.AddQuery(apGuid, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Type);
                            }
                        }

                        var accessPointCaptive = Proxy.EntityManager.GetEntity<IBOAccessPoint>(area.AccessPointCaptive);
                        if (accessPointCaptive != null)
                        {
                            foreach (var accessPointGuid in accessPointCaptive.Children)
                            {
                                query.AddQuery(accessPointGuid, EntityType.AccessPoint, ValidFlags.Name | ValidFlags.Type);
                            }
                        }
                    }
                    break;
                // Any queryId above 3, or a negative one, adds nothing to the query.
                default:
                    return;
            }
        }


        /// <summary>
        /// Removes the child from the area and from the partition, skipping each side when the
        /// child stays under the same parent or in the same partition.
        /// </summary>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            var success = false;

            // When newParent has the same guid, the area link is kept. When newParent is null, the
            // link is removed.
            if(null == newParent || parent.EntityGuid != newParent.EntityGuid)
            {
                success |= RemoveChild(parent as IBOArea, child);    
            }

            // The partition is left alone when the new partition has the same guid as the current
            // one.
            if (specificPartition != null
                && (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid))
            {
                // As when adding, an area child brings its descendants with it, while other
                // children use one partition call.
                if (child is IBOArea)
                {
                    var waitingDlg = new EmoWaitingDlg(TLanguage.GetString(9327));
                    var uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                    // Expansion for removal returns a HashSet. It starts from the child's guid and
                    // an empty second list, and runs off the UI thread.
                    var expandChildrenTask = Task<HashSet<Guid>>.Factory.StartNew(() => ExpandChildrenForRemoving(Proxy, new List<Guid> { child.EntityGuid }, new List<Guid>()));
                    expandChildrenTask.ContinueWith(x =>
                        {
                            // once result is available, attempt to remove it from folder and continue with UI feedback...
                            Task addTask = x;
                            // On a fault, the feedback continuation below receives the faulted
                            // expansion task in place of the removal task.
                            if (!x.IsFaulted)
                            {
                                // A HashSet merges the child's guid with its descendants, so any
                                // repeated guid is removed from the partition only once.
                                var entitiesAndChildren = new HashSet<Guid>();
                                entitiesAndChildren.Add(child.EntityGuid);
                                foreach (var item in expandChildrenTask.Result)
                                {
                                    entitiesAndChildren.Add(item);
                                }

                                // RemoveChildrenExpanded receives the merged set and a one-item
                                // list holding the current partition.
                                addTask = Task.Factory.StartNew(() => RemoveChildrenExpanded(Proxy, entitiesAndChildren, new List<IBOPartition> { specificPartition }));
                            }

                            // The feedback continuation runs on the UI scheduler after the
                            // removal, or after a failed expansion.
                            addTask
                                .ContinueWith(y =>
                                {
                                    // feedback after task has been terminated.
                                    success = y.Exception == null;

                                    // The dialog's wait ends the same way as in AddChild, whatever
                                    // the outcome.
                                    if (waitingDlg != null)
                                    {
                                        waitingDlg.IsWaiting = false;
                                        waitingDlg.WaitingMessages.Clear();
                                    }
                                }, uiScheduler);
                        });
                    
                    // The dialog setup matches AddChild, but it uses string resource 9327.
                    waitingDlg.Owner = Workspace.ActiveMonitor.Window;
                    waitingDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    waitingDlg.ShowDialogIfNeeded();
                }
                else
                {
                // A child that is not an area is removed from the partition in one call, combined
                // with the area result.
                success |= specificPartition.RemoveChild(child.EntityGuid);
            }
            }

            return success;
        }

        public override bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            // The out value starts false, so the early return below reports no privilege issue.
            insufficientPrivilege = false;

            // Don't add if the child is the root node is added
            if (child.EntityGuid == Guids.SystemConfiguration)
            {
                return false;
            }

            // The base check decides the general case and may set insufficientPrivilege.
            var success = base.SupportsAdd(parent, child, sourceParent, out insufficientPrivilege);
            // A synchronised area can go under another area only if it is a federated directory.
            // For example, if the base check passes and the child is synchronised with
            // IsFederatedDirectory false, the result is false.
            if (success && parent.Type == EntityType.Area && child.Type == EntityType.Area && child.Synchronised)
            {
                var childArea = child as IBOArea;

                return childArea.IsFederatedDirectory;
            }

            return success;
        }

        /// <summary>
        /// Copy and cut are refused for the system configuration root before the base rules are
        /// consulted.
        /// </summary>
        public override bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
        {
            // Don't supports COPY/CUT AREA in case a child is the root node is added
            if (child.EntityGuid == Guids.SystemConfiguration)
            {
                return false;
            }

            return base.SupportsCopy(parent, child, specificParentPartition);
        }
    }
}
