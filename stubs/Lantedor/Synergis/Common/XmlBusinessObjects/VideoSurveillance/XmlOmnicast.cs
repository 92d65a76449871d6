// Stand-in for the role business objects (the framework assembly is not here): the XML configuration of a federation
// role: <XmlOmnicast><VideoRedirectionMode>true</VideoRedirectionMode></XmlOmnicast>.
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    [XmlRoot("XmlOmnicast")]
    public class XmlOmnicast : XmlBusinessObjectBase
    {
        public XmlOmnicast()
            : base(typeof(XmlOmnicast))
        {
        }

        /// <summary>
        /// True when the federated video goes through this system's redirectors.
        /// </summary>
        public bool VideoRedirectionMode { get; set; }

        /// <summary>
        /// Reads the configuration; an empty text gives the defaults. Throws on XML that is not one.
        /// </summary>
        public static XmlOmnicast Deserialize(string xml)
        {
            return string.IsNullOrEmpty(xml) ? new XmlOmnicast() : (XmlOmnicast)Deserialize(xml, typeof(XmlOmnicast), true);
        }
    }
}
