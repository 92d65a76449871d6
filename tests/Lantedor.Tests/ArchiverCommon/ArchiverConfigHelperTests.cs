/*
 * Checks how ArchiverConfigHelper fills in a new archiver agent's defaults and how it keeps camera
 * links in serialized drive groups. Most tests hand it EntityFake proxies. The server fake answers
 * drive and port queries from fixed data. The agent fake records the last arguments of each call,
 * so a test reads back what was written, such as the XML passed to set_SpecificConfigXml, and
 * deserializes it. One test goes through an in-process directory instead, and the last three edit
 * lists of serialized XmlDriveGroup strings in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lantedor.Archiver.Common;
using Lantedor.DirectoryServer;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.XmlBusinessObjects.Agent;
using Lantedor.VideoSurveillance.BusinessObjects;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    public class ArchiverConfigHelperTests
    {
        const long Gigabyte = 1L << 30;

        /// <summary>
        /// One id shared by every fake server, so a test can compare the guid passed to SetServer
        /// with it.
        /// </summary>
        static readonly Guid ServerGuid = Guid.NewGuid();

        /// <summary>
        /// Builds a server fake whose BeginGetDrives returns a finished task. EndGetDrives returns
        /// the given drives, or throws an IOException when drives is null, acting like a server
        /// that cannot be reached. GetListOfConfiguredPorts returns the list as the ports already
        /// in use.
        /// </summary>
        static IBOServer Server(IEnumerable<DriveItemInfo> drives, List<ushort> ports)
        {
            return new EntityFake<IBOServer>(new Dictionary<string, Func<object[], object>>
            {
                ["get_EntityGuid"] = args => ServerGuid,
                ["get_DefaultDatabaseServer"] = args => @"(local)\SQLEXPRESS",
                ["BeginGetDrives"] = args => Task.FromResult(0),
                ["EndGetDrives"] = args => drives ?? throw new IOException("server unreachable"),
                ["GetListOfConfiguredPorts"] = args => ports,
            }).Entity;
        }

        static DriveItemInfo Drive(string name, DriveType type, long size)
        {
            return new DriveItemInfo { Name = name, DriveType = type, TotalSize = size };
        }

        [Fact]
        public void InitializeAgentToDefaultValues_ArchivesOnTheFirstDataDrive_AndMovesPortsOffTakenOnes()
        {
            // C:\ and D:\ are fixed, E:\ is a network drive and F:\ a CD-ROM; the expected group
            // below keeps C, E and D in this order and drops only the CD-ROM.
            var drives = new[] { Drive(@"C:\", DriveType.Fixed, 100 * Gigabyte), Drive(@"E:\", DriveType.Network, 500 * Gigabyte),
                Drive(@"F:\", DriveType.CDRom, Gigabyte), Drive(@"D:\", DriveType.Fixed, 200 * Gigabyte) };
            // 555, 556 and 575 plus 15000 through 15009 are taken, so each expected port below is
            // the next free one: 557, 576 and 15010.
            var ports = new List<ushort> { 555, 556, 575 };
            for (int port = 15000; port < 15010; port++)
            {
                ports.Add((ushort)port);
            }
            // With an empty handler table every call on the agent returns null and only its
            // arguments are recorded.
            var agent = new EntityFake<IBOArchiverAgent>(new Dictionary<string, Func<object[], object>>());

            ArchiverConfigHelper.InitializeAgentToDefaultValues(agent.Entity, Server(drives, ports));

            // Calls keeps the arguments of the last call of each name, so index 0 is the XML
            // string the helper wrote.
            var xml = (ArchiverAgentXml)XmlBusinessObjectBase.Deserialize((string)agent.Calls["set_SpecificConfigXml"][0], typeof(ArchiverAgentXml));
            XmlDriveGroup group = XmlDriveGroup.Deserialize(Assert.Single(xml.DriveGroups));
            Assert.Equal(XmlDriveGroup.DefaultDiskGroupId, group.Id);
            Assert.Equal(new[] { @"C:\", @"E:\", @"D:\" }, group.Drives.ConvertAll(d => d.FilePath));
            // Only D:\ is enabled for archiving; C:\ and the network drive E:\ stay in the list
            // but switched off.
            Assert.Equal(new[] { false, false, true }, group.Drives.ConvertAll(d => d.Enabled));
            Assert.Equal(2048u, group.Drives[2].MaximumSpace);
            Assert.False(group.Drives[1].Local);
            // The backup folder is expected on the network drive E:\, not on the archiving drive
            // D:\.
            Assert.Equal(Path.Combine(@"E:\", ArchiverConfigHelper.DefaultBackupDirectoryName), xml.ArchiveBackupPath);
            Assert.Equal(557, xml.RtspPort);
            Assert.Equal(576, xml.RtspPortUnitControl);
            // 15010 to 20009 inclusive is a range of 5000 ports, starting just past the taken
            // ports 15000 to 15009.
            Assert.Equal(15010, xml.DeviceStartPort);
            Assert.Equal(20009, xml.DeviceEndPort);
            Assert.Equal("Agent", agent.Calls["set_Name"][0]);
            Assert.Equal(ServerGuid, agent.Calls["SetServer"][0]);
            // The database instance is taken from the server's DefaultDatabaseServer, and the
            // database is named Archiver.
            var database = (IDatabaseConfiguration)agent.Calls["SetDatabaseConfiguration"][0];
            Assert.Equal(@"(local)\SQLEXPRESS", database.DatabaseInstance);
            Assert.Equal("Archiver", database.DatabaseName);
        }

        [Fact]
        public void InitializeAgentToDefaultValues_ThroughTheDirectory_TakesTheServersDrivesAndFreePorts()
        {
            Guid server = Guid.NewGuid(), agent = Guid.NewGuid();
            // The server holds ports 555 and 556, and a role running on it holds 575. The expected
            // 557 and 576 below show that ports of roles placed on the server also count as taken.
            var directory = new InProcessDirectory(new XDocument(new XElement("directory",
                new XElement("entity", new XAttribute("type", "Server"), new XAttribute("guid", server), new XAttribute("defaultDatabaseServer", @"(local)\SQLEXPRESS"),
                    new XElement("port", new XAttribute("number", 555)), new XElement("port", new XAttribute("number", 556))),
                new XElement("entity", new XAttribute("type", "Role"), new XAttribute("guid", Guid.NewGuid()), new XAttribute("currentServer", server), new XElement("port", new XAttribute("number", 575))),
                new XElement("entity", new XAttribute("type", "ArchiverAgent"), new XAttribute("guid", agent)))));
            var entities = new DirectoryClient(directory).Proxy.EntityManager;

            ArchiverConfigHelper.InitializeAgentToDefaultValues(entities.GetEntity<IBOArchiverAgent>(agent), entities.GetEntity<IBOServer>(server));

            var xml = (ArchiverAgentXml)XmlBusinessObjectBase.Deserialize(entities.GetEntity<IBOArchiverAgent>(agent).SpecificConfigXml, typeof(ArchiverAgentXml));
            // The directory lists no drives, so the expected list is this machine's own ready
            // fixed and network drives in DriveInfo order; the result depends on the host the test
            // runs on.
            Assert.Equal(DriveInfo.GetDrives().Where(d => d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network)).Select(d => d.Name),
                XmlDriveGroup.Deserialize(Assert.Single(xml.DriveGroups)).Drives.ConvertAll(d => d.FilePath));
            Assert.Equal(557, xml.RtspPort);
            Assert.Equal(576, xml.RtspPortUnitControl);
            // Reads the agent's element back from the directory to check that the database
            // settings and the server link were stored as attributes.
            XElement stored = directory.Find(agent).Element;
            Assert.Equal(new[] { @"(local)\SQLEXPRESS", "Archiver", server.ToString() },
                new[] { "databaseInstance", "databaseName", "currentServer" }.Select(name => (string)stored.Attribute(name)));
        }

        [Fact]
        public void InitializeAgentToDefaultValues_WithoutDrivesOrRoomForAFullRange_TakesTheLargestFreeRange()
        {
            // 64000 and every 4000th port from 15000 to 59000 are taken. The gaps between the
            // lower ones hold 3999 ports each and 59001 to 63999 holds 4999, so no gap fits a full
            // 5000-port range and the widest gap is expected.
            var ports = new List<ushort> { 64000 };
            for (int port = 15000; port < 60000; port += 4000)
            {
                ports.Add((ushort)port);
            }
            var agent = new EntityFake<IBOArchiverAgent>(new Dictionary<string, Func<object[], object>>());

            // Null drives make EndGetDrives throw, and the test expects an agent with no drives
            // and an empty backup path rather than an exception.
            ArchiverConfigHelper.InitializeAgentToDefaultValues(agent.Entity, Server(null, ports));

            var xml = (ArchiverAgentXml)XmlBusinessObjectBase.Deserialize((string)agent.Calls["set_SpecificConfigXml"][0], typeof(ArchiverAgentXml));
            Assert.Empty(XmlDriveGroup.Deserialize(Assert.Single(xml.DriveGroups)).Drives);
            Assert.Equal(string.Empty, xml.ArchiveBackupPath);
            Assert.Equal(59001, xml.DeviceStartPort);
            Assert.Equal(63999, xml.DeviceEndPort);
        }

        [Fact]
        public void GetArchiverDefaultDrives_WithOnlyTheSystemDrive_UsesItForBoth()
        {
            XmlDrive archiving;
            string backup;

            // With a single candidate drive, the same drive serves for archiving and holds the
            // backup folder.
            ArchiverConfigHelper.GetArchiverDefaultDrives(new[] { new XmlDrive(@"c:\", "V", 1, true, false) }, out archiving, out backup);

            Assert.Equal(@"c:\", archiving.FilePath);
            Assert.Equal(Path.Combine(@"c:\", "ArchiverBackupFolder"), backup);
        }

        /// <summary>
        /// Serializes two groups: a non-default one with no drives or cameras at index 0, then the
        /// default group with the given camera links at index 1, which is where the tests look.
        /// </summary>
        static List<string> Groups(params XmlEncoderDiskInfo[] defaultCameras)
        {
            return new List<string>
            {
                new XmlDriveGroup(Guid.NewGuid(), "Other", null, null).Serialize(),
                new XmlDriveGroup(XmlDriveGroup.DefaultDiskGroupId, XmlDriveGroup.DefaultDiskGroupName, null, new List<XmlEncoderDiskInfo>(defaultCameras)).Serialize(),
            };
        }

        [Fact]
        public void UpdateDiskGroupConfig_RekeysAnExistingLink()
        {
            // The link is stored under the encoder id while the call names the camera id; every
            // possible form of the encoder's guid is passed so the helper can find the old entry.
            Guid encoder = Guid.NewGuid(), camera = GuidUtilities.ToCameraId(encoder);
            List<string> groups = Groups(new XmlEncoderDiskInfo(encoder, true, 30, true));

            // The call reports a change, and the link is re-keyed to the camera id while its
            // stored retention of 30 stays, even though 5 is passed.
            Assert.True(ArchiverConfigHelper.UpdateDiskGroupConfig(groups, GuidUtilities.GetAllPossibleCamGuids(encoder), camera, false, false, 5, false, true));

            XmlEncoderDiskInfo link = Assert.Single(XmlDriveGroup.Deserialize(groups[1]).AssociatedCameras);
            Assert.Equal(camera, link.EncoderId);
            Assert.Equal(30, link.RetentionPeriod);
        }

        [Fact]
        public void UpdateDiskGroupConfig_OverwritesCustomSettings_ButLeavesEqualOrDefaultOnes()
        {
            Guid camera = Guid.NewGuid();
            List<string> groups = Groups(new XmlEncoderDiskInfo(camera, true, 30, true));

            // Passing the stored retention 30 changes nothing, and the second call, with 10 but
            // other flags, leaves the link too. Only the third call, whose seventh argument is
            // false, overwrites the retention and returns true.
            Assert.False(ArchiverConfigHelper.UpdateDiskGroupConfig(groups, new[] { camera }, camera, true, true, 30, true, true));
            Assert.False(ArchiverConfigHelper.UpdateDiskGroupConfig(groups, new[] { camera }, camera, false, true, 10, true, true));
            Assert.True(ArchiverConfigHelper.UpdateDiskGroupConfig(groups, new[] { camera }, camera, true, true, 10, false, true));
            Assert.Equal(10, Assert.Single(XmlDriveGroup.Deserialize(groups[1]).AssociatedCameras).RetentionPeriod);

            // A link whose last constructor flag is false is left as it is, even when a different
            // retention is passed.
            groups = Groups(new XmlEncoderDiskInfo(camera, true, 30, false));
            Assert.False(ArchiverConfigHelper.UpdateDiskGroupConfig(groups, new[] { camera }, camera, true, false, 10, true, true));
        }

        [Fact]
        public void UpdateDiskGroupConfig_AddsAMissingLinkToTheDefaultGroup_OnlyWhenAsked()
        {
            Guid camera = Guid.NewGuid();
            List<string> groups = Groups();
            string before = groups[1];

            // With the last argument false a missing link is not added: the call returns false and
            // the default group's text is unchanged.
            Assert.False(ArchiverConfigHelper.UpdateDiskGroupConfig(groups, new[] { camera }, camera, false, false, 5, true, false));
            Assert.Equal(before, groups[1]);

            // A string that is not a drive group is put first; the helper is expected to step over
            // it, and the default group moves to index 2.
            groups.Insert(0, "not a drive group");
            Assert.True(ArchiverConfigHelper.UpdateDiskGroupConfig(groups, new[] { camera }, camera, false, true, 5, true, true));
            XmlEncoderDiskInfo link = Assert.Single(XmlDriveGroup.Deserialize(groups[2]).AssociatedCameras);
            // Comparing with a new instance relies on XmlEncoderDiskInfo comparing by value; the
            // passed retention 5 is the one stored.
            Assert.Equal(new XmlEncoderDiskInfo(camera, true, 5, true), link);
        }
    }
}
