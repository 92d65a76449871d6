// Stand-in for the directory server's client objects (the directory server is not rebuilt here): an object placed on
// a map, read from a mapObject element of the map's entity: guid, type (the map object type id), link (the entity
// shown), layer, latitude, longitude, relativeWidth, relativeHeight, rotation, zIndex, file, and the object's saved
// data as the element's text.
using System;
using System.Globalization;
using System.Xml.Linq;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryMapObject : IMapObject
    {
        public DirectoryMapObject(Guid map, XElement element)
        {
            Map = map;
            Guid = (Guid)element.Attribute("guid");
            Type = (Guid?)element.Attribute("type") ?? Guid.Empty;
            Link = (Guid?)element.Attribute("link");
            LayerId = (Guid?)element.Attribute("layer") ?? Guid.Empty;
            Latitude = Read(element, "latitude");
            Longitude = Read(element, "longitude");
            RelativeWidth = Read(element, "relativeWidth");
            RelativeHeight = Read(element, "relativeHeight");
            Rotation = Read(element, "rotation");
            ZIndex = (int?)element.Attribute("zIndex") ?? 0;
            File = (Guid?)element.Attribute("file");
            Data = element.Value;
        }

        public Guid Guid { get; }

        public Guid? Link { get; set; }

        public Guid? Map { get; }

        public Guid Type { get; }

        public Guid LayerId { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double RelativeHeight { get; set; }

        public double RelativeWidth { get; set; }

        public double Rotation { get; set; }

        public int ZIndex { get; set; }

        public string Data { get; set; }

        public Guid? File { get; set; }

        static double Read(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
