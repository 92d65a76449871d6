// Stand-in for GMap.NET (not served by a registry): a point in pixels or tiles.
namespace GMap.NET
{
    public struct GPoint
    {
        public static readonly GPoint Empty = new GPoint();

        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; set; }

        public long Y { get; set; }

        public override string ToString()
        {
            return "{X=" + X + ",Y=" + Y + "}";
        }
    }
}
