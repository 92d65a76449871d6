/*
 * Projection of a map that is a plain image (not placed on the earth): a "coordinate" is a position in
 * pixels of the image at the map's highest zoom level, longitude to the right and latitude upwards
 * (so the image lies at negative latitudes). At a lower zoom level the pixels are halved once per
 * level below the highest one.
 */
using System;
using GMap.NET;

namespace Lantedor.Platform.Maps.Tiles
{
    public sealed class ImageProjection : PureProjection
    {
        private readonly int m_maxZoom;

        public ImageProjection(int maxZoom)
        {
            m_maxZoom = maxZoom;
        }

        public override GPoint FromLatLngToPixel(double lat, double lng, int zoom)
        {
            double scale = Math.Pow(2, zoom - m_maxZoom);
            return new GPoint((long)Math.Round(lng * scale), (long)Math.Round(-lat * scale));
        }

        public override PointLatLng FromPixelToLatLng(long x, long y, int zoom)
        {
            double scale = Math.Pow(2, zoom - m_maxZoom);
            return new PointLatLng(-y / scale, x / scale);
        }
    }
}
