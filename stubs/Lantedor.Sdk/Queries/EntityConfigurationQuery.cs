// Stand-in for the directory server's client API (not available here): lists the guids of the directory's entities
// whose type is in EntityTypeFilter (all types when it is empty); it fails while the engine is not logged on.
using System;
using System.Collections.Generic;
using System.Data;
using Lantedor.DirectoryServer;

namespace Lantedor.Sdk.Queries
{
    public class EntityConfigurationQuery : ReportQuery
    {
        readonly Engine m_engine;

        internal EntityConfigurationQuery(Engine engine)
        {
            m_engine = engine;
        }

        public List<EntityType> EntityTypeFilter { get; } = new List<EntityType>();

        public override QueryCompletedEventArgs Query()
        {
            var data = new DataTable("EntityConfiguration");
            data.Columns.Add("Guid", typeof(Guid));
            if (!m_engine.IsConnected)
            {
                return new QueryCompletedEventArgs(false, data);
            }
            foreach (DirectoryEntity entity in m_engine.Directory.Entities)
            {
                EntityType type;
                if (EntityTypeFilter.Count == 0 || (Enum.TryParse(entity.Type, out type) && EntityTypeFilter.Contains(type)))
                {
                    data.Rows.Add(entity.Guid);
                }
            }
            return new QueryCompletedEventArgs(true, data);
        }
    }
}
