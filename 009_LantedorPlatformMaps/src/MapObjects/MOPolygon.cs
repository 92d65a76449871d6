/*
 * Map object of a polygon (or, when IsPolyline, an open line) drawn on a map.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Platform.Maps.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.MapObjects
{
    /// <summary>
    /// Adds to a shape the one flag that leaves its outline open, saved in PolygonSerializedData,
    /// the data class the attribute names. Saving copies the flag after the shape values through
    /// the constructor that takes the polygon. Loading reads the shape values through the base
    /// FillWithSerializedData and then the flag.
    /// </summary>
    [MapObject("5A1B7B0E-2C7F-4B5E-9A51-6B2C1E3F4A0A", typeof(PolygonSerializedData))]
    public class MOPolygon : MOShape
    {
        [XmlRoot("Polygon")]
        public class PolygonSerializedData : ShapeSerializedData
        {
            /// <summary>
            /// Used by XmlSerializer when reading.
            /// </summary>
            public PolygonSerializedData()
            {
            }

            public PolygonSerializedData(MOPolygon polygon)
                : base(polygon)
            {
                IsPolyline = polygon.IsPolyline;
            }

            [XmlElement("IsPolyline")]
            public bool IsPolyline { get; set; }
        }

        public bool IsPolyline { get; set; }

        public override Guid Type => EntityTypeId.Polygon;

        public override IMapObjectView CreateView()
        {
            return new Items.PolygonShapeItem(this);
        }

        protected override void FillWithSerializedData(IDatastoreProxy proxy, Guid mapId, SerializedData data)
        {
            base.FillWithSerializedData(proxy, mapId, data);
            // Data of any other class leaves IsPolyline as it was.
            var polygonData = data as PolygonSerializedData;
            if (polygonData != null)
            {
                IsPolyline = polygonData.IsPolyline;
            }
        }
    }
}
