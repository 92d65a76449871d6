using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.ConfigFilters
{
    /// <summary>
    /// Configures an entity filter to pick the one role (external system) that owns the searched entities.
    /// </summary>
    public sealed class RoleFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes => new EntityTypeCollection { EntityType.Role };

        public override IList<EntityType> SelectableEntityTypes => new List<EntityType> { EntityType.Role };

        public override bool IsCheckable => false;

        public override SelectionMode SelectionMode => SelectionMode.Single;
    }
}
