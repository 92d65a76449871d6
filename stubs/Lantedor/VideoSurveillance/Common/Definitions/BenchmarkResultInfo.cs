// Stand-in for the framework's benchmark definitions (the framework assembly is not here): what a benchmark run
// reports, the estimated frames per second at 1080p H.264 of each card ("1. name").
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public class BenchmarkResultInfo
    {
        public BenchmarkResultInfo(Dictionary<string, int> estimates)
        {
            Estimates = estimates;
        }

        public IReadOnlyDictionary<string, int> Estimates { get; }
    }
}
