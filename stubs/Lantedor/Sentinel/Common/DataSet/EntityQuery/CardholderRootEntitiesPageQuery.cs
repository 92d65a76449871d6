// Stand-in for the SDK's entity queries (the framework assembly is not here): the cardholders and cardholder groups held by
// no cardholder group. The in-process directory reads whether a cardholder can escort from its attribute "canEscort".
using System.Collections.Generic;
using Lantedor.DirectoryServer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class CardholderRootEntitiesPageQuery : RootEntitiesPageQuery
    {
        public CardholderRootEntitiesPageQuery()
        {
            EntityTypes.Add(EntityType.CardholderGroup);
            EntityTypes.Add(EntityType.Cardholder);
        }

        /// <summary>
        /// Whether only the cardholder groups are found.
        /// </summary>
        public bool ReturnOnlyGroups { get; set; }

        /// <summary>
        /// When set, only the cardholders that can (or cannot) escort visitors are found; groups are not concerned.
        /// </summary>
        public bool? CanEscort { get; set; }

        protected override IEnumerable<EntityType> HolderTypes => new[] { EntityType.CardholderGroup };

        protected override bool IsInScope(InProcessDirectory directory, DirectoryEntity entity)
        {
            if (GetEntityType(entity) == EntityType.Cardholder)
            {
                if (ReturnOnlyGroups)
                {
                    return false;
                }
                if (CanEscort.HasValue && (bool.TryParse(entity["canEscort"], out bool canEscort) && canEscort) != CanEscort.Value)
                {
                    return false;
                }
            }
            return base.IsInScope(directory, entity);
        }
    }
}
