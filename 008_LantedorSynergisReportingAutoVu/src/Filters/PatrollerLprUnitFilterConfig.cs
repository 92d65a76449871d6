using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// The entity filter of the patrollers and LPR units that read the plates.
    /// </summary>
    internal sealed class PatrollerLprUnitFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes => new EntityTypeCollection { { EntityType.Patroller }, { EntityType.LprUnit } };

        public override IList<EntityType> SelectableEntityTypes => new List<EntityType> { EntityType.Patroller, EntityType.LprUnit };
    }
}
