// Stand-in for the directory client's helpers (not available here): gathers entities and fetches them from the
// directory in one query when it is disposed, with the details of its level.
using System;
using System.Collections.Generic;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Directory.Proxy.Helpers.PrefetchMethods
{
    public sealed class PrefetchEntities : IDisposable
    {
        readonly IDatastoreProxy m_proxy;
        readonly PrefetchDetailsLevel m_level;
        readonly HashSet<Guid> m_entities = new HashSet<Guid>();

        public PrefetchEntities(IDatastoreProxy proxy, PrefetchDetailsLevel level)
        {
            m_proxy = proxy;
            m_level = level;
        }

        public void AddRange(IEnumerable<Guid> entities)
        {
            m_entities.UnionWith(entities);
        }

        public void Dispose()
        {
            if (m_proxy != null && m_entities.Count > 0)
            {
                PrefetchHelper.PrefetchEntitiesStandard(m_proxy, m_entities, m_level == PrefetchDetailsLevel.HealthInformation ? ValidFlags.State : ValidFlags.Name);
            }
            m_entities.Clear();
        }
    }
}
