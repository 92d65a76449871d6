using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the group of an entity: the entity's own content first, then what is merged. The
    /// group takes the entity's name as title when it is initialized.
    /// </summary>
    public class EntityContentGroup : TileContentGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityContentGroup"/> class.
        /// </summary>
        /// <param name="entityGuid">The entity.</param>
        public EntityContentGroup(Guid entityGuid)
            : this(entityGuid, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityContentGroup"/> class for a record.
        /// </summary>
        protected EntityContentGroup(Guid entityGuid, FieldsCollection fields)
            : base(fields)
        {
            EntityGuid = entityGuid;
            Merge(new EntityContent(entityGuid));
        }

        /// <summary>
        /// Gets the entity of the group.
        /// </summary>
        public Guid EntityGuid { get; }

        /// <summary>
        /// Creates the group of an entity, or null if the directory does not know the entity.
        /// </summary>
        public static EntityContentGroup Build(IWorkspace workspace, Guid entityGuid)
        {
            if (workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid) == null)
            {
                return null;
            }

            var group = new EntityContentGroup(entityGuid);
            group.Initialize(workspace);
            return group;
        }

        /// <inheritdoc />
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);
            IBOEntity entity = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(EntityGuid);
            if (entity != null)
            {
                Title = entity.Name;
            }
        }
    }
}
