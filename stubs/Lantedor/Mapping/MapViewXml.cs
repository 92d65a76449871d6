// Stand-in for the map engine SDK (not available here): a view of a map to show again: its centre and zoom level.
using Lantedor.Geometry;

namespace Lantedor.Mapping
{
    public class MapViewXml
    {
        public Coordinate Center { get; set; }

        public double ZoomLevel { get; set; }
    }
}
