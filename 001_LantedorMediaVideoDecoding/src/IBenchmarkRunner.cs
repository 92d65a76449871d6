/*
 * Contract for a benchmark runner that reports progress through an event and returns its results
 * from Run.
 */
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.Video.IO;
using System;
namespace Lantedor.Media.Video.Decoding
{
    public interface IBenchmarkRunner
    {
        event EventHandler<ProgressUpdateEventArgs> ProgressChanged;
        bool CheckIfBenchmarkInfoIsUpToDate();
        BenchmarkResultInfo Run();
    }
}
