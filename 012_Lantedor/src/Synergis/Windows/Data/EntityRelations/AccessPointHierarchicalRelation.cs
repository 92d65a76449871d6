/*
 * Keeps the camera list of a video-verified access point in step with camera links, and can mirror
 * each change in a partition. AddChild adds a camera command for the child's guid only when no
 * existing entry points to that camera. RemoveChild takes the entry out only when the camera is
 * not going back under the same parent. It changes the partition only when the target partition
 * differs. Each call returns whether the list or the partition changed. Other parent kinds or
 * subtypes, and children that are not cameras, leave everything untouched and return false.
 */
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Entity relation between a IBOCamera and a IBOAccessPoint
    /// </summary>
    public sealed class AccessPointHierarchicalRelation : EntityRelation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="workspace">Current workspace</param>
        public AccessPointHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Only cameras are declared here as children of an access point.
            SupportedTypes.Add(EntityType.Camera);
        }

        /// <summary>
        /// Create a hierarchical relation from the AccessPoint to the Child(IBOCamera)
        /// </summary>
        /// <param name="parent">AccessPoint entity</param>
        /// <param name="child">Camera entity</param>
        /// <returns>True if it succeded, False otherwise</returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            var modified = false;
            var parentAP = parent as IBOAccessPoint;
            // The cast and the subtype test together filter the parent: a non-access-point parent
            // or any subtype other than VideoVerified skips all work, so the method returns false.
            if(parentAP != null && parentAP.SubType == AccessPointType.VideoVerified)
            {
                if (child is IBOCamera)
                {
                    // The attached cameras are copied into a new list, and a new list is assigned
                    // back. The property therefore receives a fresh value through its setter
                    // rather than being edited in place.
                    var currentList = new List<ICameraPtzCommand>(((IBOSupportCameraPtzCommands)parentAP).AttachedCameras.ToArray());
                    // The duplicate test matches on camera guid, so adding the same camera twice
                    // leaves the list unchanged on the second call.
                    bool alreadyIn = currentList.Count(p => p.Camera == child.EntityGuid) > 0;
                    if(!alreadyIn)
                    {
                        currentList.Add(new CameraPTZCommand(child.EntityGuid));
                        ((IBOSupportCameraPtzCommands)parentAP).AttachedCameras = new List<ICameraPtzCommand>(currentList.ToArray());
                        modified = true;
                    }

                    // This runs even when the camera was already attached, so the result can be
                    // true from the partition change alone.
                    if (specificPartition != null)
                    {
                        modified |= specificPartition.AddChild(child.EntityGuid);
                    }
                }
            }

            return modified;
        }

        /// <summary>
        /// Remove the hierarchical realtion between the AccessPoint and its Children.
        /// </summary>
        /// <param name="parent">AccessPoint to update</param>
        /// <param name="child">Camera entity to remove</param>
        /// <returns>True if it succeeded, False otherwise</returns>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            var modified = false;
            var parentAP = parent as IBOAccessPoint;
            if (parentAP != null && parentAP.SubType == AccessPointType.VideoVerified && child is IBOCamera)
            {
                // A move to the same parent (same guid) keeps the camera attached. A null
                // newParent counts as a real removal.
                if(newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    var currentList = new List<ICameraPtzCommand>(((IBOSupportCameraPtzCommands)parentAP).AttachedCameras.ToArray());
                    var cameraToRemove = currentList.FirstOrDefault(p => p.Camera == child.EntityGuid);
                    if (cameraToRemove != null)
                    {
                        currentList.Remove(cameraToRemove);
                        ((IBOSupportCameraPtzCommands)parentAP).AttachedCameras = new List<ICameraPtzCommand>(currentList.ToArray());
                        modified = true;
                    }
                }

                // The partition is left alone when the child stays in a partition with the same
                // guid, which mirrors the parent test above.
                if(specificPartition != null
                    && (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid))
                {
                    modified |= specificPartition.RemoveChild(child.EntityGuid);
                }
            }

            return modified;
        }
    }
}
