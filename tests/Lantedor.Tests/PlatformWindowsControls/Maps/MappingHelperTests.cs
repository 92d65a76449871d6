/*
 * Exercises the MappingHelper singleton: which map providers need a licence, and how a provider id
 * resolves to the engine type registered with a MappingType attribute. It also covers how excluded
 * providers are read from a file in the folder named by the LANTEDOR_APPDATA variable. The tests
 * change process-wide state, so each sets up what it relies on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Sentinel.Common.Interfaces.License;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Maps
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which keeps other tests that initialize
    /// FeatureAvailabilityManager.Instance from racing with this class.
    /// </summary>
    [Collection("FeatureAvailabilityManager")]
    public class MappingHelperTests
    {
        const string EsriEngineId = "2F3A8F7A-51F4-4558-970F-0521687B661E";

        // An engine type as the engine assemblies declare it; the helper finds engines by this attribute.
        [MappingType(MappingType.Esri, EsriEngineId)]
        class EsriTestEngine
        {
        }

        [Fact]
        public void TheEsriEngine_NeedsItsLicence_OtherEnginesDoNot()
        {
            // No licence is loaded here, so the licence features of the ArcGIS engine are not available.
            FeatureAvailabilityManager.Instance.Initialize((ITLicenseInfo)null);
            // Each provider is checked both by its MappingType and by its provider id; the unknown
            // type and the other provider report available even with no licence.
            Assert.False(MappingHelper.Instance.IsLicenseAvailable(MappingType.Esri));
            Assert.False(MappingHelper.Instance.IsLicenseAvailable(MappingHelper.EsriProviderId));
            Assert.True(MappingHelper.Instance.IsLicenseAvailable(MappingType.Unknown));
            Assert.True(MappingHelper.Instance.IsLicenseAvailable(MappingHelper.BeNomadProviderId));
        }

        [Fact]
        public void AnEngine_IsFoundByItsProvider()
        {
            MappingHelper helper = MappingHelper.Instance;
            // The helper is a shared singleton, so the test engine is added only when it is not
            // already in the list, however often the tests run in one process.
            if (!helper.MapEngineTypes.Contains(typeof(EsriTestEngine)))
            {
                helper.MapEngineTypes.Add(typeof(EsriTestEngine));
            }

            Assert.Equal(MappingType.Esri, helper.FindMappingType(MappingHelper.EsriProviderId));
            Assert.Equal(MappingType.Unknown, helper.FindMappingType(Guid.NewGuid()));
            Assert.Equal(Guid.Empty, MappingHelper.GetMappingIdentifier(null));
        }

        [Fact]
        public void TheExcludedProviders_AreReadFromTheMachineFile_NoneWithoutIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hc-maps-" + Guid.NewGuid().ToString("N"));
            // The previous value is kept so the finally block can restore the variable for other
            // tests.
            string previous = Environment.GetEnvironmentVariable("LANTEDOR_APPDATA");
            Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", folder);
            try
            {
                Assert.Empty(MappingHelper.RetrieveExcludedProviders());

                var excluded = new List<Guid> { MappingHelper.BeNomadProviderId };
                using (FileStream stream = File.Create(Path.Combine(folder, MappingHelper.Filename)))
                {
                    // The file holds the XmlSerializer form of a List<Guid>, and
                    // RetrieveExcludedProviders must return the same sequence.
                    new XmlSerializer(typeof(List<Guid>)).Serialize(stream, excluded);
                }

                Assert.Equal(excluded, MappingHelper.RetrieveExcludedProviders());
            }
            finally
            {
                Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", previous);
                System.IO.Directory.Delete(folder, true);
            }
        }
    }
}
