// Stand-in for the media archive reader (the framework's file format library is not here; the real layout is not known
// here, so this reader defines its own): a media container (.g64x) of archive files. Layout: the 4-byte magic "G64X",
// an int32 version (1), the manifest (a BinaryWriter string), an int32 entry count, then each entry as its name
// (string), its length (int64) and its bytes. The manifest:
//   <archive type="guid" entity="guid" entityName="..." specificData="..." metadata="...">
//     <source id="0" collection="guid" name="..." encoder="guid" usage="guid" origin="guid" mediaType="guid"/>
//     <file name="entry name" source="0"/>
//   </archive>
// Each listed file is an archive (.g64) file stored as an entry; its header gives its times, marks and time zone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Video.IO
{
    public sealed class G64xArchiveFile : IDisposable
    {
        public static readonly byte[] Magic = Encoding.ASCII.GetBytes("G64X");

        public const int FormatVersion = 1;

        readonly Stream m_stream;
        readonly List<UniqueSource> m_sources = new List<UniqueSource>();
        readonly List<IArchiveFileInfo> m_files = new List<IArchiveFileInfo>();

        /// <summary>
        /// Reads a container; a stream that is not one throws FileFormatException.
        /// </summary>
        public G64xArchiveFile(Stream stream)
        {
            m_stream = stream;
            var reader = new BinaryReader(stream, Encoding.UTF8);
            if (!reader.ReadBytes(Magic.Length).SequenceEqual(Magic) || reader.ReadInt32() != FormatVersion)
            {
                throw new FileFormatException("Not a media container (.g64x) file");
            }
            XElement manifest = XElement.Parse(reader.ReadString());
            var entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                long length = reader.ReadInt64();
                entries[name] = reader.ReadBytes(checked((int)length));
            }

            ArchiveType = (Guid?)manifest.Attribute("type") ?? Guid.Empty;
            EntityId = (Guid?)manifest.Attribute("entity") ?? Guid.Empty;
            EntityName = (string)manifest.Attribute("entityName") ?? string.Empty;
            SpecificData = (string)manifest.Attribute("specificData") ?? string.Empty;
            Metadata = (string)manifest.Attribute("metadata");

            foreach (XElement source in manifest.Elements("source"))
            {
                m_sources.Add(new UniqueSource((Guid)source.Attribute("collection"), (Guid?)source.Attribute("encoder") ?? Guid.Empty,
                    (Guid?)source.Attribute("usage") ?? Guid.Empty, (Guid?)source.Attribute("origin") ?? Guid.Empty, (Guid?)source.Attribute("mediaType") ?? Guid.Empty)
                {
                    Id = int.Parse((string)source.Attribute("id"), CultureInfo.InvariantCulture),
                    CollectionName = (string)source.Attribute("name") ?? string.Empty
                });
            }

            foreach (XElement file in manifest.Elements("file"))
            {
                string name = (string)file.Attribute("name");
                byte[] content;
                if (name == null || !entries.TryGetValue(name, out content))
                {
                    throw new FileFormatException("The container lists a file it does not hold: " + name);
                }
                G64Header header = G64Header.Read(new MemoryStream(content));
                TimeZoneInfo timeZone;
                try
                {
                    timeZone = header.TimeZone;
                }
                catch (TimeZoneNotFoundException)
                {
                    timeZone = null;
                }
                bool thirdParty = header.ThirdPartyWatermarkInfo.IsWatermarked;
                m_files.Add(new G64xArchive.ArchiveFileInfo(name, header.StartTimeUtc ?? DateTime.MinValue, header.EndTimeUtc ?? DateTime.MaxValue,
                    int.Parse((string)file.Attribute("source"), CultureInfo.InvariantCulture), header.WatermarkInfo.IsWatermarked,
                    thirdParty ? (short)header.ThirdPartyWatermarkInfo.WatermarkParams.First().Type : (short)0, header.IsEncrypted, timeZone));
            }
        }

        public Guid ArchiveType { get; }

        public Guid EntityId { get; }

        public string EntityName { get; }

        public string SpecificData { get; }

        public string Metadata { get; }

        public IEnumerable<UniqueSource> Sources => m_sources;

        public IEnumerable<IArchiveFileInfo> Files => m_files;

        /// <summary>
        /// The start of the earliest file (DateTime.MinValue when there is none).
        /// </summary>
        public DateTime StartTimeVideo => m_files.Count == 0 ? DateTime.MinValue : m_files.Min(f => f.StartTime);

        /// <summary>
        /// The end of the latest file (DateTime.MaxValue when there is none).
        /// </summary>
        public DateTime EndTimeVideo => m_files.Count == 0 ? DateTime.MaxValue : m_files.Max(f => f.EndTime);

        public void Dispose()
        {
            m_stream.Dispose();
        }
    }
}
