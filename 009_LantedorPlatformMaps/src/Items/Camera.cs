/*
 * The view of a camera on a map: its icon, with its field of view when it is shown. A camera that pans, tilts and
 * zooms can turn; it answers a smart click by turning its field of view (and so the camera) to the clicked position,
 * and shows its video, in a tile of the map or in the monitoring tiles.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.Logic.SmartClick;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    public class Camera : FieldOfViewMapItem, ISmartClickCapable
    {
        static Camera()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Camera), new FrameworkPropertyMetadata(typeof(Camera)));
        }

        public Camera()
        {
        }

        public Camera(MOCamera camera)
            : base(camera)
        {
        }

        /// <summary>
        /// A camera is fixed unless it pans, tilts and zooms.
        /// </summary>
        public override bool IsFixed => !(Proxy?.EntityManager.GetEntity<IBOCamera>(EntityId)?.IsPtz ?? false);

        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.Camera };

        public override Guid Type => EntityTypeId.Camera;

        public override Guid LayerId => MapsHelper.GetLayerIdForEntityType(EntityType.Camera);

        public SmartClickInformations GetSmartClickInformations()
        {
            return new SmartClickInformations
            {
                Latitude = Latitude,
                Longitude = Longitude,
                Altitude = Altitude,
                Angle = m_fovAdorner?.Angle ?? Offset,
                HFov = AngleOfView,
                DetectionRadius = Distance,
                CanRotate = !IsFixed,
                IsFieldOfViewAvailable = ShowFieldOfView && m_fovAdorner != null
            };
        }

        public void OnSmartClick(SmartClickPosition position, bool displayInTile)
        {
            if (!IsFixed && m_fovAdorner != null)
            {
                var relative = new Point(position.X - Canvas.GetLeft(m_fovAdorner), position.Y - Canvas.GetTop(m_fovAdorner));
                m_fovAdorner.MovePtzToPixelCoordinates(relative, position);
            }
            if (displayInTile || !(MapInstance is Controls.MapHost host))
            {
                MapHost?.DisplayEntities(new List<Guid> { EntityId });
                return;
            }
            var content = Workspace?.Services.Get<ITileContentBuilderService>()?.Build(EntityId);
            if (content != null)
            {
                host.DisplayTile(this, content, true);
            }
        }

        protected override void RefreshCustomIcon()
        {
            base.RefreshCustomIcon();
            if (Icon == null && Proxy != null)
            {
                Icon = EntityImage.GetLargeImage(Proxy, EntityId, false, false, m_customIconId);
            }
        }

        protected override IMapObject CreateMapObject()
        {
            return new MOCamera();
        }
    }
}
