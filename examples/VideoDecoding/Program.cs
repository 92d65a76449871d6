/*
 * Sets the working folder and the data-points path, then describes the first GPU that NVAPI
 * enumerates. It hands that description to a hardware analyzer, runs the decoder benchmark inside
 * a Direct3D context, and prints the estimates, with the stored benchmark's up-to-date state
 * before and after the run.
 */
using System;
using System.IO;
using Lantedor.Codec.Video;
using Lantedor.DirectX;
using Lantedor.Media.Video.Decoding;
using Lantedor.Nvidia;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace VideoDecodingExample
{
    /// <summary>
    /// Runs the decoder benchmark from its start: the program describes its GPU to the benchmark (as NVAPI reports
    /// it), the benchmark unpacks BenchmarkData.zip beside its data file, measures, fits and stores the result.
    /// </summary>
    internal static class Program
    {
        private static unsafe int Main()
        {
            // Relative paths, such as the benchmark folder below, then resolve against the
            // executable's folder and not the launch folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Set only when unset or empty, so a value given from outside takes precedence.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LANTEDOR_BENCHMARK_DATA_POINTS")))
            {
                Environment.SetEnvironmentVariable("LANTEDOR_BENCHMARK_DATA_POINTS", Path.GetFullPath(Path.Combine("benchmark", "BenchmarkDataPoints.xml")));
            }

            NvidiaDriver.Load();
            void** gpus = stackalloc void*[64];
            uint gpuCount;
            NvApi.EnumPhysicalGPUs(gpus, &gpuCount);
            uint driverVersion;
            sbyte* branch = stackalloc sbyte[64];
            NvApi.GetDriverAndBranchVersion(&driverVersion, branch);
            NV_DISPLAY_DRIVER_MEMORY_INFO_V2 memory;
            // Only the first of the enumerated GPUs is described.
            NvApi.GetMemoryInfo((NvPhysicalGpuHandle__*)gpus[0], &memory);
            var description = new NvidiaDeviceDescription("Stand-in NVIDIA GPU", memory.dedicatedVideoMemory * 1024L, 6, 1);
            // The driver number is split into hundreds and a two-digit remainder: 53141 gives
            // "531.41", and 52106 gives "521.06" thanks to the "00" format.
            var board = new NvidiaDeviceInfo(description, (driverVersion / 100) + "." + (driverVersion % 100).ToString("00"), new CudaDevice(0), new[] { 0 });
            var hardwareAnalyzer = new HardwareAnalyzer(new[] { board }, isQuickSyncAvailable: true);
            Console.WriteLine("{0} NVIDIA GPU(s), driver {1}, {2} MB", gpuCount, board.Driver, description.TotalMemory >> 20);

            using (ID3DContext d3dContext = new D3DContext())
            {
                var runner = new BenchmarkRunner(hardwareAnalyzer, d3dContext);
                runner.ProgressChanged += (sender, e) => Console.WriteLine("progress {0}%", e.Progress);
                // Checked before and after Run, so the two lines show whether the run changed the
                // stored state.
                Console.WriteLine("stored benchmark up to date: {0}", runner.CheckIfBenchmarkInfoIsUpToDate());
                BenchmarkResultInfo result = runner.Run();
                foreach (var estimate in result.Estimates)
                {
                    Console.WriteLine("{0}: {1} frames per second at 1080p H.264", estimate.Key, estimate.Value);
                }
                Console.WriteLine("stored benchmark up to date: {0}", runner.CheckIfBenchmarkInfoIsUpToDate());
            }
            return 0;
        }
    }
}
