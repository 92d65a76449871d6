/*
 * Checks text round trips of CustomIncidentFilterSerializer and Branding, and how each behaves on
 * malformed input. It also checks that Branding.Load returns null for a file written by
 * Branding.Save while UseBranding is on. UseBranding is static, so the last test resets it in
 * finally.
 */
using System;
using System.IO;
using Lantedor.Platform.Windows.Data.IncidentPlugins;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsData
{
    public class SerializationTests
    {
        [Fact]
        public void IncidentFilterIsReadBackFromItsText()
        {
            var filter = new CustomIncidentFilterSerializer();
            filter.AddCriterion("Plate", "ABC", StringSearchMode.StartsWith);

            // The string constructor parses the serialized text back into criteria.
            var copy = new CustomIncidentFilterSerializer(filter.Serialize());

            Assert.Single(copy.Criteria);
            Assert.Equal("Plate", copy.Criteria[0].Field);
            Assert.Equal(StringSearchMode.StartsWith, copy.Criteria[0].SearchMode);
        }

        [Fact]
        public void IncidentFilterFromBadTextStartsEmpty()
        {
            // Malformed text does not throw; the filter starts empty and can still take criteria.
            var filter = new CustomIncidentFilterSerializer("<not a filter");

            filter.AddCriterion("Zone", "North", StringSearchMode.Contains);

            Assert.Single(filter.Criteria);
        }

        [Fact]
        public void BrandingIsWrittenAndReadAsXml()
        {
            var branding = new Branding { Edition = "Site edition", CompanyLogo = "AAAA" };

            Branding copy = Branding.Deserialize(branding.Serialize());

            Assert.Equal("Site edition", copy.Edition);
            Assert.Equal("AAAA", copy.CompanyLogo);
            // Truncated XML yields null instead of an exception.
            Assert.Null(Branding.Deserialize("<Branding><Edition>"));
        }

        [Fact]
        public void UnsignedBrandingFileIsNotLoaded()
        {
            string path = Path.Combine(Path.GetTempPath(), "branding-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // Save writes the branding as readable text, as the next assertion shows. Load
                // still refuses it below.
                Branding.Save(path, new Branding { Edition = "Forged" });
                // Set after saving and before loading. Being static, it must be reset in finally
                // so other tests see the default.
                Branding.UseBranding = true;

                Assert.Contains("Forged", File.ReadAllText(path));
                Assert.Null(Branding.Load(path));
            }
            finally
            {
                Branding.UseBranding = false;
                File.Delete(path);
            }
        }
    }
}
