/*
 * Round-trip tests for the intrusion-detection XML objects. An area and a server are serialized
 * with their own Serialize and parsed back with Deserialize. The raw XML is also inspected for
 * element names and for the stored form of enums and periods. Defaults that must survive a round
 * trip are asserted as well.
 */
using System;
using System.Net.NetworkInformation;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.IntrusionDetection;
using Xunit;

namespace Lantedor.Tests.IntrusionDetection
{
    public class IntrusionXmlTests
    {
        [Fact]
        public void Area_RoundTrip_KeepsCapabilitiesAndInputs()
        {
            var input = Guid.NewGuid();
            var area = new IntrusionAreaXml { IsPostponingArm = true, ExtensionXml = "<x/>" };
            // AddInput returns true when it adds a Guid and false when the Guid is already
            // present, so the area holds one input.
            Assert.True(area.AddInput(input));
            Assert.False(area.AddInput(input));

            string xml = area.Serialize();
            var read = IntrusionAreaXml.Deserialize(xml);

            Assert.Equal("IntrArea", XElement.Parse(xml).Name.LocalName);
            // Capabilities is never set, so the default All is written to Caps as its integer
            // value.
            Assert.Equal((int)IntrusionAreaCapabilities.All, (int)XElement.Parse(xml).Element("Caps"));
            Assert.Equal(IntrusionAreaCapabilities.All, read.Capabilities);
            Assert.Equal(new[] { input }, read.Inputs);
            Assert.True(read.IsPostponingArm);
            Assert.Equal("<x/>", read.ExtensionXml);
        }

        [Fact]
        public void Server_RoundTrip_KeepsPeriodsAsTicks_AndExtensionSettings()
        {
            var extension = Guid.NewGuid();
            var server = new IntrusionDetectionXml { GracePeriod = TimeSpan.FromSeconds(90), PhysicalAddressString = "00-11-22-33-44-55" };
            server.ExtensionsSettings.Add(new ExtensionSettings { ExtensionId = extension, XSetting = new XElement("Poll", 5) });

            string xml = server.Serialize();
            var read = IntrusionDetectionXml.Deserialize(xml);

            // The period is stored as ticks: 90 s × 10,000,000 ticks per second = 900,000,000.
            Assert.Equal(TimeSpan.FromSeconds(90).Ticks, (long)XElement.Parse(xml).Element("GracePeriod"));
            Assert.Equal(TimeSpan.FromSeconds(90), read.GracePeriod);
            // OfflineAlarmPeriod, ReconnectionDelay and LogRetentionDays were never set; these are
            // the defaults that survive the round trip.
            Assert.Equal(TimeSpan.FromHours(72), read.OfflineAlarmPeriod);
            Assert.Equal(TimeSpan.FromMinutes(1), read.ReconnectionDelay);
            Assert.Equal(90, read.LogRetentionDays);
            Assert.Equal(PhysicalAddress.Parse("00-11-22-33-44-55"), read.PhysicalAddress);
            Assert.Equal(5, (int)read.ExtensionsSettings[extension].XSetting);
            // The Guid indexer of the settings collection returns null for an unknown id rather
            // than throwing.
            Assert.Null(read.ExtensionsSettings[Guid.NewGuid()]);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not a mac")]
        public void Server_PhysicalAddress_FallsBackToNone(string text)
        {
            Assert.Equal(PhysicalAddress.None, new IntrusionDetectionXml { PhysicalAddressString = text }.PhysicalAddress);
        }
    }
}
