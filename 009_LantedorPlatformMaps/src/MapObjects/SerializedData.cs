/*
 * Base of the data a map object saves in the directory: where it stands on the map (position,
 * relative size, rotation, scale) and its drawing order. Each map object class saves into the data
 * class its MapObject attribute names.
 */
using System.Xml.Serialization;

namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class SerializedData
    {
        protected SerializedData()
        {
        }

        protected SerializedData(MapObject mapObject)
        {
            Latitude = mapObject.Latitude;
            Longitude = mapObject.Longitude;
            RelativeWidth = mapObject.RelativeWidth;
            RelativeHeight = mapObject.RelativeHeight;
            Rotation = mapObject.Rotation;
            ScaleX = mapObject.Scale.X;
            ScaleY = mapObject.Scale.Y;
            ZIndex = mapObject.ZIndex;
        }

        [XmlElement("Latitude")]
        public double Latitude { get; set; }

        [XmlElement("Longitude")]
        public double Longitude { get; set; }

        [XmlElement("RelativeWidth")]
        public double RelativeWidth { get; set; }

        [XmlElement("RelativeHeight")]
        public double RelativeHeight { get; set; }

        [XmlElement("Rotation")]
        public double Rotation { get; set; }

        [XmlElement("ScaleX")]
        public double ScaleX { get; set; } = 1;

        [XmlElement("ScaleY")]
        public double ScaleY { get; set; } = 1;

        [XmlElement("ZIndex")]
        public int ZIndex { get; set; }
    }
}
