// Stand-in for GMap.NET (not served by a registry): the base of the projections between degrees and the pixels of
// a zoom level, on a square matrix of 256-pixel tiles.
namespace GMap.NET
{
    public abstract class PureProjection
    {
        public virtual GSize TileSize => new GSize(256, 256);

        public abstract GPoint FromLatLngToPixel(double lat, double lng, int zoom);

        public abstract PointLatLng FromPixelToLatLng(long x, long y, int zoom);

        public GPoint FromLatLngToPixel(PointLatLng p, int zoom)
        {
            return FromLatLngToPixel(p.Lat, p.Lng, zoom);
        }

        public PointLatLng FromPixelToLatLng(GPoint p, int zoom)
        {
            return FromPixelToLatLng(p.X, p.Y, zoom);
        }

        /// <summary>
        /// Number of tiles on each side of the matrix at a zoom level: 2^zoom.
        /// </summary>
        public virtual GSize GetTileMatrixSizeXY(int zoom)
        {
            long tiles = 1L << zoom;
            return new GSize(tiles, tiles);
        }

        public GSize GetTileMatrixSizePixel(int zoom)
        {
            GSize tiles = GetTileMatrixSizeXY(zoom);
            return new GSize(tiles.Width * TileSize.Width, tiles.Height * TileSize.Height);
        }
    }
}
