/*
 * An imported point shown as an icon, with its own icon for the highlighted state.
 */
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;

namespace Lantedor.Platform.Maps.Layers
{
    public sealed class MapSymbol : MapMarker
    {
        /// <summary>
        /// The constructor adds the one point, so Points[0] exists from construction, and Latitude
        /// and Longitude read it.
        /// </summary>
        public MapSymbol(double latitude, double longitude)
        {
            Add(new MapPoint(latitude, longitude));
        }

        public double Latitude => Points[0].Latitude;

        public double Longitude => Points[0].Longitude;

        public MapIcon IconUri { get; set; }

        public MapIcon HighlightIconUri { get; set; }

        /// <summary>
        /// Only a null record gives null. Unlike lines and polygons, there is no point list to
        /// check, since the position is two plain values.
        /// </summary>
        public static MapSymbol FromXml(XmlMapSymbol xml)
        {
            if (xml == null)
            {
                return null;
            }
            return new MapSymbol(xml.Latitude, xml.Longitude)
            {
                Name = xml.Name,
                Description = xml.Description,
                IconUri = MapIcon.FromXml(xml.Icon),
                HighlightIconUri = MapIcon.FromXml(xml.HighlightIcon)
            };
        }
    }
}
