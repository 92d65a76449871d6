using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.ConfigFilters
{
    /// <summary>
    /// Configures an entity filter to pick partitions (the partitions the searched entities belong to).
    /// </summary>
    public sealed class PartitionFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes => new EntityTypeCollection { EntityType.Partition };

        public override IList<EntityType> SelectableEntityTypes => new List<EntityType> { EntityType.Partition };
    }
}
