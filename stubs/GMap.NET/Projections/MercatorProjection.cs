// Stand-in for GMap.NET (not served by a registry): the spherical Mercator projection, clipped to the latitudes and
// longitudes a square tile matrix can show.
using System;

namespace GMap.NET.Projections
{
    /// <summary>
    /// Projects degrees to pixels of a zoom level and back with the same clipping formulas as
    /// GMap.NET's MercatorProjection, but lacks its static Instance and its Bounds.
    /// </summary>
    public class MercatorProjection : PureProjection
    {
        public static readonly double MinLatitude = -85.05112878;
        public static readonly double MaxLatitude = 85.05112878;
        public static readonly double MinLongitude = -180;
        public static readonly double MaxLongitude = 180;

        public override GPoint FromLatLngToPixel(double lat, double lng, int zoom)
        {
            lat = Clip(lat, MinLatitude, MaxLatitude);
            lng = Clip(lng, MinLongitude, MaxLongitude);

            double x = (lng + 180) / 360;
            double sinLatitude = Math.Sin(lat * Math.PI / 180);
            double y = 0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI);

            GSize size = GetTileMatrixSizePixel(zoom);
            return new GPoint((long)Clip(x * size.Width + 0.5, 0, size.Width - 1), (long)Clip(y * size.Height + 0.5, 0, size.Height - 1));
        }

        public override PointLatLng FromPixelToLatLng(long x, long y, int zoom)
        {
            GSize size = GetTileMatrixSizePixel(zoom);
            double xx = Clip(x, 0, size.Width - 1) / (double)size.Width - 0.5;
            double yy = 0.5 - Clip(y, 0, size.Height - 1) / (double)size.Height;

            return new PointLatLng(90 - 360 * Math.Atan(Math.Exp(-yy * 2 * Math.PI)) / Math.PI, 360 * xx);
        }

        static double Clip(double n, double minValue, double maxValue)
        {
            return Math.Min(Math.Max(n, minValue), maxValue);
        }
    }
}
