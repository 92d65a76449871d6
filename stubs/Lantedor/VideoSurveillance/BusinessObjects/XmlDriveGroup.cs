// Stand-in for the video business objects (the framework assembly is not here): a group of drives that an archiver
// records on, and the cameras linked to it; kept as XML text in the archiver's configuration.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Net;
using Lantedor.Sentinel.Common.XmlBusinessObjects;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    [XmlRoot("DriveGroup")]
    public class XmlDriveGroup : XmlBusinessObjectBase, IEquatable<XmlDriveGroup>
    {
        /// <summary>
        /// The id of the group that every archiver has, and that takes the cameras no other group holds.
        /// </summary>
        public static readonly Guid DefaultDiskGroupId = new Guid("00000000-0000-0000-0000-000000000001");

        public const string DefaultDiskGroupName = "Default Disk Group";

        public XmlDriveGroup()
            : this(Guid.Empty, string.Empty, null, null)
        {
        }

        public XmlDriveGroup(Guid id, string name, List<XmlDrive> drives, List<XmlEncoderDiskInfo> associatedCameras)
            : base(typeof(XmlDriveGroup))
        {
            Id = id;
            Name = name;
            Drives = drives ?? new List<XmlDrive>();
            AssociatedCameras = associatedCameras ?? new List<XmlEncoderDiskInfo>();
        }

        [XmlAttribute("Id")]
        public Guid Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlArray("Drives")]
        [XmlArrayItem("Drive")]
        public List<XmlDrive> Drives { get; set; }

        [XmlArray("Cameras")]
        [XmlArrayItem("Camera")]
        public List<XmlEncoderDiskInfo> AssociatedCameras { get; set; }

        /// <summary>
        /// The group in the XML; null when the text is not a drive group.
        /// </summary>
        public static XmlDriveGroup Deserialize(string xml)
        {
            return Deserialize(xml, typeof(XmlDriveGroup)) as XmlDriveGroup;
        }

        public bool Equals(XmlDriveGroup other)
        {
            return other != null && Id == other.Id && Name == other.Name && Drives.ListEquals(other.Drives) && AssociatedCameras.ListEquals(other.AssociatedCameras);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as XmlDriveGroup);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
