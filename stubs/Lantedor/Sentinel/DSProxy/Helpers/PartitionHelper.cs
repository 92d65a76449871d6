// Stand-in for the directory client's partition helpers (the framework assembly is not here): the partitions below an
// entity that a user (or user group) reaches.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.Helpers
{
    public static class PartitionHelper
    {
        /// <summary>
        /// The partitions directly below the entity (the root partitions below the system configuration) that the
        /// privileged entity can access: all of them for an administrator, else those it reaches.
        /// </summary>
        public static List<Guid> GetChildPartitions(IDatastoreProxy proxy, IBOEntity entity, IBOPrivilegedEntity privilegedEntity)
        {
            var result = new List<Guid>();
            if (proxy == null || entity == null)
            {
                return result;
            }
            IEnumerable<Guid> children = entity is IBOSystemConfiguration configuration ? configuration.RootPartitions
                : entity is IBOPartition partition ? partition.ChildPartitions : Enumerable.Empty<Guid>();
            foreach (Guid child in children)
            {
                var childPartition = proxy.EntityManager.GetEntity<IBOPartition>(child);
                if (childPartition != null && (privilegedEntity == null || privilegedEntity.IsAdministrator || childPartition.IsAccessibleFrom(privilegedEntity.EntityGuid)))
                {
                    result.Add(child);
                }
            }
            return result;
        }
    }
}
