/*
 * Checks FeatureAvailabilityManager, a singleton initialised from a workspace. Its answers depend
 * on the licence in the system configuration and on a features file in the folder named by
 * LANTEDOR_APPDATA. The constructor points that variable at a fresh temp folder, and Dispose
 * restores it and removes the folder. The Collection attribute keeps these tests from running in
 * parallel with others of the same collection, since the singleton and the environment variable
 * are shared by the whole process.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsData
{
    [Collection("FeatureAvailabilityManager")]
    public sealed class FeatureAvailabilityTests : IDisposable
    {
        /// <summary>
        /// Feature ids as Guid strings. MapsCommand carries Maps, and Reports appears on no type.
        /// </summary>
        const string Maps = "39889e92-6622-44e2-b08d-3d7c3fc50d03";
        const string Reports = "64436af5-fefd-42f4-a618-9d6c8c564d99";
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "features-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run before the constructor, so the earlier value is captured, null
        /// included, for Dispose to restore.
        /// </summary>
        readonly string m_oldAppData = Environment.GetEnvironmentVariable("LANTEDOR_APPDATA");

        public FeatureAvailabilityTests()
        {
            Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", m_folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", m_oldAppData);
            // A test may never create the folder, so it is deleted only if it exists.
            if (System.IO.Directory.Exists(m_folder))
            {
                System.IO.Directory.Delete(m_folder, true);
            }
        }

        /// <summary>
        /// Tagged with the Maps id, so IsAvailable for this type follows that feature.
        /// </summary>
        [FeatureAvailability(Maps)]
        sealed class MapsCommand
        {
        }

        /// <summary>
        /// Carries no feature attribute, so IsAvailable for it is true even with no licence.
        /// </summary>
        sealed class PlainCommand
        {
        }

        /// <summary>
        /// Builds a system configuration whose license element carries the given package name, then
        /// logs on.
        /// </summary>
        static TestDirectory Licensed(string package = "Standard")
        {
            return new TestDirectory(TestDirectory.Entity(EntityType.SystemConfiguration, Guids.SystemConfiguration, "System",
                new XElement("license", new XAttribute("szPackageName", package)))).LogOn();
        }

        [Fact]
        public void WithoutALicenceNoFeatureIsAvailable()
        {
            var directory = new TestDirectory().LogOn();
            FeatureAvailabilityManager.Instance.Initialize(directory.Workspace);

            // With no license element every feature is blocked, not merely disabled.
            Assert.Equal(FeatureAvailabilityEnum.BlockLicense, FeatureAvailabilityManager.Instance.GetAvailability(new Guid(Maps)));
            Assert.False(FeatureAvailabilityManager.Instance.IsAvailable(typeof(MapsCommand)));
            // IsSecurityCenterCompact is static and reflects the most recent Initialize.
            Assert.False(FeatureAvailabilityManager.IsSecurityCenterCompact);
            Assert.True(FeatureAvailabilityManager.Instance.IsAvailable(typeof(PlainCommand)));
        }

        [Fact]
        public void UnderALicenceTheUsersChoicesInTheFeaturesFileStand()
        {
            System.IO.Directory.CreateDirectory(m_folder);
            // Writes a features file that turns Maps off, before Initialize reads it.
            File.WriteAllText(Path.Combine(m_folder, FeatureAvailabilityManager.FeaturesFileName),
                "<FeaturesAvailability Version=\"1.0\"><Features><Feature><IsAvailable>false</IsAvailable><Id>" + Maps + "</Id></Feature></Features></FeaturesAvailability>");

            FeatureAvailabilityManager.Instance.Initialize(Licensed().Workspace);

            // The choices came from the local file.
            Assert.True(FeatureAvailabilityManager.Instance.IsLocalSave);
            Assert.Equal(FeatureAvailabilityEnum.UserDisabled, FeatureAvailabilityManager.Instance.GetAvailability(new Guid(Maps)));
            Assert.False(FeatureAvailabilityManager.Instance.IsAvailable(typeof(MapsCommand)));
            // The array form is false when any listed feature is off. Here Reports is on but Maps
            // is off.
            Assert.False(FeatureAvailabilityManager.Instance.IsAvailable(new[] { Reports, Maps }));
            Assert.True(FeatureAvailabilityManager.Instance.IsAvailable(Reports));
            // A string that is not a Guid gives false instead of throwing.
            Assert.False(FeatureAvailabilityManager.Instance.IsAvailable("not a feature id"));

            // Turning Maps back on takes effect at once for the type check.
            FeatureAvailabilityManager.Instance.ChangeAvailability(new Guid(Maps), true);
            Assert.True(FeatureAvailabilityManager.Instance.IsAvailable(typeof(MapsCommand)));
        }

        [Fact]
        public void CompactEditionIsToldByTheLicencePackage()
        {
            // The package name alone sets the compact flag.
            FeatureAvailabilityManager.Instance.Initialize(Licensed("Security Center Compact").Workspace);

            Assert.True(FeatureAvailabilityManager.IsSecurityCenterCompact);
        }
    }
}
