// Stand-in for the map engine SDK (not available here): a mouse click on an engine's map, at a pixel and its coordinate.
using System;
using System.Windows;
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface
{
    public class MapMouseEventArgs : EventArgs
    {
        public MapMouseEventArgs(Point position, Coordinate coordinate)
        {
            Position = position;
            Coordinate = coordinate;
        }

        public Point Position { get; }

        public Coordinate Coordinate { get; }
    }
}
