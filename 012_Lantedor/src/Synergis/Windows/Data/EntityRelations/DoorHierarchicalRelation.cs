using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Handles hierarchical relations between Door and Camera as well as Door and Partition entities.
    /// </summary>
    public sealed class DoorHierarchicalRelation : EntityRelation
    {
        #region Fields
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace">The workspace</param>
        public DoorHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            SupportedTypes.Add(EntityType.Camera);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Add a child to a parent.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="specificPartition">The partition to which the child should be added (None for default).</param>
        /// <returns>true for success, false if an error occurs.</returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            var retVal = false;
            if (parent is IBODoor && child is IBOCamera)
            {
                var door = (IBODoor)parent;
                IBOAccessPoint entrySide, exitSide;
                door.FetchDoorSides(out entrySide, out exitSide);
                if (entrySide != null)
                {
                    entrySide.AddCamera(child.EntityGuid);
                    retVal = true;
                }
                if (specificPartition != null)
                {
                    retVal |= specificPartition.AddChild(child.EntityGuid);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Remove the parent-child relation.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="newParent">The new parent.</param>
        /// <param name="specificPartition">The partition from which the change should be applied (None for default).</param>
        /// <param name="newSpecificPartition">The new partition from which the change should be applied (None for default).</param>
        /// <returns>true for success, false if an error occurs.</returns>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            var retVal = false;
            if (parent is IBODoor && child is IBOCamera)
            {
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    var door = (IBODoor)parent;
                    IBOAccessPoint entrySide, exitSide;
                    door.FetchDoorSides(out entrySide, out exitSide);
                    if (entrySide != null)
                    {
                        entrySide.RemoveCamera(child.EntityGuid);
                        retVal = true;
                    }
                    if (exitSide != null)
                    {
                        exitSide.RemoveCamera(child.EntityGuid);
                        retVal = true;
                    }
                }
                if (specificPartition != null)
                {
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        retVal |= specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
            }
            return retVal;
        }

        #endregion
    }
}
