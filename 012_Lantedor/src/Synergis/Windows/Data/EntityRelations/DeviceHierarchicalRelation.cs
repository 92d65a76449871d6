namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Implement the hierarchical relations between two entities.
    /// </summary>
    public class DeviceHierarchicalRelation : EntityRelation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        public DeviceHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            SupportedTypes.Add(Common.Enumerations.EntityType.Camera);
        }

        /// <summary>
        /// Add a child to the parent
        /// This means to get the IEntity of both parent and child, and to update their
        /// records so that the relation is saved in the datastore.
        /// </summary>
        /// <param name="parent">Parent entity.</param>
        /// <param name="child">Child entity.</param>
        /// <param name="specificPartition">Partition instance of the parent in which to also add the child.</param>
        /// <returns>Child added.</returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            if (parent is IBODevice series && child is IBOCamera)
            {
                series.AddChild(child.EntityGuid);
                specificPartition?.AddChild(child.EntityGuid);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Remove a child from partition.
        /// </summary>
        /// <param name="parent">Parent entity.</param>
        /// <param name="child">Child to remove.</param>
        /// <param name="newParent">New parent entity after the move, this can be null if the child is not moved.</param>
        /// <param name="specificPartition">Partition instance of the parent that should not have the children anymore.</param>
        /// <param name="newSpecificPartition">Specific partition on new parent in which to put the child entity.</param>
        /// <returns>Child removed.</returns>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            if (parent is IBODevice series && child is IBOCamera)
            {
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    series.RemoveChild(child.EntityGuid);
                }

                if (specificPartition != null)
                {
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        specificPartition.RemoveChild(child.EntityGuid);
                    }
                }

                return true;
            }

            return false;
        }
    }
}
