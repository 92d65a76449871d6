// Stand-in for the directory client's queries (the framework assembly is not here): one entity type an EntityTypeQuery asks for.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityTypeQueryData
    {
        public EntityTypeQueryData(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; }
    }
}
