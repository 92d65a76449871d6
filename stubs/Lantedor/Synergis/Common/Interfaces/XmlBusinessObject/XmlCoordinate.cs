// Stand-in for the directory client's XML business objects (the framework assembly is not here): a point of a region
// drawn on a map, as the configuration stores it.
using System;
using System.Xml.Serialization;
using Lantedor.Geometry;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    [Serializable]
    public class XmlCoordinate
    {
        public XmlCoordinate()
        {
        }

        public XmlCoordinate(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        [XmlAttribute]
        public double Longitude { get; set; }

        [XmlAttribute]
        public double Latitude { get; set; }

        public static implicit operator Coordinate(XmlCoordinate coordinate)
        {
            return coordinate == null ? Coordinate.Empty : new Coordinate(coordinate.Latitude, coordinate.Longitude);
        }
    }
}
