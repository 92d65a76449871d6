/*
 * Data of the event an agent raises when it finds an expired file that is older than the retention
 * period allows: by how many days the file exceeds retention, and the agent's tolerance settings.
 * XmlSerializer maps these to attributes of the root element.
 */
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Serialization;

namespace Lantedor.Archiver.Common
{
    [XmlRoot("TooOldExpiredFileFound")]
    public class XmlTooOldExpiredFileFoundEvent
    {
        [XmlAttribute("DaysExceedsRetentionBy")]
        public int DaysExceedsRetentionBy { get; set; }

        [XmlAttribute("AllowedExcessRetentionHours")]
        public int AllowedExcessRetentionHours { get; set; }

        [XmlAttribute("HoursBeforeExcessRetentionAreAccepted")]
        public int HoursBeforeExcessRetentionAreAccepted { get; set; }

        [XmlAnyElement]
        public XmlElement[] Compatibility { get; set; }

        public static XmlTooOldExpiredFileFoundEvent Deserialize(string xml)
        {
            return SerializationHelper.Deserialize<XmlTooOldExpiredFileFoundEvent>(xml);
        }
    }
}
