/*
 * Round-trip tests for several archiver record types. Each record goes through the serializer its
 * type uses: SerializationHelper, the type's own Serialize and Deserialize pair, or a
 * DataContractSerializer. Each test writes or builds a record, reads it back and compares fields.
 * The tests also pin the defaults that missing input keeps and the exceptions that malformed input
 * raises.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.CamFiles;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.UnitDiscoveryConfig;
using Lantedor.Serialization;
using Xunit;

namespace Lantedor.Tests.ArchiverCommon
{
    public class XmlRecordTests
    {
        [Fact]
        public void FileClosedEvent_ReadsWhatTheSerializerWrites()
        {
            // The helper's compact XML is the input that Deserialize must accept, so the writer
            // and the reader are tested against each other.
            string xml = SerializationHelper.SerializeToCompactXml(new XmlFileClosedEvent { FileNo = 7, Path = @"D:\a.g64", SourceNo = 2 }, typeof(XmlFileClosedEvent), true);

            var read = XmlFileClosedEvent.Deserialize(xml);

            Assert.Equal(7, read.FileNo);
            Assert.Equal(@"D:\a.g64", read.Path);
            Assert.Equal(2, read.SourceNo);
            // A non-numeric value in the F attribute surfaces as a FormatException, not as a
            // default.
            Assert.Throws<FormatException>(() => XmlFileClosedEvent.Deserialize("<XmlFileClosedEvent F=\"x\" P=\"p\" S=\"1\"/>"));
        }

        [Fact]
        public void AxisDiscoveryConfig_RoundTrip_StoresAddressesAsNumbers()
        {
            // StopIP gets an IPv6 address, which the 32-bit numeric form cannot hold, so it reads
            // back as IPAddress.Any.
            var config = new AxisDiscoveryConfig { StartIP = IPAddress.Parse("10.0.0.1"), StopIP = IPAddress.IPv6Loopback, IpScan = true };

            string xml = config.Serialize();
            var read = AxisDiscoveryConfig.Deserialize(xml);

            // The address is stored as one unsigned number with the first octet highest: 10 << 24
            // | 1 = 0x0A000001.
            Assert.Equal(0x0A000001u, (uint)XElement.Parse(xml).Element("StartIP"));
            Assert.Equal(IPAddress.Parse("10.0.0.1"), read.StartIP);
            Assert.Equal(IPAddress.Any, read.StopIP);
            Assert.True(read.IpScan);
            // Port was never set, so 80 is the default that survives the round trip.
            Assert.Equal(80, read.Port);
            Assert.Equal(IPAddress.Parse("255.255.255.255"), new AxisDiscoveryConfig().StopIP);
        }

        [Fact]
        public void GenericPlusAddUnitConfig_ReadsGuidsAsText_AndKeepsDefaultsOfMissingElements()
        {
            var driver = Guid.NewGuid();
            // The "N" format gives 32 hex digits with no dashes or braces, and the reader must
            // still accept it.
            var read = SerializationHelper.Deserialize<GenericPlusAddUnitXMLConfig>(
                "<GenericPlusAddUnitXMLConfig><DriverGuid>" + driver.ToString("N") + "</DriverGuid><Other>1</Other></GenericPlusAddUnitXMLConfig>");

            Assert.Equal(driver, read.DriverGuid);
            // ControlPort and DynamicEncodersActivated are absent from the input, so their
            // defaults 1024 and 2 remain.
            Assert.Equal(1024, read.ControlPort);
            Assert.Equal(2, read.DynamicEncodersActivated);
            // The unknown Other element is kept in Any rather than dropped.
            Assert.Equal("Other", Assert.Single(read.Any).Name);
            // Writing back uses the braced "B" format, so the Guid's text differs between input
            // and output.
            Assert.Contains(driver.ToString("B"), SerializationHelper.SerializeToCompactXml(read, typeof(GenericPlusAddUnitXMLConfig), true));
            // XmlSerializer wraps errors raised while reading, so an unparsable Guid reaches the
            // caller as InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => SerializationHelper.Deserialize<GenericPlusAddUnitXMLConfig>(
                "<GenericPlusAddUnitXMLConfig><UnitGuid>bad</UnitGuid></GenericPlusAddUnitXMLConfig>"));
        }

        [Fact]
        public void NetworkTraceResult_ReadsStatusAndDumpFile()
        {
            var read = NetworkTraceResultXml.Deserialize("<CaptureStatus><StatusCode>3</StatusCode><DumpFile>c.pcap</DumpFile></CaptureStatus>");

            // Each detail property holds the whole element as text, tags included, not just its
            // inner value.
            Assert.Equal("<StatusCode>3</StatusCode>", read.StatusCodeDetail);
            Assert.Equal("<DumpFile>c.pcap</DumpFile>", read.DumpFileDetail);
        }

        [Fact]
        public void OmniPersistenceWriter_NestsFolders_AndWritesEachValueType()
        {
            var text = new StringBuilder();
            var writer = new OmniPersistenceXmlWriter(text, 0, 2);
            // This Guid starts with a digit, which an XML element name may not. The expected
            // folder name therefore carries a leading underscore and upper-case hex.
            var id = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

            writer.AddFolder(id);
            writer.AddValue("Name", "cam");
            writer.AddValue("Mode", "3", 2);
            writer.AddValue("On", true);
            writer.EndFolder(id);

            // Values inside the folder are indented two spaces and every line ends with CRLF. The
            // bool is written as 1, and the explicit value type 2 appears as given.
            Assert.Equal(
                "<_0F8FAD5B-D9CB-469F-A165-70867728950E ElementType=\"0\" ValueType=\"3\">\r\n" +
                "  <Name ElementType=\"1\" ValueType=\"1\">cam</Name>\r\n" +
                "  <Mode ElementType=\"1\" ValueType=\"2\">3</Mode>\r\n" +
                "  <On ElementType=\"1\" ValueType=\"0\">1</On>\r\n" +
                "</_0F8FAD5B-D9CB-469F-A165-70867728950E>\r\n", text.ToString());
        }

        [Fact]
        public void MastershipChangeRequests_TravelAsADataContract()
        {
            var entity = Guid.NewGuid();
            var args = new MastershipChangeRequestsEventArgs(new[] { new MastershipChangeRequest(entity, true) });
            var serializer = new DataContractSerializer(typeof(MastershipChangeRequestsEventArgs));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, args);
            // After WriteObject the position is at the end of the stream, so ReadObject would find
            // nothing without this rewind.
            stream.Position = 0;
            var read = (MastershipChangeRequestsEventArgs)serializer.ReadObject(stream);

            var request = Assert.Single(read.Requests);
            Assert.Equal(entity, request.EntityId);
            Assert.True(request.Master);
        }

        [Fact]
        public void LocatorInfo_EqualsByEndPointsInAnyOrder()
        {
            // LocatorId is set only on the first object, so Equals ignores it. The endpoints are
            // listed in opposite orders.
            var first = new LocatorInfo { LocatorEndPoints = { "a:1", "b:2" }, LocatorId = Guid.NewGuid() };
            var second = new LocatorInfo { LocatorEndPoints = { "b:2", "a:1" } };

            Assert.True(first.Equals(second));
            second.SecureCommunication = true;
            Assert.False(first.Equals(second));
            Assert.False(first.Equals(null));
        }
    }
}
