/*
 * Exercises the Export and Import methods of the options collection, which move the properties of
 * OptionsExtension objects through an XML string filtered by persistence attribute types.
 * DisplayOptions has one property per persistence attribute plus one with none, and SoundOptions
 * has only a machine-persisted one. The tests compare each property against its default to see
 * which ones an attribute list lets through. Import returns whether it succeeded and writes a log,
 * which the tests search for messages and also pass as the assertion message. LANTEDOR_APPDATA
 * points at a per-test temp folder during the run and is restored in Dispose.
 */
using System;
using System.IO;
using Lantedor.Platform.Workspace.Options;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;
using OptionsCollection = Lantedor.Platform.Workspace.Options.OptionsCollection;
using Xunit;

namespace Lantedor.Tests.PlatformWorkspace
{
    public sealed class OptionsCollectionTests : IDisposable
    {
        /// <summary>
        /// Local and user persistence without machine; the tests that exchange DisplayOptions use
        /// this pair.
        /// </summary>
        static readonly Type[] LocalAndUser = { typeof(LocalPersistenceAttribute), typeof(UserPersistenceAttribute) };

        readonly string m_folder = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid().ToString("N"));
        readonly string m_oldAppData = Environment.GetEnvironmentVariable("LANTEDOR_APPDATA");
        readonly OptionsCollection m_options = new OptionsCollection();

        public OptionsCollectionTests()
        {
            Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", m_folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LANTEDOR_APPDATA", m_oldAppData);
            if (System.IO.Directory.Exists(m_folder))
            {
                System.IO.Directory.Delete(m_folder, true);
            }
        }

        public sealed class DisplayOptions : OptionsExtension
        {
            [LocalPersistence]
            public int TileCount { get; set; } = 4;

            [MachinePersistence]
            public string Skin { get; set; } = "Dark";

            [UserPersistence]
            public bool ShowClock { get; set; } = true;

            public string Layout { get; set; } = "Grid";
        }

        public sealed class SoundOptions : OptionsExtension
        {
            [MachinePersistence]
            public int Volume { get; set; } = 50;
        }

        [Fact]
        public void ExportedOptionsAreImportedIntoTheExtensionOfTheSameName()
        {
            // Every property differs from its default, so a property that still holds its default
            // after import is one the import left alone.
            var source = new DisplayOptions { TileCount = 9, Skin = "Light", ShowClock = false, Layout = "Free" };
            string xml = m_options.Export(LocalAndUser, new IOptionsExtension[] { source });

            var target = new DisplayOptions();
            Assert.True(m_options.Import(xml, LocalAndUser, new IOptionsExtension[] { target }, out string log), log);

            Assert.Equal(9, target.TileCount);
            Assert.False(target.ShowClock);
            // Skin is machine-persisted and Layout has no persistence attribute, so neither is in
            // the local-and-user set and both keep their defaults.
            Assert.Equal("Dark", target.Skin);
            Assert.Equal("Grid", target.Layout);
            Assert.Contains("Importing extension DisplayOptions", log);
            // The imported extension is saved at once, in the folder of its local options.
            Assert.Contains("<TileCount>9</TileCount>", File.ReadAllText(Path.Combine(Lantedor.Workspace.Options.OptionsCollection.GetPersistenceAttributeFolder(typeof(LocalPersistenceAttribute)), "DisplayOptions.xml")));

            // A file that starts with an XML declaration, or whose root has no IsEnabled, is imported too.
            var declared = new DisplayOptions();
            // Removing the attribute together with its trailing space keeps the root tag well
            // formed.
            Assert.True(m_options.Import("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml.Replace("IsEnabled=\"true\" ", ""), LocalAndUser, new IOptionsExtension[] { declared }, out log), log);
            Assert.Equal(9, declared.TileCount);
        }

        [Fact]
        public void ExportAndImportKeepToTheRequestedPersistence()
        {
            var source = new DisplayOptions { TileCount = 9, Skin = "Light", ShowClock = false };
            // With local and machine requested, TileCount, Skin and Volume are exported, while
            // ShowClock (user) and Layout (none) are not.
            string xml = m_options.Export(new[] { typeof(LocalPersistenceAttribute), typeof(MachinePersistenceAttribute) }, new IOptionsExtension[] { source, new SoundOptions() });

            Assert.DoesNotContain("ShowClock", xml);
            Assert.DoesNotContain("Layout", xml);

            var target = new DisplayOptions();
            var sound = new SoundOptions { Volume = 10 };
            // Only machine is imported: Skin becomes Light, TileCount stays 4 although it is in
            // the XML, and Volume goes from 10 to the exported default of 50.
            Assert.True(m_options.Import(xml, new[] { typeof(MachinePersistenceAttribute) }, new IOptionsExtension[] { target, sound }, out string log), log);
            Assert.Equal("Light", target.Skin);
            Assert.Equal(4, target.TileCount);
            Assert.Equal(50, sound.Volume);

            // An extension that holds no option of the persistence is left out of the export.
            Assert.DoesNotContain("SoundOptions", m_options.Export(new[] { typeof(LocalPersistenceAttribute) }, new IOptionsExtension[] { new SoundOptions() }));
        }

        [Fact]
        public void ImportSkipsWhatItMayNotOrCannotApply()
        {
            string xml = m_options.Export(LocalAndUser, new IOptionsExtension[] { new DisplayOptions { TileCount = 9 } });
            var target = new DisplayOptions();

            // A disabled export still makes Import return true; it only logs and applies nothing,
            // so TileCount keeps its default of 4.
            Assert.True(m_options.Import(xml.Replace("IsEnabled=\"true\"", "IsEnabled=\"false\""), LocalAndUser, new IOptionsExtension[] { target }, out string log));
            Assert.Contains("Importation is disabled", log);
            Assert.Equal(4, target.TileCount);

            // An extension the workspace does not have is skipped, and the next one is still imported.
            string unknownFirst = xml.Insert(xml.IndexOf("<DisplayOptions", StringComparison.Ordinal), "<RetiredOptions xmlns=\"Lantedor.Old\" Version=\"1.0\"><Value>1</Value></RetiredOptions>");
            Assert.True(m_options.Import(unknownFirst, LocalAndUser, new IOptionsExtension[] { target }, out log), log);
            Assert.Contains("WARNING: The extension named RetiredOptions cannot be found in the workspace.", log);
            Assert.Equal(9, target.TileCount);

            // Truncated XML makes Import return false and log an error instead of throwing.
            Assert.False(m_options.Import("<OptionsExport", LocalAndUser, new IOptionsExtension[] { target }, out log));
            Assert.Contains("ERROR: An unknown exception occured", log);
        }
    }
}
