/*
 * A shape defined by a list of coordinates that can report whether it belongs to a given view
 * rectangle.
 */
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using System.Collections.Generic;

namespace Lantedor.Platform.Maps.Interfaces
{
    public interface IMultiplePoints
    {
        IList<Coordinate> Points { get; }

        bool IsPartOfArea(LatLngRectangle viewArea);
    }
}
