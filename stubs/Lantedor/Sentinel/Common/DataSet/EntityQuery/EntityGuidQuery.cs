// Stand-in for the SDK's entity queries (the framework assembly is not here): asks for given entities by guid (to fetch
// their properties in bulk); the result holds those that the directory has.
using System;
using System.Collections.Generic;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityGuidQuery : EntityQueryBase
    {
        public EntityGuidQuery()
        {
            QueryData = new Dictionary<Guid, EntityGuidQueryData>();
        }

        public Dictionary<Guid, EntityGuidQueryData> QueryData { get; }

        public void AddQuery(Guid entityGuid, EntityType entityType, ValidFlags validFlags)
        {
            if (QueryData.TryGetValue(entityGuid, out EntityGuidQueryData data))
            {
                data.ValidFlags |= validFlags;
            }
            else
            {
                QueryData.Add(entityGuid, new EntityGuidQueryData(entityGuid, entityType, validFlags));
            }
        }

        public override WFEntityQueryResult Execute(InProcessDirectory directory)
        {
            var result = new WFEntityQueryResult();
            foreach (Guid guid in QueryData.Keys)
            {
                DirectoryEntity entity = directory.Find(guid);
                if (entity != null && State.Matches(GetStates(entity)))
                {
                    result.Results.Add(guid);
                }
            }
            result.ResultCount = result.Results.Count;
            return result;
        }
    }
}
