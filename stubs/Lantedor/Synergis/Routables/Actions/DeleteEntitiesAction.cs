// Stand-in for the SDK's actions (the framework assembly is not here): asks a role to delete entities it owns (cameras with or without their archives).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    public class DeleteEntitiesAction : RoutableAction
    {
        public DeleteEntitiesAction()
            : base(ActionType.DeleteEntities)
        {
            Entities = new List<DeleteEntity>();
        }

        /// <summary>
        /// The entities the role deletes.
        /// </summary>
        public List<DeleteEntity> Entities { get; }

        public class DeleteEntity
        {
            public DeleteEntity(Guid entityId, EntityType entityType, bool deleteMedia)
            {
                EntityId = entityId;
                EntityType = entityType;
            }

            public Guid EntityId { get; }

            public EntityType EntityType { get; }
        }
    }
}
