// Stand-in for the framework's video enumerations (the framework assembly is not here): what a benchmark data point measured.
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    public enum PerformanceInfoKind
    {
        Nvidia = 0,
        Decode = 1,
        Render = 2,
    }
}
