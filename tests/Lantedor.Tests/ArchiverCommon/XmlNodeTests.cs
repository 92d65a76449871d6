/*
 * Checks that XmlNode survives a compact XML round trip and that Equals notices changes to ports,
 * database settings and drive groups. It also checks that Clone copies the lists and the database
 * settings instead of sharing them.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Lantedor.Archiver.Common;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.XmlBusinessObjects.Role;
using Lantedor.VideoSurveillance.BusinessObjects;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    public class XmlNodeTests
    {
        /// <summary>
        /// Builds a node with one default drive group holding D:\, a database configuration, a MAC
        /// address and one locator end point; the RTSP ports are left as the node sets them.
        /// </summary>
        static XmlNode CreateNode()
        {
            var drives = new List<XmlDrive> { new XmlDrive(@"D:\", XmlDrive.DefaultDiskDirectory, 5120, true, true) };
            var groups = new List<XmlDriveGroup> { new XmlDriveGroup(XmlDriveGroup.DefaultDiskGroupId, XmlDriveGroup.DefaultDiskGroupName, drives, null) };
            var node = new XmlNode(Guid.NewGuid(), Guid.NewGuid(), new DatabaseConfigurationXml { DatabaseInstance = @"(local)\SQLEXPRESS", DatabaseName = "Archiver" },
                PhysicalAddress.Parse("00-11-22-33-44-55"), groups);
            node.LocatorEndPoints.Add("locator:4590");
            return node;
        }

        [Fact]
        public void RoundTrip_GivesAnEqualNode()
        {
            XmlNode node = CreateNode();

            var read = SerializationHelper.Deserialize<XmlNode>(SerializationHelper.SerializeToCompactXml(node, typeof(XmlNode), true));

            Assert.True(node.Equals(read));
            // CreateNode never sets these ports, so 555 and 575 are the values the node gets by
            // default.
            Assert.Equal(555, read.RtspPort);
            Assert.Equal(575, read.UnitControlRtspPort);
            Assert.Equal(@"D:\", Assert.Single(read.DefaultDriveGroup.Drives).FilePath);
        }

        [Fact]
        public void Equals_SeesPortDatabaseAndDriveChanges()
        {
            XmlNode node = CreateNode();
            XmlNode clone = node.Clone();
            Assert.True(node.Equals(clone));

            // This makes the nodes differ only because Clone gave the copy its own database
            // configuration.
            clone.DatabaseConfiguration.DatabaseName = "Other";
            Assert.False(node.Equals(clone));

            clone = node.Clone();
            clone.RtspPort++;
            Assert.False(node.Equals(clone));

            clone = node.Clone();
            clone.DriveGroups = new List<XmlDriveGroup>();
            Assert.False(node.Equals(clone));
            // Equals returns false for an object of another type rather than throwing.
            Assert.False(node.Equals("node"));
        }

        [Fact]
        public void Clone_KeepsItsOwnLists_AndHashesAsTheOriginal()
        {
            XmlNode node = CreateNode();
            XmlNode clone = node.Clone();
            Assert.Equal(node.GetHashCode(), clone.GetHashCode());

            // Changing the clone's lists leaves the original's lists as they were, so Clone copies
            // them rather than sharing them.
            clone.LocatorEndPoints.Add("other:4590");
            clone.DriveGroups.Clear();
            Assert.Single(node.LocatorEndPoints);
            Assert.Single(node.DriveGroups);
        }
    }
}
