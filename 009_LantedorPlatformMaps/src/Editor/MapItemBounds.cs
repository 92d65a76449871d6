using Lantedor.Geometry;
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Platform.Maps.Editor
{
    /// <summary>
    /// Copy/paste data class which contains map item bounds information.
    /// </summary>
    public class MapItemBounds
    {
        #region Members

        /// <summary>
        /// Gets the list of points describing the bounds.
        /// </summary>
        public List<Point> Bounds { get; set; }

        /// <summary>
        /// Gets the list of coordinates describing the bounds.
        /// </summary>
        public List<Coordinate> GeoBounds { get; set; }

        /// <summary>
        /// Gets whether the map object is geolocalized.
        /// </summary>
        public bool IsGeolocalized { get; set; }

        #endregion
    }
}
