/*
 * Relation handler, registered for the AccessPointGroup entity type, that links a camera under an
 * access point group and, when a partition is given, under that partition too. AddChild and
 * RemoveChild act only when the parent is an IBOAccessPointGroup and the child is an IBOCamera.
 * For any other pair they return false and change nothing. SupportsRemove narrows the base class
 * answer for one pair of types.
 */
namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    public sealed class AccessPointGroupHierarchicalRelation : EntityRelation
    {
        #region Constructors

        public AccessPointGroupHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            SupportedTypes.Add(EntityType.AccessPointGroup);
        }

        #endregion Constructors

        #region Methods

        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            if (parent is IBOAccessPointGroup && child is IBOCamera)
            {
                var camera = (IBOAccessPointGroup)parent;

                // The group stores only the camera's EntityGuid, not the entity object.
                camera.AddCamera(child.EntityGuid);
                // The partition link is optional. A null partition adds the camera to the group
                // alone.
                if (specificPartition != null)
                {
                    specificPartition.AddChild(child.EntityGuid);
                }

                return true;
            }

            return false;
        }

        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            if (parent is IBOAccessPointGroup && child is IBOCamera)
            {
                // When the camera is moved to the same parent (same EntityGuid), it is not
                // unlinked, so a move within one group keeps its link. A null newParent means a
                // plain removal.
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    var camera = (IBOAccessPointGroup)parent;
                    camera.RemoveCamera(child.EntityGuid);
                }

                if (specificPartition != null)
                {
                    // The same rule applies to partitions: the child stays in a partition that it
                    // is moving back into.
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
                // This returns true even when both unlink steps were skipped, because the pair was
                // still handled.
                return true;
            }

            return false;
        }

        public override bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            var supported = base.SupportsRemove(parent, child);
            // Even when the base class allows removal, a Camera parent with a Door child is
            // refused.
            if (supported && parent.Type == EntityType.Camera && child.Type == EntityType.Door)
            {
                supported = false;
            }
            return supported;
        }

        #endregion Methods
    }
}
