/*
 * Carries the file number, path and source number of a closed recording file. XmlSerializer maps
 * these to the attributes F, P and S and keeps unknown child elements in Compatibility.
 * Deserialize reads the same attributes back.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Lantedor.Archiver.Common
{
    public class XmlFileClosedEvent
    {
        [XmlAttribute("F")]
        public int FileNo { get; set; }

        [XmlAttribute("P")]
        public string Path { get; set; }

        [XmlAttribute("S")]
        public int SourceNo { get; set; }

        [XmlAnyElement]
        public XmlElement[] Compatibility { get; set; }

        public XmlFileClosedEvent()
        {
            FileNo = -1;
            SourceNo = -1;
            Path = string.Empty;
        }

        public static XmlFileClosedEvent Deserialize(string xml)
        {
            XElement xmlVideoChannelConfiguration = XElement.Parse(xml);
            // int.Parse throws when F or S is not an integer.
            int nr = int.Parse(xmlVideoChannelConfiguration.Attribute("F").Value);
            int sourceNo = int.Parse(xmlVideoChannelConfiguration.Attribute("S").Value);
            string path = xmlVideoChannelConfiguration.Attribute("P").Value;
            return new XmlFileClosedEvent { FileNo = nr, SourceNo = sourceNo, Path = path };
        }
    }
}
