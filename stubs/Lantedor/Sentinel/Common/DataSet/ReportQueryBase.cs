// Stand-in for the SDK's report queries (the framework assembly is not here): the entities a report query is about,
// how the report runs it, and how the in-process directory answers it (stubs/Lantedor/DirectoryServer).
using System;
using System.Collections.Generic;
using Lantedor.DirectoryServer;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet
{
    public abstract class ReportQueryBase : QueryBase
    {
        /// <summary>
        /// The entities to report on, by their id.
        /// </summary>
        public Dictionary<Guid, ReportQueryData> QueryEntities { get; } = new Dictionary<Guid, ReportQueryData>();

        /// <summary>
        /// The entities whose members (recursively) the query is about, less the excluded ones.
        /// </summary>
        public List<Guid> ExpandedEntities { get; } = new List<Guid>();

        public List<Guid> ExcludedEntities { get; } = new List<Guid>();

        public QueryMode QueryMode { get; set; }

        /// <summary>
        /// Whether only the number of results is wanted.
        /// </summary>
        public bool GetOnlyTotalCount { get; set; }

        public Guid UserToImpersonate { get; set; }

        public void SetExpansion(IEnumerable<Guid> included, IEnumerable<Guid> excluded)
        {
            ExpandedEntities.Clear();
            ExcludedEntities.Clear();
            if (included != null)
            {
                ExpandedEntities.AddRange(included);
            }
            if (excluded != null)
            {
                ExcludedEntities.AddRange(excluded);
            }
        }

        public void AddEntityToQuery(Guid entity, EntityType type)
        {
            QueryEntities[entity] = new ReportQueryData(entity, type);
        }

        /// <summary>
        /// The answer of the in-process directory to the query.
        /// </summary>
        public virtual System.Data.DataSet Execute(InProcessDirectory directory)
        {
            throw new NotSupportedException("The in-process directory does not answer " + GetType().Name + ".");
        }

        public class ReportQueryData
        {
            public ReportQueryData(Guid entityGuid, EntityType entityType)
            {
                EntityGuid = entityGuid;
                EntityType = entityType;
            }

            public Guid EntityGuid { get; }

            public EntityType EntityType { get; }
        }
    }
}
