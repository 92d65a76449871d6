// Stand-in for the media archive reader (the framework's file format library is not here; the real file layout is not
// known here, so this reader defines its own): the header of an archive (.g64) file. Layout, written with a
// BinaryWriter after the 4-byte magic "G64\0" and an int32 version (1):
//   collection guid, collection name, encoder guid, usage guid, origin guid, media type guid (guids as 16 bytes,
//   strings as BinaryWriter strings), watermarked (bool), watermark method (int32), encrypted (bool), third-party
//   watermarked (bool), third-party watermark method (int32), time zone id (string, empty for none),
//   start and end (UTC ticks as int64, 0 for none); the media data follows.
using System;
using System.IO;
using System.Text;

namespace Lantedor.Video.IO
{
    public class G64Header
    {
        public static readonly byte[] Magic = Encoding.ASCII.GetBytes("G64\0");

        public const int Version = 1;

        public Guid CollectionGuid { get; private set; }

        public string CollectionName { get; private set; }

        public Guid EncoderGuid { get; private set; }

        public Guid UsageGuid { get; private set; }

        public Guid OriginGuid { get; private set; }

        public Guid MediaTypeGuid { get; private set; }

        public WatermarkInfo WatermarkInfo { get; private set; }

        public bool IsEncrypted { get; private set; }

        public WatermarkInfo ThirdPartyWatermarkInfo { get; private set; }

        string m_timeZoneId;

        /// <summary>
        /// The time zone the file was recorded in; null when it gives none. A zone this machine does not know throws
        /// TimeZoneNotFoundException.
        /// </summary>
        public TimeZoneInfo TimeZone => string.IsNullOrEmpty(m_timeZoneId) ? null : TimeZoneInfo.FindSystemTimeZoneById(m_timeZoneId);

        public DateTime? StartTimeUtc { get; private set; }

        public DateTime? EndTimeUtc { get; private set; }

        /// <summary>
        /// Reads a header; a stream that does not start with the magic and version throws FileFormatException.
        /// </summary>
        public static G64Header Read(Stream stream)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            byte[] magic = reader.ReadBytes(Magic.Length);
            if (magic.Length != Magic.Length || !System.Linq.Enumerable.SequenceEqual(Magic, magic) || reader.ReadInt32() != Version)
            {
                throw new FileFormatException("Not an archive (.g64) file");
            }
            var header = new G64Header
            {
                CollectionGuid = new Guid(reader.ReadBytes(16)),
                CollectionName = reader.ReadString(),
                EncoderGuid = new Guid(reader.ReadBytes(16)),
                UsageGuid = new Guid(reader.ReadBytes(16)),
                OriginGuid = new Guid(reader.ReadBytes(16)),
                MediaTypeGuid = new Guid(reader.ReadBytes(16))
            };
            bool watermarked = reader.ReadBoolean();
            int watermarkMethod = reader.ReadInt32();
            header.WatermarkInfo = new WatermarkInfo(watermarked, watermarked ? new[] { new WatermarkParam(watermarkMethod) } : null);
            header.IsEncrypted = reader.ReadBoolean();
            bool thirdParty = reader.ReadBoolean();
            int thirdPartyMethod = reader.ReadInt32();
            header.ThirdPartyWatermarkInfo = new WatermarkInfo(thirdParty, thirdParty ? new[] { new WatermarkParam(thirdPartyMethod) } : null);
            header.m_timeZoneId = reader.ReadString();
            long start = reader.ReadInt64();
            long end = reader.ReadInt64();
            header.StartTimeUtc = start == 0 ? (DateTime?)null : new DateTime(start, DateTimeKind.Utc);
            header.EndTimeUtc = end == 0 ? (DateTime?)null : new DateTime(end, DateTimeKind.Utc);
            return header;
        }
    }
}
