// Stand-in for the SDK's entity query result (the framework assembly is not here): the guids an entity query found.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces
{
    public class WFEntityQueryResult
    {
        public WFEntityQueryResult()
        {
            Results = new List<Guid>();
            Successful = true;
            ReturnedEntitiesWithIndex = new Dictionary<Guid, long>();
        }

        /// <summary>
        /// The entities found, in the query's order, for the page asked for.
        /// </summary>
        public List<Guid> Results { get; }

        /// <summary>
        /// With ReturnIndexes, the entities found and their 1-based position among all the entities of the query's types.
        /// </summary>
        public Dictionary<Guid, long> ReturnedEntitiesWithIndex { get; }

        /// <summary>
        /// The number of entities that match the query, before paging.
        /// </summary>
        public int ResultCount { get; set; }

        /// <summary>
        /// False when the query failed; Results then holds nothing.
        /// </summary>
        public bool Successful { get; set; }
    }
}
