// Stand-in for the directory's map configuration records (the framework assembly is not here): the icon of a stored map symbol.
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapIcon
    {
        public bool IsAbsoluteUri { get; set; }

        public string Uri { get; set; }

        public byte[] Image { get; set; }

        public double HotSpotX { get; set; }

        public double HotSpotY { get; set; }

        public int HotSpotXUnits { get; set; }

        public int HotSpotYUnits { get; set; }

        public double Scale { get; set; } = 1;
    }
}
