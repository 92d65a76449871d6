/*
 * Builds byte images of .g64 archives and .g64x containers and writes them to disk for the
 * VideoFile tests. Both start with a 4-byte ASCII tag and a 32-bit version of 1, and strings are
 * written by BinaryWriter, so each carries a 7-bit encoded UTF-8 length prefix. A .g64x holds an
 * XML manifest followed by named entries, which the tests fill with images made by G64.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Lantedor.Tests.VideoSurveillanceInterfaces
{
    /// <summary>
    /// Writes archive (.g64) and container (.g64x) files in the layout the archive reader stand-in reads.
    /// </summary>
    internal static class ArchiveFiles
    {
        /// <summary>
        /// Field order: tag, version, collection id, name, four random ids, the watermark flag as a
        /// bool and again as an int, the encrypted flag, a third-party watermark flag and value,
        /// time zone id, start and end ticks, then four trailing bytes. A null start or end is
        /// written as 0 ticks.
        /// </summary>
        public static byte[] G64(Guid collection, string name, DateTime? start, DateTime? end, string timeZoneId = "",
            bool watermarked = false, bool encrypted = false, int thirdPartyWatermark = 0)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(Encoding.ASCII.GetBytes("G64\0"));
                writer.Write(1);
                writer.Write(collection.ToByteArray());
                writer.Write(name);
                foreach (Guid guid in new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() })
                {
                    writer.Write(guid.ToByteArray());
                }
                writer.Write(watermarked);
                writer.Write(watermarked ? 1 : 0);
                writer.Write(encrypted);
                writer.Write(thirdPartyWatermark != 0);
                writer.Write(thirdPartyWatermark);
                writer.Write(timeZoneId);
                writer.Write(start?.Ticks ?? 0L);
                writer.Write(end?.Ticks ?? 0L);
                writer.Write(new byte[] { 1, 2, 3, 4 });
                // Flushing before ToArray makes sure every written byte has reached the stream.
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The entry count comes first, then each entry as its name, a 64-bit length and its bytes,
        /// so a container with no entries is just the header, manifest and a zero.
        /// </summary>
        public static byte[] G64x(XElement manifest, params Tuple<string, byte[]>[] entries)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(Encoding.ASCII.GetBytes("G64X"));
                writer.Write(1);
                writer.Write(manifest.ToString());
                writer.Write(entries.Length);
                foreach (Tuple<string, byte[]> entry in entries)
                {
                    writer.Write(entry.Item1);
                    writer.Write((long)entry.Item2.Length);
                    writer.Write(entry.Item2);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Overwrites any file of the same name and returns the full path.
        /// </summary>
        public static string Write(string folder, string fileName, byte[] content)
        {
            string path = Path.Combine(folder, fileName);
            File.WriteAllBytes(path, content);
            return path;
        }
    }
}
