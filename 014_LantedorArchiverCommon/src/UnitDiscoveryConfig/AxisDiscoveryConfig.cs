/*
 * Holds the settings for discovering one vendor's network video units and round-trips them through
 * XML. Each bool and IPAddress setting is an XmlIgnore wrapper over a numeric shadow property, and
 * only the shadow property is serialized. As a result, the XML holds integers rather than text
 * flags or dotted addresses. Deserialize and Serialize both go through SerializationHelper, and
 * any unknown elements collect in Compatibility so they are written back out.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
using Lantedor.Serialization;
using Lantedor.Net;

namespace Lantedor.Archiver.Common.UnitDiscoveryConfig
{
    /// <summary>
    /// Axis discovery config
    /// </summary>
    [XmlRoot("AxisDiscoveryConfig")]
    public class AxisDiscoveryConfig
    {
        /// <summary>
        /// XmlSerializer builds the object with this constructor before setting members, so any
        /// element missing from the XML keeps the default assigned here.
        /// </summary>
        public AxisDiscoveryConfig()
        {
            IpScan = false;
            Port = 80;
            SecureHttpPort = 443;
            // These go through the StartIP and StopIP setters, so the defaults are stored as uint
            // values in StartIPSerializable and StopIPSerializable.
            StartIP = IPAddress.Parse("0");
            StopIP = IPAddress.Parse("255.255.255.255");
            UserName = string.Empty;
            Password = string.Empty;
            UseHttps = false;

        }

        /// <summary>
        /// The IpScan setter writes this as 1 or 0, and on read any nonzero value counts as true.
        /// </summary>
        [XmlElement("IpScan")]
        public int IpScanSerializable { get; set; }

        /// <summary>
        /// IP scan
        /// </summary>
        [XmlIgnore]
        public bool IpScan
        {
            get
            {
                return IpScanSerializable != 0;
            }
            set
            {
                IpScanSerializable = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Gets or sets the port to use.
        /// </summary>
        [XmlElement("Port")]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the secure HTTP port used to communicate.
        /// </summary>
        [XmlElement("SecureHttpPort")]
        public int SecureHttpPort { get; set; }

        [XmlElement("StartIP")]
        public uint StartIPSerializable { get; set; }

        /// <summary>
        /// Gets or sets the start IP for scanning
        /// </summary>
        [XmlIgnore]
        public IPAddress StartIP
        {
            get
            {
                // The stored uint is widened to long because the conversion extension takes a
                // long, matching ToLongValue in the setter.
                return ((long)StartIPSerializable).ToIpAddress();
            }
            set
            {
                // Any address that is not IPv4 is stored as 0 instead of throwing. A uint has room
                // for the 32 bits of an IPv4 address.
                StartIPSerializable = value.IsIPv4() ? (uint)value.ToLongValue() : 0;
            }
        }

        [XmlElement("StopIP")]
        public uint StopIPSerializable { get; set; }

        /// <summary>
        /// Gets or sets the stop IP for scanning
        /// </summary>
        [XmlIgnore]
        public IPAddress StopIP
        {
            get
            {
                // Read back the same way as StartIP.
                return ((long)StopIPSerializable).ToIpAddress();
            }
            set
            {
                // Same rule as StartIP: a non-IPv4 address is stored as 0.
                StopIPSerializable = value.IsIPv4() ? (uint)value.ToLongValue() : 0;
            }
        }

        /// <summary>
        /// User name
        /// </summary>
        [XmlElement("UserName")]
        public string UserName { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        [XmlElement("Password")]
        public string Password { get; set; }

        /// <summary>
        /// Uses the same 1/0 encoding as IpScanSerializable.
        /// </summary>
        [XmlElement("UseHttps")]
        public int UseHttpsSerializable { get; set; }

        /// <summary>
        /// Gets or sets the HTTPS flag.
        /// </summary>
        [XmlIgnore]
        public bool UseHttps
        {
            get
            {
                return UseHttpsSerializable != 0;
            }
            set
            {
                UseHttpsSerializable = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Deserialize an AxisDiscoveryConfig from an XML string.
        /// </summary>
        /// <param name="xml">The XML string represenation of the AxisDiscoveryConfig.</param>
        /// <returns>The deserialized AxisDiscoveryConfig object.</returns>
        public static AxisDiscoveryConfig Deserialize(string xml)
        {
            return SerializationHelper.Deserialize<AxisDiscoveryConfig>(xml);
        }

        /// <summary>
        /// Serializes this AxisDiscoveryConfig
        /// </summary>
        /// <returns>String of Xml that represents this AxisDiscoveryConfig</returns>
        public string Serialize()
        {
            return SerializationHelper.SerializeToCompactXml(this, typeof(AxisDiscoveryConfig), true);
        }

        /// <summary>
        /// Gets or sets all elements from both the current and previous version deserialization
        /// to ensure compatibility.
        /// </summary>
        [XmlAnyElementAttribute()]
        public XmlElement[] Compatibility
        {
            // Through XmlAnyElement, the serializer puts here every element it cannot map to a
            // member and emits them again on Serialize, so settings it does not know survive a
            // round trip.
            get;
            set;
        }
    }
}
