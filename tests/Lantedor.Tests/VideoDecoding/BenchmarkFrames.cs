using System;
using System.IO;
using System.IO.Compression;

namespace Lantedor.Tests.VideoDecoding
{
    /// <summary>
    /// The frames of the example's BenchmarkData.zip (H.264 and H.265 access units, a JPEG per resolution).
    /// </summary>
    internal static class BenchmarkFrames
    {
        public static string ZipPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BenchmarkData.zip");

        public static byte[] Read(string entryName)
        {
            using (ZipArchive archive = ZipFile.OpenRead(ZipPath))
            using (Stream entry = archive.GetEntry(entryName).Open())
            using (var bytes = new MemoryStream())
            {
                entry.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
