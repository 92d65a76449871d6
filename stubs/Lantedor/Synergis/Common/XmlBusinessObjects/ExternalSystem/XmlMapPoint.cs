// Stand-in for the directory's map configuration records (the framework assembly is not here): a point of a stored map shape.
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapPoint
    {
        [XmlAttribute("Latitude")]
        public double Latitude { get; set; }

        [XmlAttribute("Longitude")]
        public double Longitude { get; set; }
    }
}
