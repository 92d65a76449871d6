// Stand-in for the video business objects (the framework assembly is not here): one disk of an archiver's drive
// group, where the archives go and how many megabytes they may take there.
using System;
using System.Xml.Serialization;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    [XmlRoot("Drive")]
    public class XmlDrive : IEquatable<XmlDrive>
    {
        /// <summary>
        /// The folder under the drive's root that holds the archives.
        /// </summary>
        public const string DefaultDiskDirectory = "VideoArchives";

        public XmlDrive()
        {
        }

        public XmlDrive(string filePath, string directory, uint maximumSpace, bool local, bool enabled)
        {
            FilePath = filePath;
            Directory = directory;
            MaximumSpace = maximumSpace;
            Local = local;
            Enabled = enabled;
        }

        /// <summary>
        /// The drive's root, such as E:\.
        /// </summary>
        [XmlAttribute("Path")]
        public string FilePath { get; set; }

        [XmlAttribute("Directory")]
        public string Directory { get; set; }

        /// <summary>
        /// In megabytes.
        /// </summary>
        [XmlAttribute("MaxSpace")]
        public uint MaximumSpace { get; set; }

        [XmlAttribute("Local")]
        public bool Local { get; set; }

        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        public bool Equals(XmlDrive other)
        {
            return other != null && FilePath == other.FilePath && Directory == other.Directory && MaximumSpace == other.MaximumSpace
                && Local == other.Local && Enabled == other.Enabled;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as XmlDrive);
        }

        public override int GetHashCode()
        {
            return (FilePath ?? string.Empty).GetHashCode() ^ (int)MaximumSpace;
        }
    }
}
