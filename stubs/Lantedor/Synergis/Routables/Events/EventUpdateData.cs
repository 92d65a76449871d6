// Stand-in for the SDK's routed events (the framework assembly is not here): an entity whose properties (valid flags) changed.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    public class EventUpdateData
    {
        public EventUpdateData(Guid entityGuid, EntityType entityType, ValidFlags validFlag)
        {
            EntityGuid = entityGuid;
            EntityType = entityType;
            ValidFlag = validFlag;
        }

        public Guid EntityGuid { get; }

        public EntityType EntityType { get; }

        public ValidFlags ValidFlag { get; }

        public bool IsFlagSet(ValidFlags flag)
        {
            return (ValidFlag & flag) != 0;
        }
    }
}
