/*
 * Holds the shared benchmark settings: the folder that holds the benchmark frames, the resolutions
 * and codecs to test, and how each encoded-frame path is named. AverageNLastRun averages repeated
 * timing runs after one discarded warm-up, and EncodedFrame pairs a frame id with its encoded
 * bytes.
 */
using MathNet.Numerics;
using System;
using System.IO;

namespace Lantedor.Media.Video.Decoding
{
    internal static class Constants
    {
        public static readonly string ZipFileName = "BenchmarkData.zip";
        public static readonly string BaseFolderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Lantedor.VideoSurveillance.Common.GpuUsageEvaluator.BenchmarkDataPointsPath), "BenchmarkData");

        public static readonly Lantedor.VideoSurveillance.Common.Resolution[] SupportedResolutions =
        {
            new Lantedor.VideoSurveillance.Common.Resolution(3840,2160),
            new Lantedor.VideoSurveillance.Common.Resolution(1920, 1080),
            new Lantedor.VideoSurveillance.Common.Resolution(1280, 720),
            new Lantedor.VideoSurveillance.Common.Resolution(854, 480),
        };

        public static readonly Lantedor.VideoSurveillance.Common.Enumerations.EncodingType[] SupportedCodecs =
        {
            Lantedor.VideoSurveillance.Common.Enumerations.EncodingType.H264,
            Lantedor.VideoSurveillance.Common.Enumerations.EncodingType.H265,
        };

        public static string GetFramesPath(Lantedor.VideoSurveillance.Common.Enumerations.EncodingType encoding, Lantedor.VideoSurveillance.Common.Resolution resolution)
        {
            // H264 maps to "h264", H265 to "hevc", and any other codec falls back to its enum
            // name; for example, H265 at 1920x1080 gives BaseFolderPath\1920x1080_hevc.
            var encodingStringEnding = encoding == Lantedor.VideoSurveillance.Common.Enumerations.EncodingType.H264 ? "h264" :
                                        encoding == Lantedor.VideoSurveillance.Common.Enumerations.EncodingType.H265 ? "hevc" :
                                        Enum.GetName(typeof(Lantedor.VideoSurveillance.Common.Enumerations.EncodingType), encoding);

            return System.IO.Path.Combine(
                        BaseFolderPath,
                        $@"{resolution.Width}x{resolution.Height}_{encodingStringEnding}");
        }

        public static float AverageNLastRun(int n, Func<float> func)
        {
            // The result of this first call is discarded, so only the next n calls are averaged.
            func();  // This one is the warm up
            float avg = 0;
            for (int i = 0; i < n; ++i)
            {
                avg += func();
            }

            // For example, n = 3 with runs of 90, 100 and 110 returns 100.
            return avg / n;
        }
    }

    /// <summary>
    /// Data keeps the array reference it is given, so later changes to that array show through.
    /// </summary>
    public struct EncodedFrame
    {
        public long Id { get; }

        public byte[] Data { get; }

        public EncodedFrame(long id, byte[] data)
        {
            this.Id = id;
            this.Data = data;
        }
    }
}
