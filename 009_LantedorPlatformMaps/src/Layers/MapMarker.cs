/*
 * Base of the shapes of an imported layer (symbols, lines, polygons): a name, a description and the
 * points of the shape in the order they were added.
 */
using System.Collections.Generic;
using Lantedor.Geometry;

namespace Lantedor.Platform.Maps.Layers
{
    public abstract class MapMarker
    {
        private readonly List<Coordinate> m_points = new List<Coordinate>();

        public string Name { get; set; }

        public string Description { get; set; }

        public IList<Coordinate> Points => m_points;

        public void Add(MapPoint point)
        {
            m_points.Add(new Coordinate(point.Latitude, point.Longitude));
        }
    }
}
