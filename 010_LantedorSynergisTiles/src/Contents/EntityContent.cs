using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// Represents the content of one entity.
    /// </summary>
    public class EntityContent : TileContent, IEntityContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityContent"/> class.
        /// </summary>
        /// <param name="entityGuid">The entity shown.</param>
        public EntityContent(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        /// <inheritdoc />
        public Guid EntityGuid { get; }
    }
}
