namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;

    /// <summary>
    /// Hierarchical relation for CardholderGroup
    /// </summary>
    public sealed class CardholderGroupHierarchicalRelation : EntityRelation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderGroupHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        public CardholderGroupHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            SupportedTypes.Add(Common.Enumerations.EntityType.CardholderGroup);
            SupportedTypes.Add(Common.Enumerations.EntityType.Cardholder);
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
            var added = false;
            if (parent is IBOCardholderGroup group && SupportedTypes.Contains(child.Type))
            {
                if (!group.Children.Contains(child.EntityGuid))
                {
                    group.AddChild(child.EntityGuid);
                    added = true;
                }

                if (specificPartition != null)
                {
                    added |= specificPartition.AddChild(child.EntityGuid);
                }
            }

            return added;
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
            bool removed = false;
            if (parent is IBOCardholderGroup group && SupportedTypes.Contains(child.Type))
            {
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    if (group.Children.Contains(child.EntityGuid))
                    {
                        group.RemoveChild(child.EntityGuid);
                        removed = true;
                    }
                }

                if (specificPartition != null)
                {
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        removed |= specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Says if you can add a child to a parent.
        /// </summary>
        /// <param name="parent">Parent entity.</param>
        /// <param name="child">Child entity.</param>
        /// <param name="sourceParent">Parent entity of the moving child.</param>
        /// <param name="insufficientPrivilege">True if user has insufficient privilege to add a child.</param>
        /// <returns>True if supports add.</returns>
        public override bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            insufficientPrivilege = false;
            if (parent != null && child != null)
            {
                if (child.EntityGuid == Common.Guids.AllCardholders)
                {
                    return false;
                }

                return base.SupportsAdd(parent, child, sourceParent, out insufficientPrivilege);
            }

            return false;
        }
    }
}
