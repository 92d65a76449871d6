/*
 * Map item of a rectangle drawn on a map, linked to an area, floor, zone or intrusion area when it has a link; saved
 * as a polygon of its four corners.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace Lantedor.Platform.Maps.Items
{
    public class RectangleShapeItem : ShapeItem
    {
        static RectangleShapeItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RectangleShapeItem), new FrameworkPropertyMetadata(typeof(RectangleShapeItem)));
        }

        public RectangleShapeItem()
        {
        }

        public RectangleShapeItem(MOPolygon polygon)
            : base(polygon)
        {
        }

        public override Guid Type => EntityTypeId.Polygon;

        public override IList<EntityType> SupportedEntityTypes => new List<EntityType> { EntityType.Area, EntityType.Floor, EntityType.Zone, EntityType.IntrusionArea };

        protected override IMapObject CreateMapObject()
        {
            return new MOPolygon();
        }

        protected override void InitializeShape(MOShape moShape)
        {
            if (Shape == null)
            {
                Shape = new Rectangle { Fill = moShape?.Background ?? ShapeDefaultStyle.Fill, Stroke = moShape?.BorderBrush ?? ShapeDefaultStyle.Stroke, StrokeThickness = moShape?.BorderThickness.Left ?? ShapeDefaultStyle.StrokeThickness };
            }
            base.InitializeShape(moShape);
        }
    }
}
