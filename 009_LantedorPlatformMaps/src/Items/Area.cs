/*
 * Map item for area entities: it places them on the layer that the helper maps to EntityType.Area
 * and uses an MOArea as its map object. Drawing and entity handling come from ShapedEntityItem.
 */
namespace Lantedor.Platform.Maps.Items
{
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Helpers;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Common.Enumerations;
    using System;

    /// <summary>
    /// Map item for area.
    /// </summary>
    [MapLayer("{9B870E9C-8F7C-4A11-BC65-E7EF4208C305}", 296, 2200)]
    public class Area : ShapedEntityItem
    {
        /// <summary>
        /// Gets the layer GUID.
        /// </summary>
        public override Guid LayerId
        {
            // The layer id is looked up from the entity type on each read instead of being stored,
            // so it follows the helper's mapping.
            get { return MapsHelper.GetLayerIdForEntityType(EntityType.Area); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Area"/> class.
        /// </summary>
        public Area(MOArea area) : base(area)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Area"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        public Area(Guid entityId) : base (entityId)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Area"/> class.
        /// </summary>
        public Area() : base()
        {
        }

        /// <summary>
        /// Creates the map object.
        /// </summary>
        /// <returns></returns>
        protected override IMapObject CreateMapObject()
        {
            // Returns a new, empty MOArea so the map object type matches this item.
            return new MOArea();
        }
    }
}
