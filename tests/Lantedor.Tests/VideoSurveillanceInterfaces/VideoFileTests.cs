/*
 * Writes .g64, .g64x and .gek files into a temporary folder and checks what VideoFile reads from
 * them: camera name, entity, times, flags, time zones, sources and validity. xUnit makes a new
 * instance per test, so each test gets its own folder, created in the constructor and deleted with
 * its contents in Dispose. Time zone ids come from OtherZone, a zone that differs from the local
 * one, so a fallback to the local zone would fail the checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lantedor.VideoSurveillance.Interfaces.Video;
using Xunit;

namespace Lantedor.Tests.VideoSurveillanceInterfaces
{
    public sealed class VideoFileTests : IDisposable
    {
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "videofile-" + Guid.NewGuid().ToString("N"));
        static readonly DateTime Start = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);
        static readonly DateTime End = new DateTime(2024, 3, 1, 10, 5, 0, DateTimeKind.Utc);

        public VideoFileTests()
        {
            System.IO.Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            System.IO.Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The first system zone whose id and base offset both differ from the local zone; First
        /// throws if the machine has none.
        /// </summary>
        static TimeZoneInfo OtherZone => TimeZoneInfo.GetSystemTimeZones().First(z => z.Id != TimeZoneInfo.Local.Id && z.BaseUtcOffset != TimeZoneInfo.Local.BaseUtcOffset);

        [Fact]
        public void PlainArchiveFileIsReadFromItsHeader()
        {
            Guid camera = Guid.NewGuid();
            string path = ArchiveFiles.Write(m_folder, "lobby.g64", ArchiveFiles.G64(camera, "Lobby", Start, End, OtherZone.Id, watermarked: true));

            var file = new VideoFile(path);

            Assert.True(file.IsValid());
            Assert.Equal("Lobby", file.CameraName);
            Assert.Equal(camera, file.EntityId);
            Assert.Equal(Start, file.StartTime);
            Assert.Equal(End, file.EndTime);
            Assert.True(file.Watermarked);
            Assert.False(file.Encrypted);
            Assert.Equal(OtherZone.Id, file.TimeZone.Id);
            Assert.Equal(camera, file.UniqueSources.Single().Collection);
            Assert.Equal(path, file.GetG64Files().Single().FileName);
            // CheckFileIntegrity passes on the file as written, and appending a single byte is
            // enough to make it fail.
            Assert.True(file.CheckFileIntegrity());

            File.AppendAllText(path, "x");
            Assert.False(file.CheckFileIntegrity());
        }

        [Fact]
        public void OleBoundaryTimesInAHeaderMeanNoTime()
        {
            // The start is an OLE Automation date near the low end of that range and no time zone
            // id is given, so the file reads back DateTime.MinValue as its start and the local
            // zone.
            string path = ArchiveFiles.Write(m_folder, "ole.g64", ArchiveFiles.G64(Guid.NewGuid(), "Ole", DateTime.FromOADate(-657434), End));

            var file = new VideoFile(path);

            Assert.True(file.IsValid());
            Assert.Equal(DateTime.MinValue, file.StartTime);
            Assert.Equal(TimeZoneInfo.Local, file.TimeZone);
        }

        [Fact]
        public void ContainerGivesItsSourcesFilesAndTheTimeZoneOfACollection()
        {
            Guid lobby = Guid.NewGuid();
            Guid parking = Guid.NewGuid();
            var manifest = new XElement("archive",
                new XAttribute("type", Guid.NewGuid()), new XAttribute("entity", lobby), new XAttribute("entityName", "Export 1"),
                new XElement("source", new XAttribute("id", 0), new XAttribute("collection", lobby), new XAttribute("name", "Lobby")),
                new XElement("source", new XAttribute("id", 1), new XAttribute("collection", parking), new XAttribute("name", "Parking")),
                new XElement("file", new XAttribute("name", "a.g64"), new XAttribute("source", 0)),
                new XElement("file", new XAttribute("name", "b.g64"), new XAttribute("source", 1)));
            // Parking starts a minute early and ends two minutes late, so the container's range
            // spans both entries, and one encrypted entry makes the whole container Encrypted.
            string path = ArchiveFiles.Write(m_folder, "export.g64x", ArchiveFiles.G64x(manifest,
                Tuple.Create("a.g64", ArchiveFiles.G64(lobby, "Lobby", Start, End)),
                Tuple.Create("b.g64", ArchiveFiles.G64(parking, "Parking", Start.AddMinutes(-1), End.AddMinutes(2), OtherZone.Id, encrypted: true))));

            var file = new VideoFile(path);

            Assert.True(file.IsValid());
            // CameraName comes from the manifest's entityName, not from an entry header.
            Assert.Equal("Export 1", file.CameraName);
            Assert.Equal(Start.AddMinutes(-1), file.StartTime);
            Assert.Equal(End.AddMinutes(2), file.EndTime);
            Assert.True(file.Encrypted);
            Assert.Equal("Parking", file.GetMediaSourceName(parking));
            // An unknown collection gives an empty name rather than throwing.
            Assert.Equal(string.Empty, file.GetMediaSourceName(Guid.NewGuid()));
            Assert.Equal(OtherZone.Id, file.GetTimeZone(parking).Id);
            // Lobby's entry gives no zone id and gets the container's TimeZone.
            Assert.Equal(file.TimeZone, file.GetTimeZone(lobby));
        }

        [Fact]
        public void ContainerWithoutFilesIsInvalidAndThrowsWhenAsked()
        {
            var manifest = new XElement("archive", new XElement("source", new XAttribute("id", 0), new XAttribute("collection", Guid.NewGuid())));
            string path = ArchiveFiles.Write(m_folder, "empty.g64x", ArchiveFiles.G64x(manifest));

            // A manifest with a source but no file elements is invalid; with the second argument
            // true the constructor throws FileFormatException, and ArgumentException for a path
            // that does not exist.
            Assert.False(new VideoFile(path).IsValid());
            Assert.Throws<FileFormatException>(() => new VideoFile(path, true));
            Assert.Throws<ArgumentException>(() => new VideoFile(Path.Combine(m_folder, "missing.g64"), true));
        }

        [Fact]
        public void EncryptedFileIsValidWithAnOpenTimeRange()
        {
            // Three bytes under the .gek extension form a valid file with no sources and a range
            // from MinValue to MaxValue.
            string path = ArchiveFiles.Write(m_folder, "secret.gek", new byte[] { 9, 9, 9 });

            var file = new VideoFile(path);

            Assert.True(file.IsValid());
            Assert.Equal(DateTime.MinValue, file.StartTime);
            Assert.Equal(DateTime.MaxValue, file.EndTime);
            Assert.Empty(file.UniqueSources);
        }

        [Theory]
        [InlineData("clip.g64", true, false)]
        [InlineData("CLIP.G64X", false, true)]
        [InlineData("clip.mp4", false, false)]
        [InlineData("", false, false)]
        public void FileKindsAreToldByExtension(string name, bool isVideo, bool isMedia)
        {
            // Extensions match regardless of case: .g64 is a video file, .g64x a media file,
            // IsValidFilename accepts either, and an empty name is none of these.
            Assert.Equal(isVideo, VideoFile.IsValidVideoFile(name));
            Assert.Equal(isMedia, VideoFile.IsValidMediaFile(name));
            Assert.Equal(isVideo || isMedia, VideoFile.IsValidFilename(name));
        }
    }
}
