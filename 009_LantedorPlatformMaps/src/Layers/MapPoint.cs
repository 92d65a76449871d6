/*
 * One vertex of an imported line or polygon.
 */
namespace Lantedor.Platform.Maps.Layers
{
    public sealed class MapPoint
    {
        public MapPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
