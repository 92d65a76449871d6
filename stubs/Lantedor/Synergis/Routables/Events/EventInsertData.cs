// Stand-in for the SDK's routed events (the framework assembly is not here): an entity added to or removed from the directory.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    public class EventInsertData : EventUpdateData
    {
        public EventInsertData(Guid entityGuid, EntityType entityType, ValidFlags validFlag)
            : base(entityGuid, entityType, validFlag)
        {
        }
    }
}
