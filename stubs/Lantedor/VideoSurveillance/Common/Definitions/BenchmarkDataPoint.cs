// Stand-in for the framework's benchmark definitions (the framework assembly is not here): one measured result.
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class BenchmarkDataPoint
    {
        public BenchmarkDataPoint()
        {
        }

        public BenchmarkDataPoint(PerformanceInfoKind kind, GpuPerformanceInfo data)
        {
            Kind = kind;
            Data = data;
        }

        public PerformanceInfoKind Kind { get; set; }

        public GpuPerformanceInfo Data { get; set; }
    }
}
