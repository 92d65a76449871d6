/*
 * Base of the map items drawn as a WPF shape over an area of the map (polygons, rectangles). The
 * shape is the item's own visual and logical child, stretched over the item; its outline comes from
 * the map object (longitude in X, latitude in Y). A shape can block the view of cameras, from its
 * altitude up when BlockFieldOfViewUsingAltitude is set; GetDbGeoMetry gives its outline on screen,
 * turned by its rotation, for the smart click's containment test.
 */
using System;
using System.Collections.Generic;
using System.Data.Spatial;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Lantedor.Geometry;
using Lantedor.Platform.Maps.Utils;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Mapping.Interface.Utils;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class ShapeItem : IdentityItem
    {
        private Shape m_shape;

        protected ShapeItem()
        {
            InitializeShape(MapObject as MOShape);
        }

        protected ShapeItem(MOShape shape)
            : base(shape)
        {
            EntityId = shape?.Link ?? Guid.Empty;
            InitializeShape(shape);
        }

        public Shape Shape
        {
            get { return m_shape; }
            protected set
            {
                if (m_shape != null)
                {
                    RemoveLogicalChild(m_shape);
                    RemoveVisualChild(m_shape);
                }
                m_shape = value;
                if (m_shape != null)
                {
                    AddVisualChild(m_shape);
                    AddLogicalChild(m_shape);
                }
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// The outline, longitude in X and latitude in Y.
        /// </summary>
        public IList<Point> Points => (MapObject as MOShape)?.Points ?? new List<Point>();

        public double Rotation => MapObject.Rotation;

        public double Altitude => (MapObject as MOShape)?.Altitude ?? 0;

        public bool BlockFieldOfView => (MapObject as MOShape)?.BlockFieldOfView ?? false;

        public bool BlockFieldOfViewUsingAltitude => (MapObject as MOShape)?.BlockFieldOfViewUsingAltitude ?? false;

        /// <summary>
        /// True when the shape stands for an alarm.
        /// </summary>
        public bool IsAlarmShape => Proxy?.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAlarm>(EntityId) != null;

        /// <summary>
        /// The instance of the alarm the shape shows now, or -1.
        /// </summary>
        public int CurrentlyAssociatedAlarmInstanceId { get; private set; } = -1;

        /// <summary>
        /// True while the shape shows an alarm.
        /// </summary>
        public bool IsAssociatedToAnAlarm => CurrentlyAssociatedAlarmInstanceId != -1;

        public override bool IsMouseOverShape => m_shape != null && m_shape.IsMouseOver;

        public override bool ProcessEvent(Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields)
        {
            if (fields != null && fields.GetValueOrDefault<Guid>("AlarmGuid") != Guid.Empty)
            {
                CurrentlyAssociatedAlarmInstanceId = fields.GetValueOrDefault<int>("AlarmInstanceId");
            }
            return base.ProcessEvent(fields);
        }

        public override void ClearFields(Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields)
        {
            CurrentlyAssociatedAlarmInstanceId = -1;
            base.ClearFields(fields);
        }

        protected override int VisualChildrenCount => base.VisualChildrenCount + (m_shape != null ? 1 : 0);

        protected override Visual GetVisualChild(int index)
        {
            return index < base.VisualChildrenCount ? base.GetVisualChild(index) : m_shape;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            m_shape?.Measure(constraint);
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size size = base.ArrangeOverride(arrangeBounds);
            m_shape?.Arrange(new Rect(arrangeBounds));
            return size;
        }

        /// <summary>
        /// The outline on screen as a geometry, or null without a map engine or with fewer than three points.
        /// </summary>
        public DbGeometry GetDbGeoMetry()
        {
            var engine = MapInstance?.MapEngine;
            if (engine == null || Points.Count < 3)
            {
                return null;
            }
            Point pivot = engine.CoordinateToPixel(new Coordinate(Latitude, Longitude)).GetValueOrDefault();
            List<Point> pixels = Points
                .Select(p => GeoTools.GetRotatedPoint(engine.CoordinateToPixel(new Coordinate(p.Y, p.X)).GetValueOrDefault(), pivot, Rotation))
                .ToList();
            pixels.Add(pixels[0]);
            var text = new StringBuilder("POLYGON((");
            text.Append(string.Join(", ", pixels.Select(p => p.X.ToString(CultureInfo.InvariantCulture) + " " + p.Y.ToString(CultureInfo.InvariantCulture))));
            text.Append("))");
            return DbGeometry.FromText(text.ToString(), DbGeometry.DefaultCoordinateSystemId);
        }

        /// <summary>
        /// Places the outline of the map object in the shape (when it is a polygon), in the item's own space: the
        /// outline's bounds fill the shape, latitude growing upwards.
        /// </summary>
        protected virtual void InitializeShape(MOShape moShape)
        {
            if (m_shape == null)
            {
                return;
            }
            m_shape.Stretch = Stretch.Fill;
            var polygon = m_shape as Polygon;
            if (polygon != null && moShape != null && moShape.Points.Count > 0)
            {
                double maxLatitude = moShape.Points.Max(p => p.Y);
                double minLongitude = moShape.Points.Min(p => p.X);
                polygon.Points = new PointCollection(moShape.Points.Select(p => new Point(p.X - minLongitude, maxLatitude - p.Y)));
            }
            OnPointsChanged();
        }

        protected virtual void OnPointsChanged()
        {
            InvalidateArrange();
        }
    }
}
