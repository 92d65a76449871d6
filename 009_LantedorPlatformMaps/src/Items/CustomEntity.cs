/*
 * Shows a custom entity as a map pin whose icon comes from the entity's images. It supports only
 * the CustomEntity entity type and creates an MOCustomEntity as its data object. RefreshCustomIcon
 * looks the entity up through the proxy and uses its large image, falling back to the small one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// The custom entity map item.
    /// </summary>
    public class CustomEntity : EntityMapItem
    {
        #region Properties

        /// <summary>
        /// A new one-element list is returned on each read, so callers cannot change the item's
        /// supported types through it.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes
        {
            get
            {
                return new List<EntityType>
                {
                  EntityType.CustomEntity 
                };
            }
        }

        public override Guid Type
        {
            get
            {
                return EntityTypeId.CustomEntity;
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Static initializer that override the default style key. This is how we linked the style details
        /// to the current type.
        /// </summary>
        static CustomEntity()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomEntity), new FrameworkPropertyMetadata(typeof(CustomEntity)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEntity"/> class.
        /// </summary>
        public CustomEntity()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEntity"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        public CustomEntity(Guid entityId)
            : base(entityId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomEntity"/> class.
        /// </summary>
        /// <param name="customEntity">The custom entity.</param>
        public CustomEntity(MOCustomEntity customEntity)
            : base(customEntity)
        {
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOCustomEntity();
        }

        /// <summary>
        /// When the entity is not found through the proxy, Icon is left as it was.
        /// </summary>
        protected override void RefreshCustomIcon()
        {
            Guid entityGuid = EntityId;
            IBOCustomEntity boCustomEntity = Proxy.EntityManager.GetEntity<IBOCustomEntity>(entityGuid);
            if (boCustomEntity != null)
            {
                // The large image is tried first, and the small image only when it is null. If
                // both are null, Icon is set to null.
                ImageSource icon = EntityImage.GetLargeImage(Proxy, entityGuid, false, false);
                if (icon == null)
                {
                    icon = EntityImage.GetSmallImage(Proxy, entityGuid, false);
                }
                Icon = icon;
            }
        }
        #endregion
    }
}
