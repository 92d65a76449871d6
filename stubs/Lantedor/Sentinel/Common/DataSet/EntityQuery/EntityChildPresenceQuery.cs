// Stand-in for the framework (the framework assembly is not here): finds, among parent entities, those that have at least one child of the given types.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class EntityChildPresenceQuery : EntityQueryBase
    {
        public EntityTypeCollection EntityTypes { get; } = new EntityTypeCollection();

        public List<Guid> ParentEntities { get; } = new List<Guid>();

        public bool ExcludeHiddenFromUIEntities { get; set; }

        public bool ExcludeOfflineEntities { get; set; }

        /// <summary>
        /// The parents (members of the data file's entities) that have a child of the types, not hidden
        /// (attribute "hiddenFromUI") and, when asked, not offline.
        /// </summary>
        public override WFEntityQueryResult Execute(InProcessDirectory directory)
        {
            var result = new WFEntityQueryResult();
            foreach (Guid parentGuid in ParentEntities)
            {
                DirectoryEntity parent = directory.Find(parentGuid);
                if (parent == null)
                {
                    continue;
                }
                bool hasChild = parent.Members.Select(directory.Find).Any(child => child != null
                    && (EntityTypes.Count == 0 || EntityTypes.Contains(GetEntityType(child)))
                    && !(ExcludeHiddenFromUIEntities && string.Equals(child["hiddenFromUI"], "true", StringComparison.OrdinalIgnoreCase))
                    && !(ExcludeOfflineEntities && (GetStates(child) & States.Down) != 0)
                    && State.Matches(GetStates(child)));
                if (hasChild)
                {
                    result.Results.Add(parentGuid);
                }
            }
            result.ResultCount = result.Results.Count;
            return result;
        }
    }
}
