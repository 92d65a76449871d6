/*
 * Tests three AutoVu reporting helpers: the accept-reason labels of a hit, the parsing and
 * comparison of vehicle speeds, and the RDL writer for image reports. InCulture runs an action
 * under a given thread culture and restores the previous one in a finally block. The speed and RDL
 * tests use it to check that decimal numbers ignore a culture whose decimal separator is a comma.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;
using Lantedor.Platform.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.AutoVu;
using Lantedor.Synergis.Reporting.AutoVu.Enumerations;
using Lantedor.Synergis.Reporting.AutoVu.Helpers;
using Lantedor.Synergis.Reporting.AutoVu.Items;
using Lantedor.Synergis.Reporting.RDL;
using Xunit;

namespace Lantedor.Tests.ReportingAutoVu
{
    public class AutoVuReportHelperTests
    {
        [Fact]
        public void ExtractAcceptedReason_GivesTheLabelsOfTheReasonsTheHitHolds()
        {
            // Each group maps an attribute key of the hit to the labels of its accepted values.
            const string settings = "<LicensePlateManagement><AcceptReasonsSettings>"
                + "<Group AttributeKey=\"PermitReasons\"><AcceptReason AttributeValue=\"V\" Label=\"Visitor\" /><AcceptReason AttributeValue=\"D\" Label=\"Delivery\" /></Group>"
                + "<Group AttributeKey=\"OtherReasons\"><AcceptReason AttributeValue=\"E\" Label=\"Emergency\" /></Group>"
                + "</AcceptReasonsSettings></LicensePlateManagement>";
            LprTestDirectory directory = new LprTestDirectory().WithLprSettings(settings);
            var hit = XDocument.Parse("<Attributes><Attribute name=\"PermitReasons\">D,V</Attribute><Attribute name=\"OtherReasons\">X</Attribute></Attributes>");

            // PermitReasons D,V yields Delivery, Visitor, in the hit's order rather than the
            // V-then-D order of the settings; X has no reason in its group and adds nothing.
            Assert.Equal("Delivery, Visitor", AutoVuReportHelper.ExtractAcceptedReason(directory.Client.Proxy, hit));
        }

        [Fact]
        public void VehicleSpeed_ComparesSpeedsInEitherUnit()
        {
            VehicleSpeed mph = VehicleSpeed.ParseVehicleSpeed("40 mph");
            VehicleSpeed kmh = VehicleSpeed.ParseVehicleSpeed("60 km/h");

            Assert.Equal(VehicleSpeedUnit.Mph, mph.Unit);
            // 40 mph is about 64.4 km/h, so it compares above 60 km/h even though the units
            // differ.
            Assert.True(mph.CompareTo(kmh) > 0);
            // Unparsable text gives a null Speed, and any parsed speed compares above it.
            Assert.True(kmh.CompareTo(VehicleSpeed.ParseVehicleSpeed("fast")) > 0);
            Assert.Null(VehicleSpeed.ParseVehicleSpeed("fast").Speed);
            // Under de-DE the decimal separator is a comma, yet 55.5 still parses as 55.5.
            InCulture("de-DE", () => Assert.Equal(55.5, VehicleSpeed.ParseVehicleSpeed("55.5 km/h").Speed));
        }

        [Fact]
        public void EnhancedImageXmlWriter_WritesAListWithoutRowHeightsInInvariantInches()
        {
            var table = new DataTable("Reads");
            table.Columns.Add("Plate", typeof(string));
            table.Columns.Add("Image", typeof(byte[]));
            table.Rows.Add("ABC123", null);
            var source = new RdlSource(table, new[] { new RdlField("Plate", "Plate"), new RdlField("Image", "Image") });
            var options = new ReportRenderingOptions { UseListRdlControl = true };
            options.UserDisplayOptions["Image"] = new ImageDisplayOption(ReportDefinitionLanguageImageSizing.Fit);

            string rdl = null;
            InCulture("fr-FR", () => rdl = new EnhancedImageXmlWriter(new RdlSourceList { source }, source, null).CreateReportDefinition(options));

            Assert.Contains("<Width>7.5in</Width>", rdl);
            // French formatting would write 7,5in, so no number with a decimal comma may come
            // before "in".
            Assert.DoesNotMatch(@"\d,\d+in<", rdl);
        }

        static void InCulture(string name, Action action)
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }
    }
}
