using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Linq;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Handles all hierarchical relations for a specific pair of entity types.
    /// </summary>
    public abstract class EntityRelation
    {
        #region Fields

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace">The workspace</param>
        protected EntityRelation(IWorkspace workspace)
        {
            Workspace = workspace;
            Proxy = workspace.Proxy;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the supported entity types
        /// </summary>
        public List<EntityType> SupportedTypes
        {
            get { return m_supportedTypes; }
        }

        /// <summary>
        /// Datastore Proxy
        /// </summary>
        protected IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Workspace
        /// </summary>
        protected IWorkspace Workspace { get; private set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Adds the entities as children of each partition
        /// </summary>
        /// <param name="entities">The entity to evaluate</param>
        /// <param name="partitions">The Partitions collection to modify</param>
        /// <returns>True if ok and false if errors</returns>
        public static bool AddChildrenExpanded(IDatastoreProxy proxy, IList<Guid> entities, IList<IBOPartition> partitions)
        {
            if (proxy == null || entities.Count < 1)
            {
                return false;
            }

            var returnValue = false;

            // Ensure we have the children loaded
            var entityTypeQuery = new EntityTypeQuery();
            entityTypeQuery.QueryTypeData.Add(new EntityTypeQueryData(EntityType.Partition));
            proxy.EntityManager.ExecuteEntityQuery(entityTypeQuery);

            // Preload the entity & owner type for all the selected entities
            var entityGuidQuery = new EntityGuidQuery();
            foreach (var entity in entities)
            {
                var current = proxy.EntityManager.GetEntity<IBOEntity>(entity);
                if (current != null)
                {
                    entityGuidQuery.AddQuery(entity, current.Type, ValidFlags.Type | ValidFlags.Children | ValidFlags.Children_Status);
                }
            }
            proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

            // Preload all the children of any access point groups - this is a shortcoming of the Epsilon UI code which is used to add access point groups
            entityGuidQuery = new EntityGuidQuery();
            foreach (var entity in entities)
            {
                var current = proxy.EntityManager.GetEntity<IBOAccessPointGroup>(entity);
                if (current != null)
                {
                    foreach (var ac in current.Children)
                    {
                        entityGuidQuery.AddQuery(ac, EntityType.AccessPoint, ValidFlags.Children_Status | ValidFlags.Owner);
                    }
                }
            }
            proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

            // Now check each partition to see if it can be expanded to include the source entity
            foreach (var partition in partitions)
            {
                foreach (var entity in entities)
                {
                    returnValue |= partition.AddChild(entity);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Return the children
        /// </summary>
        /// <returns>Returns a collection of entities to expand</returns>
        public static List<Guid> ExpandChildrenForAdding(IDatastoreProxy proxy, IList<Guid> areaGuids, IList<Guid> roleGuids)
        {
            var retVal = new List<Guid>();
            if (proxy == null)
                return retVal;

            // Ensure we have the children loaded
            var entityTypeQuery = new EntityTypeQuery();
            entityTypeQuery.QueryTypeData.Add(new EntityTypeQueryData(EntityType.Partition));
            proxy.EntityManager.ExecuteEntityQuery(entityTypeQuery);

            // Preload all the entities within the area hierarchy
            var typesToExpand = (IEnumerable<EntityType>)Enum.GetValues(typeof(EntityType));
            if (proxy.EntityManager.ExpandHierarchy(areaGuids, new List<Guid>(), typesToExpand.ToArray()) != null)
            {
                retVal.AddRange(proxy.EntityManager.ExpandHierarchy(areaGuids, new List<Guid>(), typesToExpand.ToArray()));
            }

            // Preload all the entities within the role hierarchy
            foreach (var entity in roleGuids)
            {
                var current = proxy.EntityManager.GetEntity<IBORole>(entity);
                if (current != null)
                {
                    retVal.AddRange(current.Children);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Return the children
        /// </summary>
        public static HashSet<Guid> ExpandChildrenForRemoving(IDatastoreProxy proxy, IList<Guid> areaGuids, IList<Guid> roleGuids)
        {
            var retVal = new HashSet<Guid>();
            if (proxy == null)
                return retVal;

            // Preload all the entities within the area hierarchy
            var typesToExpand = (IEnumerable<EntityType>)Enum.GetValues(typeof(EntityType));

            if (proxy.EntityManager.ExpandHierarchy(areaGuids, new List<Guid>(), typesToExpand.ToArray())!= null)
            {
                retVal.UnionWith(proxy.EntityManager.ExpandHierarchy(areaGuids, new List<Guid>(), typesToExpand.ToArray()));
            }

            // Preload all the entities within the role hierarchy
            foreach (var entity in roleGuids)
            {
                var current = proxy.EntityManager.GetEntity<IBORole>(entity);
                if (current != null)
                {
                    current.GetAllChildren(retVal, true);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gets the membership of the entity
        /// </summary>
        /// <param name="proxy">datastore proxy</param>
        /// <param name="entity">the entity</param>
        /// <returns>The partitions upward the hierarchical tree</returns>
        public static List<Guid> GetInheritedPartitionMembership(IDatastoreProxy proxy, IBOEntity entity)
        {
            var returnList = new List<Guid>();
            var parentGuids = new List<Guid>();

            if (entity != null && entity.GetAllParents(ref parentGuids, false))
            {
                foreach (var parentGuid in parentGuids)
                {
                    var parent = proxy.EntityManager.GetEntity<IBOEntity>(parentGuid);
                    if (parent != null)
                    {
                        foreach (var p in parent.Partitions)
                        {
                            if (!returnList.Contains(p))
                            {
                                returnList.Add(p);
                            }
                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Gets the manager of relations for a specific entity type.
        /// </summary>
        /// <param name="type">The entity type.</param>
        /// <param name="workspace">The workspace.</param>
        /// <returns></returns>
        public static EntityRelation GetManager(EntityType type, IWorkspace workspace)
        {
            EntityRelation retVal = null;
            switch (type)
            {
                case EntityType.AccessPoint:
                    retVal = new AccessPointHierarchicalRelation(workspace);
                    break;
                case EntityType.Area:
                    retVal = new AreaHierarchicalRelation(workspace);
                    break;
                case EntityType.CardHolder:
                    retVal = new CardholderHierarchicalRelation(workspace);
                    break;
                case EntityType.CardholderGroup:
                    retVal = new CardholderGroupHierarchicalRelation(workspace);
                    break;
                case EntityType.Device:
                    retVal = new DeviceHierarchicalRelation(workspace);
                    break;
                case EntityType.Door:
                    retVal = new DoorHierarchicalRelation(workspace);
                    break;
                case EntityType.ElevatorExternalReaderGroup:
                    retVal = new AccessPointGroupHierarchicalRelation(workspace);
                    break;
                case EntityType.IntrusionArea:
                    retVal = new IntrusionAreaHierarchicalRelation(workspace);
                    break;
                case EntityType.LprUnit:
                    retVal = new LprUnitHierarchicalRelation(workspace);
                    break;
                case EntityType.Network:
                    retVal = new NetworkHierarchicalRelation(workspace);
                    break;
                case EntityType.Partition:
                    retVal = new PartitionHierarchicalRelation(workspace);
                    break;
                case EntityType.SystemConfiguration:
                    retVal = new SystemConfigurationHierarchicalRelation(workspace);
                    break;
                case EntityType.User:
                    retVal = new UserGroupHierarchicalRelation(workspace);
                    break;
                case EntityType.PedestrianGateGroup:
                    retVal = new AccessPointGroupHierarchicalRelation(workspace);
                    break;
                case EntityType.ParkingZone:
                    retVal = new ParkingZoneHierarchicalRelation(workspace);
                    break;
                case EntityType.CustomEntity:
                    retVal = new CustomEntityHierarchicalRelation(workspace);
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Remove any children from the entity list
        /// </summary>
        /// <param name="proxy">The Datastore proxy</param>
        /// <param name="entities">The entities to check</param>
        /// <param name="partitions"></param>
        /// <returns></returns>
        public static bool RemoveChildrenExpanded(IDatastoreProxy proxy, HashSet<Guid> entities, IList<IBOPartition> partitions)
        {
            if (proxy == null)
            {
                return false;
            }
            var returnValue = false;

            var entityGuidQuery = new EntityGuidQuery();
            foreach (var current in entities)
            {
                var entity = proxy.EntityManager.GetEntity<IBOEntity>(current);
                if (entity != null)
                {
                    entityGuidQuery.AddQuery(current, entity.Type, ValidFlags.Type | ValidFlags.Children | ValidFlags.Children_Status);
                }
            }
            proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);

            // Preload all the children of any access point groups - this is a shortcoming of the Epsilon UI code which is used to add access point groups
            entityGuidQuery = new EntityGuidQuery();
            foreach (var entity in entities)
            {
                var current = proxy.EntityManager.GetEntity<IBOAccessPointGroup>(entity);
                if (current != null)
                {
                    foreach (var ac in current.Children)
                    {
                        entityGuidQuery.AddQuery(ac, EntityType.AccessPoint, ValidFlags.Children_Status | ValidFlags.Owner);
                    }
                }
            }
            proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);


            // Now remove the source entities from each partition
            foreach (var partition in partitions)
            {
                foreach (var entity in entities)
                {
                    returnValue |= partition.RemoveChild(entity);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Add a child to a parent.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <returns>true for success, false if an error occurs.</returns>
        public bool AddChild(IBOEntity parent, IBOEntity child)
        {
            return AddChild(parent, child, null);
        }

        /// <summary>
        /// Add a child to a parent.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="specificPartition">The specific partition in which the child should belong (None for all).</param>
        /// <returns>true for success, false if an error occurs.</returns>
        public virtual bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            return false;
        }

        /// <summary>
        /// Fills the data query that will be executed to prefetch child/parent(s) entities.
        /// Default does nothing
        /// </summary>
        /// <param name="query">Query to fill.</param>
        /// <param name="child">The entity created.</param>
        /// <param name="parent">The parent entity.</param>
        /// <param name="queryId">The query id</param>
        public virtual void FillPrefetchQuery(EntityGuidQuery query, IBOEntity child, IBOEntity parent, int queryId)
        {
            
        }

        /// <summary>
        /// Prefetches all the children and the parent
        /// </summary>
        /// <param name="children">The children to prefetch into the datastore</param>
        /// <param name="parent">The parent</param>
        /// <param name="workspace">The workspace</param>
        public static void Prefetch(IEnumerable<IBOEntity> children, IBOEntity parent, IWorkspace workspace)
        {
            if (children == null || parent == null || workspace == null || workspace.Proxy == null)
            {
                return;
            }

            var relation = GetManager(parent.Type, workspace);
            if (relation == null)
            {
                return;
            }

            int queryId = 0;
            while(true)
            {
                var query = new EntityGuidQuery();
                foreach (var child in children)
                {
                    relation.FillPrefetchQuery(query, child, parent, queryId);
                }
                if(query.QueryData.Count > 0)
                {
                    workspace.Proxy.EntityManager.ExecuteEntityQuery(query);  
                }
                else
                {
                    break;
                }
                queryId++;
            }
        }

        /// <summary>
        /// Remove a child from a parent.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <returns>true for success, false if an error occurs.</returns>
        public bool RemoveChild(IBOEntity parent, IBOEntity child)
        {
            return RemoveChild(parent, child, null, null, null);
        }

        /// <summary>
        /// Remove the parent-child relation.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="newParent">The new parent.</param>
        /// <returns>true for success, false if an error occurs.</returns>
        public bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent)
        {
            return RemoveChild(parent, child, newParent, null, null);
        }

        /// <summary>
        /// Remove a child from a parent.
        /// </summary>
        /// <param name="parent">The parent entity.</param>
        /// <param name="child">The child entity.</param>
        /// <param name="newParent">The new parent.</param>
        /// <param name="specificPartition">The specific partition from which the child should be removed (None for all).</param>
        /// <param name="newSpecificPartition">The new specific partition.</param>
        /// <returns>true for success, false if an error occurs.</returns>
        public virtual bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            return false;
        }

        /// <summary>
        /// Indicates if the parent-child pair can be linked.
        /// </summary>
        /// <param name="parent">The potential parent's type.</param>
        /// <param name="child">The potential child's type.</param>
        /// <param name="sourceParent">Non-null if this is a row header</param>
        /// <returns>true if can be linked, false if not.</returns>
        public bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent = null)
        {
            bool insufficientPrivilege = false;
            return SupportsAdd(parent, child, sourceParent, out insufficientPrivilege);
        }


        /// <summary>
        /// Indicates if the parent-child pair can be linked.
        /// </summary>
        /// <param name="parent">The potential parent's type.</param>
        /// <param name="child">The potential child's type.</param>
        /// <returns>true if can be linked, false if not.</returns>
        public virtual bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            insufficientPrivilege = false;
            if (parent == null || child == null)
            {
                return false;
            }

            if (parent.Shared || child.Shared)
            {
                return false;
            }

            if (parent.Synchronised)
            {
                // A synchronised parent only accepts a local camera when it is owned by an alarm system
                if (child.Synchronised || child.Type != EntityType.Camera || parent.Owners.MasterRoleType != ExternalSystemType.AlarmSystem)
                {
                    return false;
                }
            }

            if (parent.EntityGuid == Guids.SystemPartition)
            {
                return false;
            }

            if (!SupportedTypes.Contains(child.Type))
            {
                return false;
            }

            if (!HasAccess(parent, child))
            {
                insufficientPrivilege = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Indicates if the given parent has access to the child - if so he can do a copy/paste
        /// </summary>
        /// <param name="parent">The target parent</param>
        /// <param name="child">The child to check</param>
        /// <returns>true if can be linked, false if not.</returns>
        protected virtual bool HasAccess(IBOEntity parent, IBOEntity child)
        {
            return Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.ViewEntity, parent.EntityGuid) && Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.ViewEntity, child.EntityGuid);
        }

        /// <summary>
        /// Determines if you can copy a child to a focused parent - Does not use the clipboard
        /// </summary>
        /// <param name="parent">The parent to paste in</param>
        /// <param name="child">The child to paste</param>
        /// <param name="specificParentPartition">The target specific parent</param>
        /// <returns></returns>
        public virtual bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition)
        {
            bool insufficientPrivilege = false;
            return SupportsCopy(parent, child, specificParentPartition, out insufficientPrivilege);
        }

        /// <summary>
        /// Determines if you can copy a child to a focused parent - Does not use the clipboard
        /// </summary>
        /// <param name="parent">The parent to paste in</param>
        /// <param name="child">The child to paste</param>
        /// <param name="specificParentPartition">The target specific parent</param>
        /// <param name="insufficientPrivilege">If operation is not supported because of the user does not have the appropriate privilege, this value is set to true. </param>
        /// <returns></returns>
        public virtual bool SupportsCopy(IBOEntity parent, IBOEntity child, Guid specificParentPartition, out bool insufficientPrivilege)
        {
            insufficientPrivilege = false;
            if (child == null)
            {
                return false;
            }

            if (specificParentPartition == Guid.Empty && child.HierarchicalParents.Contains(Guids.SystemConfiguration)) // = Anyone
            {
                return false;
            }
            return SupportsAdd(parent, child, null, out insufficientPrivilege);
        }

        /// <summary>
        /// Indicates if the parent-child pair can be unlinked.
        /// </summary>
        /// <param name="parent">The potential parent's guid.</param>
        /// <param name="child">The potential child's guid.</param>
        /// <returns>true if can be unlinked, false if not.</returns>
        public virtual bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            if (parent == null || child == null)
            {
                return false;
            }

            if (parent.Synchronised)
            {
                // A synchronised parent only releases a local camera when it is owned by an alarm system
                if (child.Synchronised || child.Type != EntityType.Camera || parent.Owners.MasterRoleType != ExternalSystemType.AlarmSystem)
                {
                    return false;
                }
            }

            if (parent.EntityGuid == Guids.SystemPartition)
            {
                return false;
            }

            if (!HasAccess(parent, child))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Private fields
        private readonly List<EntityType> m_supportedTypes = new List<EntityType>();
        #endregion
    }
}
