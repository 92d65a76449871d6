using Lantedor.Geometry;
using Lantedor.Mapping.Interface;

namespace Lantedor.Platform.Windows.Controls.Maps
{
    /// <summary>
    /// The centre of a map engine's view, read from and moved with its view area.
    /// </summary>
    public static class MapEngineExtensions
    {
        public static Coordinate GetCenter(this IMapEngine mapEngine)
        {
            LatLngRectangle area = mapEngine.GetViewArea(false);
            return new Coordinate((area.TopLeft.Latitude + area.BottomRight.Latitude) / 2, (area.TopLeft.Longitude + area.BottomRight.Longitude) / 2);
        }

        /// <summary>
        /// Moves the view, at its size, so that the coordinate is at its centre.
        /// </summary>
        public static void SetCenter(this IMapEngine mapEngine, Coordinate center)
        {
            LatLngRectangle area = mapEngine.GetViewArea(false);
            Coordinate current = mapEngine.GetCenter();
            double latitude = center.Latitude - current.Latitude;
            double longitude = center.Longitude - current.Longitude;
            mapEngine.SetViewArea(new LatLngRectangle(area.TopLeft.Latitude + latitude, area.TopLeft.Longitude + longitude, area.BottomRight.Latitude + latitude, area.BottomRight.Longitude + longitude));
        }
    }
}
