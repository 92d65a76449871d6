// Stand-in for the directory client's partition contract (the framework assembly is not here): a partition and its members.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOPartition : IBOEntity
    {
        IList<Guid> Members { get; }

        bool AddChild(Guid child);

        bool RemoveChild(Guid child);

        /// <summary>
        /// Whether the logged on user has the privilege in this partition.
        /// </summary>
        bool LoggedOnUserHasPrivilege(Lantedor.Synergis.Common.Enumerations.Privilege privilege);

        /// <summary>
        /// The partitions directly below this one.
        /// </summary>
        List<Guid> ChildPartitions { get; }

        /// <summary>
        /// Whether the user (or user group) reaches the partition, directly or through one of its groups.
        /// </summary>
        bool IsAccessibleFrom(Guid privilegedEntity);

        /// <summary>
        /// The access the user (or user group) has on the partition and where it comes from.
        /// </summary>
        PartitionAccessInfo GetPartitionInfoForUser(Guid privilegedEntity);

        /// <summary>
        /// Gives the user (or user group) access to the partition.
        /// </summary>
        bool AddUserAccess(Guid privilegedEntity);

        /// <summary>
        /// Takes the partition's access from the user (or user group).
        /// </summary>
        bool RemoveUserAccess(Guid privilegedEntity);

        /// <summary>
        /// What the user's rights say of the privilege in this partition.
        /// </summary>
        Lantedor.Synergis.Common.Interfaces.DatastoreProxy.PrivilegeInfo UserHasEntityPrivilege(Guid user, Guid privilege);
    }
}
