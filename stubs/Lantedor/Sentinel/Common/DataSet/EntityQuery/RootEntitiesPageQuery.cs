// Stand-in for the SDK's entity queries (the framework assembly is not here): the entities at the top of a hierarchy (held by
// no group of that hierarchy), of one partition when one is given, found and paged like an EntityPageQuery.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public abstract class RootEntitiesPageQuery : EntityPageQuery
    {
        /// <summary>
        /// The partition whose members are found; Guid.Empty for any.
        /// </summary>
        public Guid SpecificPartition { get; set; }

        /// <summary>
        /// The types of the entities that make an entity a non-root one by holding it.
        /// </summary>
        protected abstract IEnumerable<EntityType> HolderTypes { get; }

        protected override bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            if (SpecificPartition != Guid.Empty)
            {
                DirectoryEntity partition = directory.Find(SpecificPartition);
                if (partition == null || !partition.Members.Contains(entity.Guid))
                {
                    return false;
                }
            }
            if (HolderTypes.Any(type => directory.OfType(type.ToString()).Any(holder => holder.Members.Contains(entity.Guid))))
            {
                return false;
            }
            return base.IsInScope(directory, entity);
        }
    }
}
