/*
 * Tests the OPC server's configuration file through XML_Interface. Settings, OPC properties, a
 * subsystem with its scenario, alarm and alarmed-monitor lists, and the entity list are saved,
 * then read back by a second instance. A missing file is replaced by a default one. Each test
 * works in its own temporary folder.
 */
using System;
using System.IO;
using OPC_SecurityCenter;
using Xunit;

namespace Lantedor.Tests.OPCSecurityCenter
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets a fresh folder from the
        /// constructor and loses it in Dispose.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "opc-configuration-" + Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            System.IO.Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            System.IO.Directory.Delete(m_folder, true);
        }

        [Fact]
        public void SavedConfiguration_ReadsBackTheSame()
        {
            var xml = new XML_Interface { strPathXMLFile = Path.Combine(m_folder, "Configurator.xml") };
            // The file does not exist yet, so loadXML writes the defaults with one example
            // subsystem. That is what makes listSUBSYSTEM[0] valid below.
            xml.loadXML();
            xml.objSettings.strReconnectionFrequency = "7";
            xml.objSettings.strStatusUpdate_ms = "3";
            xml.objSettings.enumLoGDetail = enumLOGdetail.High;
            xml.objSettings.strCSVexportDelimiter = '|';
            xml.objOPC_Property.strOPC_name = "Site.OPC";
            // The password holds XML special characters, to check that they are escaped on save
            // and restored on load.
            xml.listSUBSYSTEM[0].strTCP_Password = "p<&>w";
            xml.listSUBSYSTEM[0].listXML_Scenari.Add(new XML_Scenari("4", "11", "12", "13"));
            xml.listSUBSYSTEM[0].listXML_Alarm.Add(new XML_Alarm("a-guid", "e-guid"));
            xml.listSUBSYSTEM[0].listXML_MonitorAlarmed.Add(new XML_MonitorAlarmed("11", new System.Collections.Generic.List<string> { "13", "14" }));
            xml.listObjectsEntity.Add(new ObjectClass("Lobby camera", "1", "11", "e-guid"));
            xml.saveXML();
            // The entity list has its own save call, and loadXML reads it back along with the
            // configuration.
            xml.saveListObject();

            var read = new XML_Interface { strPathXMLFile = xml.strPathXMLFile };
            read.loadXML();

            Assert.Equal("7", read.objSettings.strReconnectionFrequency);
            Assert.Equal("3", read.objSettings.strStatusUpdate_ms);
            Assert.Equal(enumLOGdetail.High, read.objSettings.enumLoGDetail);
            Assert.Equal('|', read.objSettings.strCSVexportDelimiter);
            Assert.Equal("Site.OPC", read.objOPC_Property.strOPC_name);
            // The default example subsystem was edited rather than joined by another one, so
            // exactly one is read back.
            XML_SUBSYSTEM subsystem = Assert.Single(read.listSUBSYSTEM);
            Assert.Equal("p<&>w", subsystem.strTCP_Password);
            Assert.Equal("12", Assert.Single(subsystem.listXML_Scenari).strScenariOffID);
            Assert.Equal("e-guid", Assert.Single(subsystem.listXML_Alarm).entityGUID);
            Assert.Equal(new[] { "13", "14" }, Assert.Single(subsystem.listXML_MonitorAlarmed).listLogicalIdMonitors);
            Assert.Equal("11", Assert.Single(read.listObjectsEntity).ObjectID);
        }

        [Fact]
        public void MissingConfiguration_IsWrittenWithTheDefaultsAndOneExampleSubsystem()
        {
            var xml = new XML_Interface { strPathXMLFile = Path.Combine(m_folder, "Configurator.xml") };

            xml.loadXML();

            Assert.True(File.Exists(xml.strPathXMLFile));
            Assert.Equal("EXAMPLE", Assert.Single(xml.listSUBSYSTEM).strDescription);
            Assert.Equal("2", xml.objSettings.strReconnectionFrequency);
            Assert.Empty(xml.listObjectsEntity);
        }
    }
}
