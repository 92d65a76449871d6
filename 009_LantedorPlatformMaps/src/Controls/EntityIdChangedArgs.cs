/*
 * The entity a field of view shows changed from one to another.
 */
using System;

namespace Lantedor.Platform.Maps.Controls
{
    public class EntityIdChangedArgs : EventArgs
    {
        public EntityIdChangedArgs(Guid oldEntityId, Guid newEntityId)
        {
            OldEntityId = oldEntityId;
            NewEntityId = newEntityId;
        }

        public Guid OldEntityId { get; }

        public Guid NewEntityId { get; }
    }
}
