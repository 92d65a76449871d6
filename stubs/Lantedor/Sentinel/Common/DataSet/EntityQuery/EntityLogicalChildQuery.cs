// Stand-in for the SDK's entity queries (the framework assembly is not here): the logical children (members) of the entities
// asked for, only those of one partition when one is given.
using System;
using System.Collections.Generic;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Interfaces;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityLogicalChildQuery : EntityQueryBase
    {
        public EntityLogicalChildQuery()
        {
            QueryData = new Dictionary<Guid, EntityGuidQueryData>();
        }

        /// <summary>
        /// The entities whose children are found.
        /// </summary>
        public Dictionary<Guid, EntityGuidQueryData> QueryData { get; set; }

        /// <summary>
        /// The partition the children found are members of; Guid.Empty for any.
        /// </summary>
        public Guid SpecificPartition { get; set; }

        public override WFEntityQueryResult Execute(InProcessDirectory directory)
        {
            var result = new WFEntityQueryResult();
            DirectoryEntity partition = SpecificPartition != Guid.Empty ? directory.Find(SpecificPartition) : null;
            foreach (Guid parentGuid in QueryData.Keys)
            {
                DirectoryEntity parent = directory.Find(parentGuid);
                if (parent == null)
                {
                    continue;
                }
                foreach (Guid member in parent.Members)
                {
                    DirectoryEntity child = directory.Find(member);
                    if (child == null || result.Results.Contains(member) || !State.Matches(GetStates(child)))
                    {
                        continue;
                    }
                    if (SpecificPartition != Guid.Empty && (partition == null || !partition.Members.Contains(member)))
                    {
                        continue;
                    }
                    result.Results.Add(member);
                }
            }
            result.ResultCount = result.Results.Count;
            return result;
        }
    }
}
