// Stand-in for the directory client's prefetch helpers (the framework assembly is not here): loads a list of entities
// into the proxy's cache before they are read one by one.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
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
