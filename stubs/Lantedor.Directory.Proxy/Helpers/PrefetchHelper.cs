// Stand-in for the directory client's prefetch helpers (the framework assembly is not here): loads a list of entities
// into the proxy's cache before they are read one by one.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Directory.Proxy.Helpers
{
    public static class PrefetchHelper
    {
        /// <summary>
        /// Loads the entities with their standard (valid) parts.
        /// </summary>
        public static void PrefetchEntitiesStandard(IDatastoreProxy proxy, IEnumerable<Guid> entities)
        {
            PrefetchEntitiesStandard(proxy, entities, ValidFlags.Valid);
        }

        public static void PrefetchEntitiesStandard(IDatastoreProxy proxy, IEnumerable<Guid> entities, ValidFlags flags)
        {
            foreach (Guid entity in entities)
            {
                proxy.EntityManager.EntityExist(entity, true);
            }
        }

        /// <summary>
        /// Loads the entities, all of one type, with the given parts.
        /// </summary>
        public static void PrefetchEntitiesStandard(IDatastoreProxy proxy, IEnumerable<Guid> entities, EntityType type, ValidFlags flags)
        {
            var query = new EntityGuidQuery();
            foreach (Guid entity in entities)
            {
                query.AddQuery(entity, type, flags);
            }
            if (query.QueryData.Count > 0)
            {
                proxy.EntityManager.EntityQuery(query);
            }
        }

        /// <summary>
        /// Loads the entities, all of one type, with the given parts, then the related entities that each of the fillers
        /// adds to a second query for each entity.
        /// </summary>
        public static void PrefetchEntitiesWithRelation(IDatastoreProxy proxy, IEnumerable<Guid> entities, ValidFlags flags, EntityType type, IList<Action<Guid, EntityGuidQuery>> relationFillers)
        {
            List<Guid> guids = new List<Guid>(entities);
            PrefetchEntitiesStandard(proxy, guids, type, flags);
            var related = new EntityGuidQuery();
            foreach (Guid entity in guids)
            {
                foreach (Action<Guid, EntityGuidQuery> filler in relationFillers)
                {
                    filler(entity, related);
                }
            }
            if (related.QueryData.Count > 0)
            {
                proxy.EntityManager.EntityQuery(related);
            }
        }

        /// <summary>
        /// Loads all the entities that the application sees, with the given parts; returns them.
        /// </summary>
        public static IList<Guid> PrefetchEntitiesStandard(IDatastoreProxy proxy, Guid application, ValidFlags flags)
        {
            var query = new Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityTypeQuery();
            foreach (EntityType type in Enum.GetValues(typeof(EntityType)))
            {
                query.QueryTypeData.Add(new Lantedor.Sentinel.Common.DataSet.EntityQuery.EntityTypeQueryData(type));
            }
            IList<Guid> entities = proxy.EntityManager.ExecuteEntityQuery(query).Results;
            PrefetchEntitiesStandard(proxy, entities, flags);
            return entities;
        }

        /// <summary>
        /// The properties that the standard prefetch loads.
        /// </summary>
        public const ValidFlags PROPERTY_MASK_DEFAULT = ValidFlags.Name | ValidFlags.LogicalId | ValidFlags.Description;
    }
}
