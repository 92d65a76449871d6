// Stand-in for the directory client's queries (the framework assembly is not here): the entities of some types, answered
// from the in-process directory.
using System.Collections.Generic;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityTypeQuery : EntityQueryBase
    {
        public List<EntityTypeQueryData> QueryTypeData { get; } = new List<EntityTypeQueryData>();

        public override WFEntityQueryResult Execute(InProcessDirectory directory)
        {
            var result = new WFEntityQueryResult();
            foreach (DirectoryEntity entity in directory.Entities)
            {
                if (QueryTypeData.Any(data => data.EntityType == GetEntityType(entity)))
                {
                    result.Results.Add(entity.Guid);
                }
            }
            result.ResultCount = result.Results.Count;
            return result;
        }
    }
}
