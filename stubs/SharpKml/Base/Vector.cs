// Stand-in for SharpKml (not served by a registry): a KML coordinate.
namespace SharpKml.Base
{
    public sealed class Vector
    {
        public Vector(double latitude, double longitude, double? altitude = null)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public double? Altitude { get; }
    }
}
