/*
 * Links cameras to parking zones. AddChild and RemoveChild add or drop the camera's guid in the
 * zone's camera list and, when a partition is given, in that partition too, returning true when
 * either one changed. SupportsRemove narrows the base answer by refusing to detach an LPR unit
 * from a parking zone.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// This class contains all logic about Parking Zone/Camera hierarchical relations.
    /// Do not create an instance of this class directly.
    /// </summary>
    public class ParkingZoneHierarchicalRelation : EntityRelation
    {
        public ParkingZoneHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Only Camera is registered as a supported child type.
            this.SupportedTypes.Add(EntityType.Camera);
        }

        /// <inheritdoc />
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            IBOParkingZone parkingZone = parent as IBOParkingZone;
            bool hierarchicalRelationHasChanged = false;

            if (parkingZone == null || child == null)
            {
                return false;
            }

            EntityType type = child.Type;
            // The Type value and the IBOCamera interface must both match. A child that fails
            // either check is not added to the zone, but it can still be added to the partition.
            if (type == EntityType.Camera && child is IBOCamera)
            {
                parkingZone.AddCamera(child.EntityGuid);
                hierarchicalRelationHasChanged = true;
            }

            // The partition result is OR-ed in with the zone result.
            if (specificPartition != null)
            {
                hierarchicalRelationHasChanged |= specificPartition.AddChild(child.EntityGuid);
            }

            return hierarchicalRelationHasChanged;
        }

        /// <inheritdoc />
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            IBOParkingZone parkingZone = parent as IBOParkingZone;
            bool hierarchicalRelationHasChanged = false;

            if (parkingZone == null || child == null)
            {
                return false;
            }

            EntityType type = child.Type;

            // newParent is not consulted, so the camera is removed from the zone even when it is
            // moving back into this same zone. Only the partition step checks for a same-target
            // move.
            if (type == EntityType.Camera && child is IBOCamera)
            {
                parkingZone.RemoveCamera(child.EntityGuid);
                hierarchicalRelationHasChanged = true;
            }

            if (specificPartition != null)
            {
                // The partition entry is kept when the child moves into the same partition (equal
                // EntityGuid).
                if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                {
                    hierarchicalRelationHasChanged |= specificPartition.RemoveChild(child.EntityGuid);
                }
            }

            return hierarchicalRelationHasChanged;
        }

        /// <inheritdoc />
        public override bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            // The base answer is only ever narrowed. A ParkingZone parent with an LprUnit child is
            // refused, and every other pair keeps the base result. parent and child are read only
            // after the base has returned true.
            bool result = base.SupportsRemove(parent, child);

            if (result == true)
            {
                if ((parent.Type == EntityType.ParkingZone) && (child.Type == EntityType.LprUnit))
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
