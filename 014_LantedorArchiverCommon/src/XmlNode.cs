/*
 * Holds an archiving node's settings as an XmlSerializer document rooted at Node. These cover
 * identity Guids, backup options, database configuration, drive groups, locator details and RTSP
 * ports. The physical network address is held as a PhysicalAddress but is serialized through the
 * string property XmlNetworkPhysicalAddress. Equality checks identity, address, both RTSP ports,
 * the database configuration and both lists, while ordering uses AgentId alone. Backup options,
 * locator certificate, priority and device ports do not affect equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Net;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.Archiver.Common
{
    [XmlRoot("Node")]
    public class XmlNode : IEquatable<XmlNode>, IComparable<XmlNode>, ICloneable
    {
        [XmlElement("AgentId")]
        public Guid AgentId { get; set; }

        [XmlElement("ArchiveBackupPath")]
        public string ArchiveBackupPath { get; set; }

        [XmlElement("BackupRetentionPeriod")]
        public int BackupRetentionPeriod { get; set; }

        [XmlElement("ArchiveTransferMaxBandwidth")]
        public int ArchiveTransferMaxBandwidth { get; set; }

        [XmlElement("DeleteOldBackupFilesOnDiskFull")]
        public bool DeleteOldBackupFilesOnDiskFull { get; set; }

        [XmlElement("EnableAutomaticBackupCleanup")]
        public bool EnableAutomaticBackupCleanup { get; set; }

        [XmlElement("DatabaseConfiguration")]
        public DatabaseConfigurationXml DatabaseConfiguration { get; set; }

        /// <summary>
        /// The serializer skips this property. It returns the one drive group whose Id equals
        /// XmlDriveGroup.DefaultDiskGroupId, and Single throws when there is no such group, there
        /// are several, or DriveGroups is null.
        /// </summary>
        [XmlIgnore]
        public XmlDriveGroup DefaultDriveGroup
        {
            get { return DriveGroups.Single(dg => dg.Id == XmlDriveGroup.DefaultDiskGroupId); }
        }

        [XmlArray("DriveGroups")]
        [XmlArrayItem("DriveGroup")]
        public List<XmlDriveGroup> DriveGroups { get; set; }

        [XmlElement("LocatorCertificate")]
        public string LocatorCertificate { get; set; }

        [XmlElement("LocatorId")]
        public Guid LocatorId { get; set; }

        /// <summary>
        /// Each end point is written as an EP element inside LocatorEndPoints.
        /// </summary>
        [XmlArray("LocatorEndPoints")]
        [XmlArrayItem("EP")]
        public List<string> LocatorEndPoints { get; set; }

        /// <summary>
        /// The serializer skips this property; XmlNetworkPhysicalAddress carries the value instead.
        /// </summary>
        [XmlIgnore]
        public PhysicalAddress NetworkPhysicalAddress { get; set; }

        [XmlElement("RtspPort")]
        public int RtspPort { get; set; }

        [XmlElement("SecureComm")]
        public bool SecureCommunication { get; set; }

        [XmlElement("RtspPortUC")]
        public int UnitControlRtspPort { get; set; }

        [XmlElement("ServerId")]
        public Guid ServerId { get; set; }

        [XmlElement("ServerName")]
        public string ServerName { get; set; }

        [XmlElement("NetworkPhysicalAddress")]
        public string XmlNetworkPhysicalAddress
        {
            // A null address is written as the text of PhysicalAddress.None.
            get { return NetworkPhysicalAddress != null ? NetworkPhysicalAddress.ToString() : PhysicalAddress.None.ToString(); }
            // Null or empty text reads back as PhysicalAddress.None, never null. Other text goes
            // through PhysicalAddress.Parse, which throws on a malformed address.
            set { NetworkPhysicalAddress = !string.IsNullOrEmpty(value) ? PhysicalAddress.Parse(value) : PhysicalAddress.None; }
        }

        [XmlElement("ArchivingPriority")]
        public int ArchivingPriority { get; set; }

        [XmlElement("Network")]
        public Guid Network { get; set; }

        /// <summary>
        /// Elements that the serializer does not recognise are collected here.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Compatibility { get; set; }


        /// <summary>
        /// Specify the Starting port for Device and Data (media)
        /// </summary>
        public int DeviceStartPort { get; set; }

        /// <summary>
        /// Specify the Ending port for Device and Data (media)
        /// </summary>
        public int DeviceEndPort { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public XmlNode():this(Guid.NewGuid(), Guid.Empty,
            new DatabaseConfigurationXml(),null,
            new List<XmlDriveGroup>())
        {
            // The default constructor replaces the null address passed down the chain with the
            // first listed network interface's address. It also gets a fresh random AgentId and an
            // empty ServerId.
            NetworkPhysicalAddress = 
                System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress();
        }

        public XmlNode(Guid agentId, Guid serverId,
            DatabaseConfigurationXml databaseConfiguration,
            PhysicalAddress networkPhysicalAddress,
            List<XmlDriveGroup> diskGroups)
        {
            AgentId = agentId;
            ServerId = serverId;
            DatabaseConfiguration = databaseConfiguration;
            NetworkPhysicalAddress = networkPhysicalAddress;
            DriveGroups = diskGroups;
            // The RTSP port defaults to one above IpPorts.Rtsp, and the unit-control port sits 20
            // above that.
            RtspPort = IpPorts.Rtsp + 1;
            UnitControlRtspPort = RtspPort + 20;
            // The locator list starts empty, never null.
            LocatorEndPoints = new List<string>();
        }

        public XmlNode Clone()
        {
            // DatabaseConfiguration.Clone is called directly, so cloning throws when that property
            // is null.
            return new XmlNode
            {
                AgentId = AgentId,
                ServerId = ServerId,
                NetworkPhysicalAddress = NetworkPhysicalAddress,
                DatabaseConfiguration = DatabaseConfiguration.Clone(),
                DriveGroups = DriveGroups != null ? new List<XmlDriveGroup>(DriveGroups) : null,
                RtspPort = RtspPort,
                UnitControlRtspPort = UnitControlRtspPort,
                LocatorEndPoints = LocatorEndPoints != null ? new List<string>(LocatorEndPoints) : null
            };
        }

        public int CompareTo(XmlNode other)
        {
            // Ordering uses only AgentId, and other must not be null.
            return AgentId.CompareTo(other.AgentId);
        }


        public bool Equals(XmlNode node)
        {
            if(node == null)
                return false;

            // Addresses compare through the static object.Equals, so two nulls are equal and a
            // null never equals a non-null address.
            if (ServerId != node.ServerId ||
                AgentId != node.AgentId ||
                !Equals(NetworkPhysicalAddress, node.NetworkPhysicalAddress) ||
                RtspPort != node.RtspPort ||
                UnitControlRtspPort != node.UnitControlRtspPort)
                return false;

            // Database configurations are compared only when at least one is set, so two nulls
            // count as equal. The cast to IDatabaseConfiguration picks that interface's Equals
            // overload.
            if( DatabaseConfiguration !=null || node.DatabaseConfiguration !=null )
            {
                if (DatabaseConfiguration == null ||
                   !DatabaseConfiguration.Equals((IDatabaseConfiguration)node.DatabaseConfiguration))
                    return false;
            }

            // The locator end points and then the drive groups must both pass ListEquals for the
            // nodes to be equal.
            if (!LocatorEndPoints.ListEquals(node.LocatorEndPoints))
                return false;

            if (!DriveGroups.ListEquals(node.DriveGroups))
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            // A null argument goes to object.Equals, which gives false for this instance.
            if (obj==null)
                return base.Equals(obj);

            if (!(obj is XmlNode))
                return false;

            return Equals(obj as XmlNode);
        }

        public override int GetHashCode()
        {
            int hash = RtspPort.GetHashCode();
            hash = hash ^ UnitControlRtspPort;
            hash ^= AgentId.GetHashCode();
            hash ^= ServerId.GetHashCode();
            // Null references are skipped here, so an unset address, database configuration or
            // list leaves the hash unchanged.
            if(NetworkPhysicalAddress!=null)
                hash ^= NetworkPhysicalAddress.GetHashCode();
            if(DatabaseConfiguration!=null)
                hash ^= DatabaseConfiguration.GetHashCode();
            if (DriveGroups != null)
                hash ^= DriveGroups.Count;
            if(LocatorEndPoints!=null )
                hash ^= LocatorEndPoints.Count;
            return hash;
        }

        #region ICloneable Members

        /// <summary>
        /// The explicit ICloneable member returns the same result as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
