/*
 * Places a parking area on the map, in the layer found for its entity type, with a style key set
 * per class. On each update it reloads the large entity image on the dispatcher and refreshes any
 * custom icon.
 */
namespace Lantedor.Platform.Maps.Items
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Common;
    using Lantedor.Platform.Maps.Helpers;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Routables.Events;

    [MapLayerAttribute("{7F338789-1CA7-42E9-98C8-D2BDA91F8390}", 13005, 2500)]
    public class ParkingZone : EntityMapItem
    {
        static ParkingZone()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParkingZone), new FrameworkPropertyMetadata(typeof(ParkingZone)));
        }

        public ParkingZone()
        {
        }

        public ParkingZone(Guid entityId)
            : base(entityId)
        {
        }

        public ParkingZone(MOParkingZone parkingZone)
            : base(parkingZone)
        {
        }

        /// <summary>
        /// The layer id is looked up from the entity type, not taken from the attribute above.
        /// </summary>
        public override Guid LayerId => MapsHelper.GetLayerIdForEntityType(EntityType.ParkingZone);

        public override IList<EntityType> SupportedEntityTypes => new List<EntityType>() { EntityType.ParkingZone };

        public override Guid Type => EntityTypeId.ParkingZone;

        /// <summary>
        /// Updates are ignored when there is no Proxy. The icon is assigned through the dispatcher,
        /// so the image lookup runs on the UI thread.
        /// </summary>
        public override void Update(EventUpdateData updateData)
        {
            base.Update(updateData);
            if (Proxy == null)
            {
                return;
            }

            Action action = () => Icon = EntityImage.GetLargeImage(Proxy, m_entityId, false);
            Dispatcher.BeginInvoke(action);

            RefreshCustomIcon();
        }

        /// <summary>
        /// Supplies the map object that FillMapObject and saving work with.
        /// </summary>
        protected override IMapObject CreateMapObject()
        {
            return new MOParkingZone();
        }
    }
}
