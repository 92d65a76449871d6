/*
 * An imported polyline with its optional width and ARGB color; a stored line without points gives
 * nothing.
 */
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.Platform.Maps.Layers
{
    public sealed class MapLine : MapMarker
    {
        public double? Width { get; set; }

        public int? Color { get; set; }

        public static MapLine FromXml(XmlMapLine xml)
        {
            if (xml?.Points == null || xml.Points.Count == 0)
            {
                return null;
            }
            var line = new MapLine { Name = xml.Name, Description = xml.Description, Width = xml.Width, Color = xml.Color };
            foreach (XmlMapPoint point in xml.Points)
            {
                line.Add(new MapPoint(point.Latitude, point.Longitude));
            }
            return line;
        }
    }
}
