// Stand-in for the map engine SDK's geometry (not available here): a geographic position in degrees (on maps that
// are not geo-localized, in image units).
namespace Lantedor.Geometry
{
    public struct Coordinate
    {
        public static readonly Coordinate Empty = new Coordinate(double.NaN, double.NaN);

        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool IsEmpty => double.IsNaN(Latitude) || double.IsNaN(Longitude);

        public static bool operator ==(Coordinate first, Coordinate second)
        {
            return first.Latitude.Equals(second.Latitude) && first.Longitude.Equals(second.Longitude);
        }

        public static bool operator !=(Coordinate first, Coordinate second)
        {
            return !(first == second);
        }

        public override bool Equals(object obj)
        {
            return obj is Coordinate other && this == other;
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ (Longitude.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
