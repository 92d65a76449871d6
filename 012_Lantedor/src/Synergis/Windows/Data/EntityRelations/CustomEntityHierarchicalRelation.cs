/*
 * Decides and applies parent-child links where the parent is a custom entity, using the parent's
 * type descriptor as the list of allowed child kinds. SupportsAdd runs the base rules first and
 * then the descriptor check, falling back to CustomEntityTypeDescriptor.Default when the parent
 * has no descriptor. AddChild repeats the descriptor check but returns false when the descriptor
 * is null. Adding and removing both write the child's guid into the parent's hierarchical children
 * and, when a partition is given, into that partition as well. Each method returns whether
 * anything changed.
 */
using System;
using System.Linq;

using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// This class contains all logic about hierarchical relations for Custom entities.
    /// Do not create an instance of this class directly.
    /// </summary>
    public class CustomEntityHierarchicalRelation : EntityRelation
    {
        public CustomEntityHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Registers every EntityType value as supported. Which children are actually accepted
            // is decided by the descriptor checks in AddChild and SupportsAdd.
            this.SupportedTypes.AddRange(Enum.GetValues(typeof(EntityType)).Cast<EntityType>());
        }

        /// <inheritdoc />
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            IBOCustomEntity customParent = parent as IBOCustomEntity;
            bool hierarchicalRelationHasChanged = false;

            if (customParent == null || child == null)
            {
                // This is not intended for use outside of custom entities
                return false;
            }
            if (customParent.TypeDescriptor == null)
            {
                // This is due to the fact that we don't want to add the EntityType.Camera and EntityType.Server in the static type descriptor
                return false;
            }

            // Custom entity children are matched by their CustomEntityType against
            // ChildCustomEntityTypesSupported, so custom entities of different custom types are
            // told apart. Every other child is matched by its EntityType against
            // ChildEntityTypesSupported; for example, a Camera child passes only if
            // EntityType.Camera is listed. A child whose Type is CustomEntity must implement
            // IBOCustomEntity, because the cast below throws otherwise.
            if (child.Type == EntityType.CustomEntity)
            {
                if (!customParent.TypeDescriptor.ChildCustomEntityTypesSupported.Contains(((IBOCustomEntity)child).CustomEntityType))
                {
                    return false;
                }
            }
            else
            {
                if (!customParent.TypeDescriptor.ChildEntityTypesSupported.Contains(child.Type))
                {
                    return false;
                }
            }

            // The guid is added to the parent before any partition work. Both branches set the
            // result to true, so a child that passes the type check always returns true, whatever
            // the partition reports.
            customParent.AddHierarchicalChildren(child.EntityGuid);
            if (specificPartition == null)
            {
                hierarchicalRelationHasChanged = true;
            }
            else
            {
                hierarchicalRelationHasChanged = true;
                hierarchicalRelationHasChanged |= specificPartition.AddChild(child.EntityGuid);
            }

            return hierarchicalRelationHasChanged;
        }

        /// <inheritdoc />
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            IBOCustomEntity customParent = parent as IBOCustomEntity;
            bool hierarchicalRelationHasChanged = false;

            if (customParent == null || child == null)
            {
                return false;
            }

            // Only Camera and CustomEntity children are detached from the parent's hierarchical
            // children, and only when the object implements the matching interface. Any other
            // child leaves the parent untouched but can still return true through the partition
            // step. No type descriptor is consulted here.
            switch (child.Type)
            {
                case EntityType.Camera:
                    if (child is IBOCamera)
                    {
                        customParent.RemoveHierarchicalChildren(child.EntityGuid);
                        hierarchicalRelationHasChanged = true;
                    }

                    break;

                case EntityType.CustomEntity:
                    if (child is IBOCustomEntity)
                    {
                        customParent.RemoveHierarchicalChildren(child.EntityGuid);
                        hierarchicalRelationHasChanged = true;
                    }

                    break;
            }

            // The child stays in its partition when it moves into the same partition (equal
            // EntityGuid), so a move between parents inside one partition does not drop it from
            // that partition.
            if (specificPartition != null)
            {
                if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                {
                    hierarchicalRelationHasChanged |= specificPartition.RemoveChild(child.EntityGuid);
                }
            }

            return hierarchicalRelationHasChanged;
        }

        /// <inheritdoc />
        public override bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            // The base rules are checked first, and insufficientPrivilege comes only from the base
            // call.
            if (!base.SupportsAdd(parent, child, sourceParent, out insufficientPrivilege))
            {
                return false;
            }

            IBOCustomEntity customParent = parent as IBOCustomEntity;
            if (customParent == null)
            {
                return false;
            }

            // A missing descriptor falls back to Default here, whereas AddChild returns false on a
            // null descriptor.
            CustomEntityTypeDescriptor typeDescriptor = customParent.TypeDescriptor ?? CustomEntityTypeDescriptor.Default;

            IBOCustomEntity customChild = child as IBOCustomEntity;
            if (customChild != null)
            {
                // This is a customEntity child, let the type descriptor pass out a dynamic check
                return typeDescriptor.ChildCustomEntityTypesSupported.Contains(((IBOCustomEntity)child).CustomEntityType);
            }

            // A child that is not a custom entity is accepted only when its EntityType is listed
            // in the descriptor.
            if (typeDescriptor.ChildEntityTypesSupported.Contains(child.Type))
            {
                return true;
            }

            return false;
        }
    }
}
