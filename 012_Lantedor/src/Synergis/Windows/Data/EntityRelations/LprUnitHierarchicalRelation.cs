/*
 * Links cameras to LPR units. A camera child is attached not to the LPR unit itself but to the
 * unit's single device, looked up through Proxy.EntityManager, and optionally to a user-defined
 * partition. SupportsAdd allows the link only when the unit has exactly one device, the same
 * condition AddChild and RemoveChild need before they touch that device. Removal skips a step when
 * the child is moving to the same parent or the same partition.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// This class contains all logic about LPR Unit/Camera hierarchical relations.
    /// Do not create an instance of this class directly.
    /// </summary>
    public class LprUnitHierarchicalRelation : EntityRelation
    {
        public LprUnitHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Only Camera is registered as a supported child type.
            this.SupportedTypes.Add(EntityType.Camera);
        }

        /// <inheritdoc />
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            bool hierarchicalRelationHasChanged = false;

            IBOLprUnit lprUnit = parent as IBOLprUnit;
            IBOCamera cameraChild = child as IBOCamera;
            // Any other pairing of parent and child is ignored and returns false, even when a
            // partition is given.
            if (lprUnit != null && cameraChild != null)
            {
                // Add physical Camera
                if (lprUnit.Devices != null && lprUnit.Devices.Count == 1)
                {
                    // The camera is attached to the device named by the unit's only Devices entry.
                    // With zero or several devices there is no unique target, so this step is
                    // skipped. A null lookup result also leaves the device untouched.
                    IBODevice camera = Proxy.EntityManager.GetEntity<IBODevice>(lprUnit.Devices[0]);
                    if (camera != null)
                    {
                        camera.AddChild(child.EntityGuid);
                        hierarchicalRelationHasChanged = true;
                    }
                }

                // Add the User-Defined Hierarchy
                if (specificPartition != null)
                {
                    // The partition result is OR-ed in, so the method returns true if either the
                    // device or the partition changed.
                    hierarchicalRelationHasChanged |= specificPartition.AddChild(child.EntityGuid);
                }
            }

            return hierarchicalRelationHasChanged;
        }

        /// <inheritdoc />
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            bool hierarchicalRelationHasChanged = false;

            IBOLprUnit lprUnit = parent as IBOLprUnit;
            IBOCamera cameraChild = child as IBOCamera;
            if (lprUnit != null && cameraChild != null)
            {
                // Remove physical Camera
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    if (lprUnit.Devices != null && lprUnit.Devices.Count == 1)
                    {
                        IBODevice camera = Proxy.EntityManager.GetEntity<IBODevice>(lprUnit.Devices[0]);
                        if (camera != null)
                        {
                            camera.RemoveChild(child.EntityGuid);
                            hierarchicalRelationHasChanged = true;
                        }
                    }
                }

                // Remove the User-Defined Hierarchy
                if (specificPartition != null)
                {
                    // The partition entry is kept when the target partition is the same one (equal
                    // EntityGuid).
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        hierarchicalRelationHasChanged |= specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
            }

            return hierarchicalRelationHasChanged;
        }

        /// <inheritdoc />
        public override bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            // The base answer is kept and can only be downgraded. A camera going to an LPR unit
            // with no Devices list, or with a count other than one, is refused; for example, a
            // unit with two devices returns false even when the base allows the link.
            // insufficientPrivilege is left as the base set it.
            bool result = base.SupportsAdd(parent, child, sourceParent, out insufficientPrivilege);

            IBOLprUnit lprUnit = parent as IBOLprUnit;
            IBOCamera cameraChild = child as IBOCamera;
            if (lprUnit != null && cameraChild != null)
            {
                // The camera can only be added when the LPR unit has exactly one device
                if (lprUnit.Devices == null || lprUnit.Devices.Count != 1)
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
