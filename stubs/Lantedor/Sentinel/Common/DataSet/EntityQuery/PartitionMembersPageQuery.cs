// Stand-in for the SDK's entity queries (the framework assembly is not here): the members of one partition, found and paged
// like an EntityPageQuery.
using System;
using Lantedor.DirectoryServer;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class PartitionMembersPageQuery : EntityPageQuery
    {
        /// <summary>
        /// The partition whose members are found.
        /// </summary>
        public new Guid Partition { get; set; }

        protected override bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            DirectoryEntity partition = directory.Find(Partition);
            return partition != null && partition.Members.Contains(entity.Guid) && base.IsInScope(directory, entity);
        }
    }
}
