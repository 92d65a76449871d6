// Stand-in for the map engine SDK (not available here): where a map looks from: the centre of its view and its zoom
// level.
using Lantedor.Geometry;

namespace Lantedor.Mapping
{
    public class MapElevation
    {
        public MapElevation(Coordinate center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }

        public Coordinate Center { get; }

        public double ZoomLevel { get; }
    }
}
