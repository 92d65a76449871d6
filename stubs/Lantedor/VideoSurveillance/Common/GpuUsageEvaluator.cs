// Stand-in for the framework's GPU usage evaluator (the framework assembly is not here): where the decoder benchmark
// keeps its data points. The environment variable LANTEDOR_BENCHMARK_DATA_POINTS gives the file, else it is
// BenchmarkDataPoints.xml in the common application data folder.
using System;
using System.IO;

namespace Lantedor.VideoSurveillance.Common
{
    public static class GpuUsageEvaluator
    {
        public static string BenchmarkDataPointsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("LANTEDOR_BENCHMARK_DATA_POINTS");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lantedor", "BenchmarkDataPoints.xml");
                }
                path = Path.GetFullPath(path);
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
                return path;
            }
        }
    }
}
