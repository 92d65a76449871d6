// Stand-in for the SDK's entity queries (the framework assembly is not here): finds the access point groups (areas,
// unique devices, ...) of some types that are linked to given entities: an entity is linked when it holds one of
// them as a member or names one in its "map" attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class AccessPointGroupPageQuery : EntityPageQuery
    {
        public AccessPointGroupPageQuery(EntityType type)
            : this(new[] { type })
        {
        }

        public AccessPointGroupPageQuery(IEnumerable<EntityType> types)
        {
            EntityTypes.AddRange(types);
        }

        /// <summary>
        /// The entities the groups found must be linked to; none means any.
        /// </summary>
        public List<Guid> Links { get; set; }

        public override WFEntityQueryResult Execute(InProcessDirectory directory)
        {
            WFEntityQueryResult found = base.Execute(directory);
            if (Links == null || Links.Count == 0)
            {
                return found;
            }
            var result = new WFEntityQueryResult();
            foreach (Guid guid in found.Results)
            {
                DirectoryEntity entity = directory.Find(guid);
                Guid map;
                if (entity != null && (entity.Members.Intersect(Links).Any() || (Guid.TryParse(entity["map"], out map) && Links.Contains(map))))
                {
                    result.Results.Add(guid);
                }
            }
            result.ResultCount = result.Results.Count;
            return result;
        }
    }
}
