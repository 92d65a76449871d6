// Stand-in for GMap.NET (not served by a registry): a size in pixels or tiles.
namespace GMap.NET
{
    public struct GSize
    {
        public static readonly GSize Empty = new GSize();

        public GSize(long width, long height)
        {
            Width = width;
            Height = height;
        }

        public long Width { get; set; }

        public long Height { get; set; }
    }
}
