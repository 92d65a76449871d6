/*
 * Default event filter settings: no entity types, an empty role GUID, and exclusions holding only
 * SystemHealth, with the Exclusions getter building a new list on each read.
 */
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    public abstract class EventFilterConfig
    {
        public virtual IList<EntityType> EntityTypes => null;

        public virtual IList<EventTypeData> Exclusions => new List<EventTypeData>()
        {
            new EventTypeData(EventType.SystemHealth)
        };

        public virtual Guid RoleType => Guid.Empty;
    }
}
