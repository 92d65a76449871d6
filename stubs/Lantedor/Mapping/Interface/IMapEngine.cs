// Stand-in for the map engine SDK (not available here): a map engine: converts between the engine's logical square (0 to 1), screen pixels and
// geographic coordinates. The engines are loaded from their own assemblies (Lantedor.Mapping.Engine.*.dll), which
// are not here.
using System;
using System.Windows;
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface
{
    public interface IMapEngine
    {
        bool IsGeoLocalized { get; }

        /// <summary>
        /// True once the engine shows its map.
        /// </summary>
        bool IsMapLoaded { get; }

        /// <summary>
        /// True while the user drags the map.
        /// </summary>
        bool IsPanning { get; }

        /// <summary>
        /// How the map image is placed on the earth, or null for a map drawn in its own units.
        /// </summary>
        Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapGeoReference GeoReference { get; }

        /// <summary>
        /// The source of the tiles the engine shows (null: the engine's own maps).
        /// </summary>
        IMapProvider Provider { get; set; }

        Point LogicalToPixel(Point logical);

        Coordinate PixelToCoordinate(Point pixel);

        /// <summary>
        /// The pixel of a coordinate, or null when the engine cannot place it.
        /// </summary>
        Point? CoordinateToPixel(Coordinate coordinate);

        /// <summary>
        /// Meters per coordinate unit of a map that is not on the earth.
        /// </summary>
        double GetScale();

        /// <summary>
        /// Meters per pixel at a latitude, at the current zoom level.
        /// </summary>
        double GetScale(double latitude);

        double GetZoomLevel();

        double GetMaxZoomLevel();

        /// <summary>
        /// The area shown; refresh reads it again from the screen instead of the last value set.
        /// </summary>
        LatLngRectangle GetViewArea(bool refresh);

        void SetViewArea(LatLngRectangle viewArea);

        void SetZoomLevel(double zoomLevel);

        void Pan(int deltaX, int deltaY);

        void ZoomIn();

        void ZoomOut();

        /// <summary>
        /// The canvas that shows the engine's map and its layers.
        /// </summary>
        IMapCanvas GetCurrentCanvas();

        /// <summary>
        /// Raised once the map is ready to take a view area.
        /// </summary>
        event EventHandler Ready;

        /// <summary>
        /// Raised when the area shown changes (pan or zoom).
        /// </summary>
        event EventHandler ViewChanged;

        event EventHandler<MapMouseEventArgs> MouseUp;
    }
}
