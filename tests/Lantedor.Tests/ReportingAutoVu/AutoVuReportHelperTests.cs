using System;
using System.Xml.Linq;
using Lantedor.Synergis.Reporting.AutoVu;
using Lantedor.Synergis.Reporting.AutoVu.Enumerations;
using Lantedor.Synergis.Reporting.AutoVu.Items;
using Xunit;

namespace Lantedor.Tests.ReportingAutoVu
{
    public class AutoVuReportHelperTests
    {
        [Fact]
        public void ExtractAcceptedReason_GivesTheLabelsOfTheReasonsTheHitHolds()
        {
            const string settings = "<LicensePlateManagement><AcceptReasonsSettings>"
                + "<Group AttributeKey=\"PermitReasons\"><AcceptReason AttributeValue=\"V\" Label=\"Visitor\" /><AcceptReason AttributeValue=\"D\" Label=\"Delivery\" /></Group>"
                + "<Group AttributeKey=\"OtherReasons\"><AcceptReason AttributeValue=\"E\" Label=\"Emergency\" /></Group>"
                + "</AcceptReasonsSettings></LicensePlateManagement>";
            LprTestDirectory directory = new LprTestDirectory().WithLprSettings(settings);
            var hit = XDocument.Parse("<Attributes><Attribute name=\"PermitReasons\">D,V</Attribute><Attribute name=\"OtherReasons\">X</Attribute></Attributes>");

            Assert.Equal("Delivery, Visitor", AutoVuReportHelper.ExtractAcceptedReason(directory.Client.Proxy, hit));
        }

        [Fact]
        public void VehicleSpeed_ComparesSpeedsInEitherUnit()
        {
            VehicleSpeed mph = VehicleSpeed.ParseVehicleSpeed("40 mph");
            VehicleSpeed kmh = VehicleSpeed.ParseVehicleSpeed("60 km/h");

            Assert.Equal(VehicleSpeedUnit.Mph, mph.Unit);
            Assert.True(mph.CompareTo(kmh) > 0);
            Assert.True(kmh.CompareTo(VehicleSpeed.ParseVehicleSpeed("fast")) > 0);
            Assert.Null(VehicleSpeed.ParseVehicleSpeed("fast").Speed);
        }
    }
}
