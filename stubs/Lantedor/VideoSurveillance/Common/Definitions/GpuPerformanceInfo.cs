// Stand-in for the framework's benchmark definitions (the framework assembly is not here): the fitted decode rate of
// one GPU and codec, fps = CoefficientA * pixels ^ CoefficientB.
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class GpuPerformanceInfo
    {
        public GpuPerformanceInfo()
        {
        }

        public GpuPerformanceInfo(string gpuString, EncodingType codec, double coefficientA, double coefficientB)
        {
            GpuString = gpuString;
            Codec = codec;
            CoefficientA = coefficientA;
            CoefficientB = coefficientB;
        }

        public string GpuString { get; set; }

        public EncodingType Codec { get; set; }

        public double CoefficientA { get; set; }

        public double CoefficientB { get; set; }
    }
}
