namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;

    /// <summary>
    /// Hierarchical relation for Cardholder
    /// </summary>
    public sealed class CardholderHierarchicalRelation : EntityRelation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderHierarchicalRelation"/> class.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        public CardholderHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            SupportedTypes.Add(Common.Enumerations.EntityType.CredentialEntity);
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
            if (parent is IBOCardholder cardholder && SupportedTypes.Contains(child.Type))
            {
                if (!cardholder.Credentials.Contains(child.EntityGuid))
                {
                    cardholder.AddCredential(child.EntityGuid);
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
            if (parent is IBOCardholder cardholder && SupportedTypes.Contains(child.Type))
            {
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    if (cardholder.Credentials.Contains(child.EntityGuid))
                    {
                        cardholder.RemoveCredential(child.EntityGuid);
                    }

                    removed = true;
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
        /// Supports Copy.
        /// </summary>
        /// <param name="parent">Child source entity.</param>
        /// <param name="child">Child target entity.</param>
        /// <param name="specificParentPartition">Specific partition id in which we copy child.</param>
        /// <returns>Support copy.</returns>
        public override bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
        {
            return false;
        }
    }
}
