/*
 * Map item of a polygon (or open line) drawn on a map, linked to an area, floor, zone or intrusion
 * area when it has a link.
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
    /// <summary>
    /// Map item drawn as an open line or a closed, filled outline, chosen by the IsPolyline flag of
    /// its polygon map object. A link from the item may point to an area, floor, zone or intrusion
    /// area. The WPF shape is made only once. Its fill, border brush and border thickness come from
    /// the map object and fall back to the default shape style when that object or its value is
    /// missing. The base class then stretches the shape over the item.
    /// </summary>
    public class PolygonShapeItem : ShapeItem
    {
        static PolygonShapeItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PolygonShapeItem), new FrameworkPropertyMetadata(typeof(PolygonShapeItem)));
        }

        public PolygonShapeItem()
        {
        }

        public PolygonShapeItem(MOPolygon polygon)
            : base(polygon)
        {
        }

        /// <summary>
        /// False when the map object is not a polygon, so a plain filled polygon is drawn.
        /// </summary>
        public bool IsPolyline => (MapObject as MOPolygon)?.IsPolyline ?? false;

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
                // A polyline gets no fill. Only the left border thickness sets the stroke width;
                // with a null map object every value comes from the default style.
                Shape = IsPolyline ? (Shape)new Polyline { Stroke = moShape?.BorderBrush ?? ShapeDefaultStyle.Stroke, StrokeThickness = moShape?.BorderThickness.Left ?? ShapeDefaultStyle.StrokeThickness }
                    : new Polygon { Fill = moShape?.Background ?? ShapeDefaultStyle.Fill, Stroke = moShape?.BorderBrush ?? ShapeDefaultStyle.Stroke, StrokeThickness = moShape?.BorderThickness.Left ?? ShapeDefaultStyle.StrokeThickness };
            }
            base.InitializeShape(moShape);
        }
    }
}
