// Stand-in for the video business objects (the framework assembly is not here): the link of one camera (encoder) to a
// drive group, with its own retention settings when it does not use the group's.
using System;
using System.Xml.Serialization;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class XmlEncoderDiskInfo : IEquatable<XmlEncoderDiskInfo>
    {
        public XmlEncoderDiskInfo()
        {
        }

        public XmlEncoderDiskInfo(Guid encoderId, bool retentionEnabled, int retentionPeriod, bool usesCustomSettings)
        {
            EncoderId = encoderId;
            RetentionEnabled = retentionEnabled;
            RetentionPeriod = retentionPeriod;
            UsesCustomSettings = usesCustomSettings;
        }

        [XmlAttribute("Id")]
        public Guid EncoderId { get; set; }

        [XmlAttribute("RetentionEnabled")]
        public bool RetentionEnabled { get; set; }

        /// <summary>
        /// In days.
        /// </summary>
        [XmlAttribute("Retention")]
        public int RetentionPeriod { get; set; }

        [XmlAttribute("Custom")]
        public bool UsesCustomSettings { get; set; }

        public bool Equals(XmlEncoderDiskInfo other)
        {
            return other != null && EncoderId == other.EncoderId && RetentionEnabled == other.RetentionEnabled
                && RetentionPeriod == other.RetentionPeriod && UsesCustomSettings == other.UsesCustomSettings;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as XmlEncoderDiskInfo);
        }

        public override int GetHashCode()
        {
            return EncoderId.GetHashCode() ^ RetentionPeriod;
        }
    }
}
