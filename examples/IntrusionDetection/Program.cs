/*
 * Serializes two intrusion-detection XML objects, reads them back and prints what survived: an
 * area given the same input twice, and a server with a grace period, a MAC address and one
 * extension setting.
 */
using System;
using System.Xml.Linq;
using Lantedor.Synergis.Common.XmlBusinessObjects.IntrusionDetection;

namespace IntrusionDetectionExample
{
    static class Program
    {
        static void Main()
        {
            var area = new IntrusionAreaXml { IsPostponingArm = true };
            area.AddInput(new Guid("6f1c2a4e-0b7d-4c1e-9a55-1d2f3e4a5b6c"));
            // This is the same GUID again, so the count printed after the round trip shows whether
            // a duplicate input is kept.
            area.AddInput(new Guid("6f1c2a4e-0b7d-4c1e-9a55-1d2f3e4a5b6c"));
            string areaXml = area.Serialize();
            Console.WriteLine(areaXml);
            Console.WriteLine("Inputs read back: {0}", IntrusionAreaXml.Deserialize(areaXml).Inputs.Count);

            var server = new IntrusionDetectionXml { GracePeriod = TimeSpan.FromMinutes(5), PhysicalAddressString = "00-15-5D-01-02-03" };
            server.ExtensionsSettings.Add(new ExtensionSettings { ExtensionId = Guid.Empty, XSetting = new XElement("PollSeconds", 10) });
            IntrusionDetectionXml read = IntrusionDetectionXml.Deserialize(server.Serialize());
            // The extension settings are looked up by extension id; the XElement is cast to int to
            // read its value.
            Console.WriteLine("Grace period {0}, offline alarm after {1}, MAC {2}, poll {3} s",
                read.GracePeriod, read.OfflineAlarmPeriod, read.PhysicalAddress, (int)read.ExtensionsSettings[Guid.Empty].XSetting);
        }
    }
}
