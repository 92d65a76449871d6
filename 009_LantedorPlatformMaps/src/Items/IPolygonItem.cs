/*
 * A map item drawn as a polygon, telling when its outline changes.
 */
using System;

namespace Lantedor.Platform.Maps.Items
{
    public interface IPolygonItem
    {
        event EventHandler PointsChanged;
    }
}
