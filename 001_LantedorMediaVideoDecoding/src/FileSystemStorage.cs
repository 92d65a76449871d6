/*
 * Stores benchmark data as indented XML at GpuUsageEvaluator.BenchmarkDataPointsPath and reads it
 * back with the same serializer type, so both directions share one file format. Frames come
 * straight from disk as raw bytes, and EnsureFramesExist unpacks the bundled zip into the base
 * folder when that folder is absent.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common;
using System.IO.Compression;

namespace Lantedor.Media.Video.Decoding
{
    static class FileSystemStorage
    {
        public static BenchmarkData ReadBenchmarkDataFromFile()
        {
            using (StreamReader reader = new StreamReader(GpuUsageEvaluator.BenchmarkDataPointsPath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BenchmarkData));
                // Malformed XML makes Deserialize throw InvalidOperationException, and the reader
                // is closed either way.
                return serializer.Deserialize(reader) as BenchmarkData;
            }
        }
        
        public static void WriteBenchmarkDataToFile(BenchmarkData result)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(BenchmarkData));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(GpuUsageEvaluator.BenchmarkDataPointsPath, settings))
                serializer.Serialize(writer, result);
        }

        public static IEnumerable<EncodedFrame> GetEncodedFrames(string folderPath)
        {
            // Each file name without its extension must parse as a long, or long.Parse throws.
            // Sorting is numeric, so 9.bin comes before 10.bin, and each file's bytes are read
            // only as the sequence is enumerated.
            return Directory.EnumerateFiles(folderPath).Select(x => Tuple.Create(x, long.Parse(Path.GetFileNameWithoutExtension(x)))).OrderBy(y => y.Item2).
                Select(z => new EncodedFrame(z.Item2, File.ReadAllBytes(z.Item1)));
        }

        public static byte[] GetRenderFrames(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public static void EnsureFramesExist()
        {
            // If the folder already exists, extraction is skipped even when its contents are
            // incomplete.
            if(!Directory.Exists(Constants.BaseFolderPath))
            {
                try
                {
                    ZipFile.ExtractToDirectory(Constants.ZipFileName, Constants.BaseFolderPath);
                }
                catch(Exception ex)
                {
                    throw new InvalidOperationException("Could not find required benchmark files", ex);
                }
            }
        }
    }
}
