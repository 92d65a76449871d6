// Stand-in for the SDK's entity queries (the framework assembly is not here): the applications (connected client programs)
// of some kinds, found and paged like an EntityPageQuery. The in-process directory reads an application's kind from its
// attribute "applicationType".
using System;
using System.Collections.Generic;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class ApplicationPageQuery : EntityPageQuery
    {
        public ApplicationPageQuery()
            : this(null)
        {
        }

        public ApplicationPageQuery(IEnumerable<ApplicationType> applicationTypes)
        {
            EntityTypes.Add(EntityType.Application);
            AppTypes = new List<ApplicationType>();
            if (applicationTypes != null)
            {
                AppTypes.AddRange(applicationTypes);
            }
        }

        /// <summary>
        /// The kinds of applications found; none means every kind.
        /// </summary>
        public List<ApplicationType> AppTypes { get; }

        protected override bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            if (AppTypes.Count > 0 && GetEntityType(entity) == EntityType.Application
                && !(Enum.TryParse(entity["applicationType"], true, out ApplicationType type) && AppTypes.Contains(type)))
            {
                return false;
            }
            return base.IsInScope(directory, entity);
        }
    }
}
