/*
 * Shows a tile plugin entity as a map pin whose layer comes from its map object. It accepts a
 * Synergis event only when the event names an existing alarm and that alarm is this item's own
 * entity. Update reloads the entity's icon on the dispatcher, using the custom icon when one is
 * set and otherwise the large image or, failing that, the small one.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    /// <summary>
    /// The TilePlugin that goes along with the TilePlugin entity.
    /// </summary>
    public class TilePlugin : EntityMapItem
    {
        #region Properties

        /// <summary>
        /// Gets the supported entity type of this tile.
        /// </summary>
        public override IList<EntityType> SupportedEntityTypes
        {
            get
            {
                return new List<EntityType>
                {
                  EntityType.TilePlugin 
                };
            }
        }

        /// <summary>
        /// Gets the LayerId of this instance.
        /// </summary>
        public override Guid LayerId
        {
            get
            {
                // A map object's layer id takes precedence; without one, the base layer id is
                // used.
                if (MapObject != null)
                {
                    return MapObject.LayerId;
                }
                return base.LayerId;
            }
        }
        /// <summary>
        /// Gets the item type unique guid.
        /// </summary>
        public override Guid Type
        {
            get
            {
                return EntityTypeId.TilePlugin;
            }
        }

        /// <summary>
        /// Return true if this item supports the specified synergis event
        /// </summary>
        /// <param name="fields">
        /// All the information relative to this event.
        /// </param>
        /// <returns>
        /// True if the map item supports the specified event, false otherwise
        /// </returns>
        public override bool SupportsEvent(FieldsCollection fields)
        {
            // A null field collection or a missing proxy rejects the event outright.
            if (fields == null || Proxy == null)
            {
                return false;
            }

            // Accepted only when the AlarmGuid value resolves to an alarm entity, a map host
            // exists, and that guid equals this item's EntityId. For example, AlarmGuid A with
            // EntityId A is accepted, while AlarmGuid A with EntityId B is rejected even if A is a
            // real alarm.
            Guid alarmGuid = fields.GetValueOrDefault<Guid>("AlarmGuid");
            if (Proxy.EntityManager.GetEntity<IBOAlarm>(alarmGuid) != null && MapHost != null)
            {
                if (EntityId == alarmGuid)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Static initializer that override the default style key. This is how we linked the style details
        /// to the current type.
        /// </summary>
        static TilePlugin()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TilePlugin), new FrameworkPropertyMetadata(typeof(TilePlugin)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TilePlugin"/> class.
        /// </summary>
        public TilePlugin()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TilePlugin"/> class.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        public TilePlugin(Guid entityId)
            : base(entityId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TilePlugin"/> class.
        /// </summary>
        /// <param name="tilePlugin">The plugin.</param>
        public TilePlugin(MOTilePlugin tilePlugin)
            : base(tilePlugin)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an instance of a specific internal map object (holding only data)
        /// </summary>
        /// <returns>IMapObject</returns>
        protected override IMapObject CreateMapObject()
        {
            return new MOTilePlugin();
        }


        /// <summary>
        /// Passes event update data to the item.
        /// </summary>
        /// <param name="updateData"> The update data. </param>
        public override void Update(EventUpdateData updateData)
        {
            base.Update(updateData);

            // There is no cached entity here. The entity is looked up inside the delegate when the
            // dispatcher runs it, so the icon reflects the state at that moment.
            Action updateAction = delegate
            {
                var validEntityId = EntityId;
                if (Proxy != null)
                {
                    IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(EntityId);
                    if (boEntity == null)
                    {
                        // An unknown entity leaves the icon and the cached icon id unchanged.
                        return;
                    }
                    // Stores the custom icon id in the shared base field.
                    m_customIconId = boEntity.CustomIcon;
                    if (m_customIconId != Guid.Empty)
                    {
                        Icon = EntityImage.GetLargeImage(Proxy, m_entityId, false, false, m_customIconId);
                    }
                    else
                    {
                        // Without a custom icon, the large image is preferred and the small image
                        // is used only when the large one is null.
                        ImageSource icon = EntityImage.GetLargeImage(Proxy, validEntityId, false, false);
                        if (icon == null)
                        {
                            icon = EntityImage.GetSmallImage(Proxy, validEntityId, false);
                        }
                        Icon = icon;
                    }
                }
            };

            Dispatcher.BeginInvoke(updateAction);
        }
        #endregion
    }
}
