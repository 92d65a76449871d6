// Stand-in for the SDK's entity queries (the framework assembly is not here): one entity asked for by an EntityGuidQuery,
// with the properties (valid flags) to fetch.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public sealed class EntityGuidQueryData
    {
        public EntityGuidQueryData(Guid entityGuid, EntityType entityType, ValidFlags validFlags)
        {
            EntityGuid = entityGuid;
            EntityType = entityType;
            ValidFlags = validFlags;
        }

        public Guid EntityGuid { get; }

        public EntityType EntityType { get; }

        public ValidFlags ValidFlags { get; set; }
    }
}
