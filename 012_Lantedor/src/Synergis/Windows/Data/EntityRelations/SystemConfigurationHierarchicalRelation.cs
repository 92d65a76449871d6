using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// Relation of the system configuration and the entities below it: the system configuration holds them through the
    /// root partition (the entities anyone may see), as the partition relation does.
    /// </summary>
    public class SystemConfigurationHierarchicalRelation : EntityRelation
    {
        #region Fields

        private readonly PartitionHierarchicalRelation m_rootPartitionRelation;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemConfigurationHierarchicalRelation"/> class.
        /// </summary>
        public SystemConfigurationHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            m_rootPartitionRelation = new PartitionHierarchicalRelation(workspace);
            SupportedTypes.AddRange(m_rootPartitionRelation.SupportedTypes);
        }

        #endregion Constructors

        #region EntityRelation Members

        /// <summary>
        /// Adds a child to the system configuration, that is to the root partition.
        /// </summary>
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            if (parent == null || parent.EntityGuid != Guids.SystemConfiguration)
                return false;

            return m_rootPartitionRelation.AddChild(Proxy.EntityManager.GetEntity<IBOPartition>(Guids.RootPartition), child, specificPartition);
        }

        /// <summary>
        /// Removes a child from the system configuration, that is from the root partition.
        /// </summary>
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            if (parent == null || parent.EntityGuid != Guids.SystemConfiguration)
                return false;

            return m_rootPartitionRelation.RemoveChild(parent, child, newParent, specificPartition, newSpecificPartition);
        }

        #endregion EntityRelation Members
    }
}
