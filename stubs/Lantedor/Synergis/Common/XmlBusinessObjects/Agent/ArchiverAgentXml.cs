// Stand-in for the agent business objects (the framework assembly is not here): an archiver agent's XML configuration
// (its drive groups as XML text, backup folder, network card and ports).
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using Lantedor.Net;
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Agent
{
    [XmlRoot("ArchiverAgent")]
    public class ArchiverAgentXml : XmlBusinessObjectBase
    {
        public ArchiverAgentXml()
            : base(typeof(ArchiverAgentXml))
        {
            DriveGroups = new List<string>();
            ArchiveBackupPath = string.Empty;
            NetworkPhysicalAddress = PhysicalAddress.None;
            RtspPort = IpPorts.Rtsp + 1;
            RtspPortUnitControl = RtspPort + 20;
            TelnetPort = RtspPort + 40;
        }

        /// <summary>
        /// Each drive group as its XML text.
        /// </summary>
        [XmlArray("DriveGroups")]
        [XmlArrayItem("DriveGroup")]
        public List<string> DriveGroups { get; set; }

        [XmlElement("ArchiveBackupPath")]
        public string ArchiveBackupPath { get; set; }

        [XmlIgnore]
        public PhysicalAddress NetworkPhysicalAddress { get; set; }

        [XmlElement("NetworkPhysicalAddress")]
        public string XmlNetworkPhysicalAddress
        {
            get { return (NetworkPhysicalAddress ?? PhysicalAddress.None).ToString(); }
            set { NetworkPhysicalAddress = string.IsNullOrEmpty(value) ? PhysicalAddress.None : PhysicalAddress.Parse(value); }
        }

        [XmlElement("RtspPort")]
        public int RtspPort { get; set; }

        [XmlElement("RtspPortUC")]
        public int RtspPortUnitControl { get; set; }

        [XmlElement("TelnetPort")]
        public int TelnetPort { get; set; }

        [XmlElement("DeviceStartPort")]
        public int DeviceStartPort { get; set; }

        [XmlElement("DeviceEndPort")]
        public int DeviceEndPort { get; set; }
    }
}
