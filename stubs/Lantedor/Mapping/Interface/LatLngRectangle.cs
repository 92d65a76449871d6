// Stand-in for the map engine SDK (not available here): a geographic rectangle from its top-left to its
// bottom-right corner.
using Lantedor.Geometry;

namespace Lantedor.Mapping.Interface
{
    public struct LatLngRectangle
    {
        public static readonly LatLngRectangle Empty = new LatLngRectangle();

        public LatLngRectangle(double top, double left, double bottom, double right)
        {
            TopLeft = new Coordinate(top, left);
            BottomRight = new Coordinate(bottom, right);
        }

        public LatLngRectangle(Coordinate topLeft, Coordinate bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public Coordinate TopLeft { get; set; }

        public Coordinate BottomRight { get; set; }

        /// <summary>
        /// True when the position lies within the rectangle, edges included, whichever corner holds the larger value.
        /// </summary>
        public bool Contains(double latitude, double longitude)
        {
            return Between(latitude, TopLeft.Latitude, BottomRight.Latitude) && Between(longitude, TopLeft.Longitude, BottomRight.Longitude);
        }

        static bool Between(double value, double a, double b)
        {
            return value >= System.Math.Min(a, b) && value <= System.Math.Max(a, b);
        }
    }
}
