// Stand-in for SharpKml (not served by a registry): a KMZ (zip) archive read from a stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SharpKml.Engine
{
    public sealed class KmzFile : IDisposable
    {
        readonly ZipArchive m_archive;

        KmzFile(ZipArchive archive)
        {
            m_archive = archive;
        }

        /// <summary>
        /// The paths of the files in the archive, in archive order.
        /// </summary>
        public IEnumerable<string> Files => m_archive.Entries.Where(e => !e.FullName.EndsWith("/")).Select(e => e.FullName).ToList();

        public static KmzFile Open(Stream stream)
        {
            return new KmzFile(new ZipArchive(stream, ZipArchiveMode.Read, true));
        }

        public byte[] ReadFile(string path)
        {
            ZipArchiveEntry entry = m_archive.GetEntry(path);
            if (entry == null)
            {
                return null;
            }
            using (Stream stream = entry.Open())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public void Dispose()
        {
            m_archive.Dispose();
        }
    }
}
