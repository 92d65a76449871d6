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
            Assert.True(area.AddInput(input));
            Assert.False(area.AddInput(input));

            string xml = area.Serialize();
            var read = IntrusionAreaXml.Deserialize(xml);

            Assert.Equal("IntrArea", XElement.Parse(xml).Name.LocalName);
            Assert.Equal((int)IntrusionAreaCapabilities.All, (int)XElement.Parse(xml).Element("Caps"));
            Assert.Equal(IntrusionAreaCapabilities.All, read.Capabilities);
            Assert.Equal(new[] { input }, read.Inputs);
            Assert.True(read.IsPostponingArm);
            Assert.Equal("<x/>", read.ExtensionXml);
        }

        [Fact]
        public void Input_RoundTrip_KeepsTheCapabilityBits()
        {
            var input = new IntrusionInputXml { Capabilities = (IntrusionInputCapabilities)0x80000001u, SpecificXml = "s" };

            var read = IntrusionInputXml.Deserialize(input.Serialize());

            Assert.Equal(0x80000001u, read.SerializedCapabilities);
            Assert.Equal("s", read.SpecificXml);
        }

        [Fact]
        public void Unit_RoundTrip_KeepsItsSettings_AndStartsActivated()
        {
            var extension = Guid.NewGuid();
            var unit = new IntrusionUnitXml { ExtensionId = extension, Id = "panel-7", CommandPort = 10001, SerialPort = "COM3" };
            Assert.True(unit.IsActivated);

            var read = IntrusionUnitXml.Deserialize(unit.Serialize());

            Assert.Equal(extension, read.ExtensionId);
            Assert.Equal("panel-7", read.Id);
            Assert.Equal(10001, read.CommandPort);
            Assert.Equal("COM3", read.SerialPort);
            Assert.True(read.IsActivated);
        }

        [Fact]
        public void Server_RoundTrip_KeepsPeriodsAsTicks_AndExtensionSettings()
        {
            var extension = Guid.NewGuid();
            var server = new IntrusionDetectionXml { GracePeriod = TimeSpan.FromSeconds(90), PhysicalAddressString = "00-11-22-33-44-55" };
            server.ExtensionsSettings.Add(new ExtensionSettings { ExtensionId = extension, XSetting = new XElement("Poll", 5) });

            string xml = server.Serialize();
            var read = IntrusionDetectionXml.Deserialize(xml);

            Assert.Equal(TimeSpan.FromSeconds(90).Ticks, (long)XElement.Parse(xml).Element("GracePeriod"));
            Assert.Equal(TimeSpan.FromSeconds(90), read.GracePeriod);
            Assert.Equal(TimeSpan.FromHours(72), read.OfflineAlarmPeriod);
            Assert.Equal(TimeSpan.FromMinutes(1), read.ReconnectionDelay);
            Assert.Equal(90, read.LogRetentionDays);
            Assert.Equal(PhysicalAddress.Parse("00-11-22-33-44-55"), read.PhysicalAddress);
            Assert.Equal(5, (int)read.ExtensionsSettings[extension].XSetting);
            Assert.Null(read.ExtensionsSettings[Guid.NewGuid()]);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not a mac")]
        public void Server_PhysicalAddress_FallsBackToNone(string text)
        {
            Assert.Equal(PhysicalAddress.None, new IntrusionDetectionXml { PhysicalAddressString = text }.PhysicalAddress);
        }

        [Fact]
        public void Deserialize_OfBrokenXml_GivesNull()
        {
            Assert.Null(IntrusionUnitXml.Deserialize("<IntrusionUnitXml><Capabilities>x</Capabilities></IntrusionUnitXml>"));
            Assert.Null(IntrusionAreaXml.Deserialize("<IntrArea"));
        }
    }
}
