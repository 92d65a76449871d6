/*
 * Map object of a shape drawn on a map: its outline (longitude in X, latitude in Y), its border, and
 * whether and from which altitude it blocks the view of cameras; saved with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Lantedor.Drawing;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Holds what drawn shapes share (border, outline points, altitude and view-blocking flags) and
    /// moves them to and from ShapeSerializedData. The data constructor copies them after the link
    /// values, and FillWithSerializedData reads them back after the base values, so subclasses such
    /// as MOPolygon chain onto both in that order. The border brush is saved as a single ARGB
    /// integer.
    /// </summary>
    public abstract class MOShape : MOLink
    {
        public class ShapeSerializedData : LinkSerializedData
        {
            public ShapeSerializedData()
            {
            }

            public ShapeSerializedData(MOShape shape)
                : base(shape)
            {
                // Only a solid brush has a single color to save, so any other brush, or none,
                // leaves BorderColor at 0.
                var border = shape.BorderBrush as SolidColorBrush;
                if (border != null)
                {
                    BorderColor = border.Color.ToArgb();
                }
                BorderThickness = shape.BorderThickness;
                // ToList copies the points, so later edits of the shape's list do not change the
                // data being saved.
                Points = shape.Points.ToList();
                Altitude = shape.Altitude;
                BlockFieldOfView = shape.BlockFieldOfView;
                BlockFieldOfViewUsingAltitude = shape.BlockFieldOfViewUsingAltitude;
            }

            [XmlElement("BorderColor")]
            public int BorderColor { get; set; }

            [XmlElement("BorderThickness")]
            public Thickness BorderThickness { get; set; }

            [XmlArray("Points")]
            public List<Point> Points { get; set; }

            [XmlElement("Altitude")]
            public double Altitude { get; set; }

            [XmlElement("BlockFieldOfView")]
            public bool BlockFieldOfView { get; set; }

            [XmlElement("BlockFieldOfViewUsingAltitude")]
            public bool BlockFieldOfViewUsingAltitude { get; set; }
        }

        public Brush BorderBrush { get; set; }

        public Thickness BorderThickness { get; set; }

        /// <summary>
        /// The outline, longitude in X and latitude in Y.
        /// </summary>
        public List<Point> Points { get; set; } = new List<Point>();

        public double Altitude { get; set; }

        public bool BlockFieldOfView { get; set; }

        public bool BlockFieldOfViewUsingAltitude { get; set; }

        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            var shapeData = data as ShapeSerializedData;
            if (shapeData != null)
            {
                // Loading builds a solid brush from the saved color, whatever kind of brush was
                // saved.
                BorderBrush = new SolidColorBrush(shapeData.BorderColor.FromArgb());
                // A frozen brush can no longer change and can be used from threads other than the
                // one that made it.
                BorderBrush.Freeze();
                BorderThickness = shapeData.BorderThickness;
                // XML without a points list can leave it null; the empty list keeps Points usable.
                Points = shapeData.Points ?? new List<Point>();
                Altitude = shapeData.Altitude;
                BlockFieldOfView = shapeData.BlockFieldOfView;
                BlockFieldOfViewUsingAltitude = shapeData.BlockFieldOfViewUsingAltitude;
            }
        }
    }
}
