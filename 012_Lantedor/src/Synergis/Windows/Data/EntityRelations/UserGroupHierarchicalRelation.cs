namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    using Lantedor.Sentinel.DSProxy.Helpers;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;

    /// <summary>
    /// Entity hierarchical relation
    /// </summary>
    public sealed class UserGroupHierarchicalRelation : EntityRelation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="UserGroupHierarchicalRelation"/>.
        /// </summary>
        /// <param name="workspace">The Sentinel workspace.</param>
        public UserGroupHierarchicalRelation(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace) : base(workspace)
        {
            SupportedTypes.Add(EntityType.User);
            SupportedTypes.Add(EntityType.UserGroup);
        }

        #endregion Constructors

        #region EntityRelation Members

        /// <summary>
        /// Adds a child to its new entity parent.
        /// </summary>
        /// <param name="parent">Child's new parent.</param>
        /// <param name="child">The child to add.</param>
        /// <param name="specificPartition">The partition for which the move needs to be evaluated (null = current logged on partition)</param>
        /// <returns></returns>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            bool needSave = false;

            if (parent is IBOUserGroup && SupportedTypes.Contains(child.Type))
            {
                IBOUserGroup userGroup = (IBOUserGroup)parent;

                if (!userGroup.Children.Contains(child.EntityGuid))
                {
                    userGroup.AddChild(child.EntityGuid);
                    needSave = true;
                }

                if (specificPartition != null)
                {
                    needSave |= specificPartition.AddChild(child.EntityGuid);
                }
            }

            return needSave;
        }

        /// <summary>
        /// Removes a child from its parent (i.e.: the parent is removing the child).
        /// </summary>
        /// <param name="parent">The parent</param>
        /// <param name="child">The child to remove.</param>
        /// <param name="newParent"> The new parent where the entity is referenced.</param>
        /// <param name="specificPartition">Specify the partition for which we want to remove the relation. If the relation do not support multi partition, value is null.(Partition removed from)</param>
        /// <param name="newSpecificPartition">Specify the partition in which the new the relation occurs. If the relation do not support multi partition, value is null.(Partition added to). (This is null when the child's partition is being removed since we always keep the child's partition).</param>
        /// <returns></returns>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            bool needSave = false;

            if (parent is IBOUserGroup && SupportedTypes.Contains(child.Type))
            {
                // Remove in the global list
                if (newParent == null || (parent.EntityGuid != newParent.EntityGuid))
                {
                    IBOUserGroup userGroup = (IBOUserGroup)parent;

                    if (userGroup.Children.Contains(child.EntityGuid))
                    {
                        userGroup.RemoveChild(child.EntityGuid);
                        needSave = true;
                    }
                }

                // Remove the specific partition case
                if (specificPartition != null)
                {
                    if (newSpecificPartition == null || (specificPartition.EntityGuid != newSpecificPartition.EntityGuid))
                    {
                        needSave |= specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
            }

            return needSave;
        }

        /// <summary>
        /// This indicates if the relation supports the 'Add' operation.
        /// </summary>
        /// <param name="destinationParent"></param>
        /// <param name="child"></param>
        /// <param name="sourceParent"></param>
        /// <param name="insufficientPrivilege">Specify if the move is not possible due to insufficient privilege</param>
        /// <returns></returns>
        public override bool SupportsAdd(IBOEntity destinationParent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            insufficientPrivilege = false;

            if (child.EntityGuid == Guids.Administrator || child.EntityGuid == Guids.Administrators)
                return false;

            //Privileged entity can be assigned to user group if and only if they have privilege on that user group
            IBOPrivilegedEntity privilegedEntityChild = child as IBOPrivilegedEntity;
            IBOUserGroup parentUserGroup = destinationParent as IBOUserGroup;
            IBOUserGroup sourceUserGroup = sourceParent as IBOUserGroup;

            if (parentUserGroup != null && privilegedEntityChild != null)
            {
                if (PrivilegeHelper.IsPrivilegedEntityMoveForbidden(Proxy, privilegedEntityChild, parentUserGroup, sourceUserGroup))
                {
                    insufficientPrivilege = true;
                    return false;
                }
            }

            return base.SupportsAdd(destinationParent, child, sourceParent, out insufficientPrivilege);
        }

        public override bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition, out bool insufficientPrivilege)
        {
            insufficientPrivilege = false;

            if (child.EntityGuid == Guids.Administrator || child.EntityGuid == Guids.Administrators)
                return false;

            return base.SupportsCopy(parent, child, specificParentPartition, out insufficientPrivilege);
        }

        #endregion EntityRelation Members
    }
}
