/*
 * Runs the decoding benchmark against a machine description with one NVIDIA device and QuickSync,
 * then checks the estimates it reports and the data points it stores. It also checks how the
 * runner decides whether stored results still match the hardware. The first test changes
 * process-wide state, the stored data path through an environment variable and the current
 * directory, and restores both at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.Codec.Video;
using Lantedor.DirectX;
using Lantedor.Media.Video.Decoding;
using Lantedor.Nvidia;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Xunit;

namespace Lantedor.Tests.VideoDecoding
{
    /// <summary>
    /// Tests in one xUnit collection don't run in parallel with each other, so no other test in it
    /// sees the environment variable or current directory while they are changed.
    /// </summary>
    [Collection("Process environment")]
    public class BenchmarkRunnerTests
    {
        private static HardwareAnalyzer StandInMachine()
        {
            var description = new NvidiaDeviceDescription("Stand-in NVIDIA GPU", 4L << 30, 6, 1);
            // One NVIDIA device plus QuickSync, the two cards the benchmark reports on.
            return new HardwareAnalyzer(new[] { new NvidiaDeviceInfo(description, "472.12", new CudaDevice(0), new[] { 0 }) }, isQuickSyncAvailable: true);
        }

        [Fact]
        public void Run_OnTheBenchmarkData_ReportsEachCardAndStoresTheFittedResult()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lantedor-benchmark-tests");
            // Removes results left by an earlier run, so the stored file is the one written here.
            if (System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.Delete(folder, true);
            }
            string previousDirectory = Environment.CurrentDirectory;
            // Points the stored benchmark file into the emptied folder.
            Environment.SetEnvironmentVariable("LANTEDOR_BENCHMARK_DATA_POINTS", Path.Combine(folder, "BenchmarkDataPoints.xml"));
            // The current directory becomes the test output folder, where BenchmarkData.zip lies,
            // so relative paths resolve there.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                using (ID3DContext d3dContext = new D3DContext())
                {
                    var runner = new BenchmarkRunner(StandInMachine(), d3dContext);
                    var progress = new List<int>();
                    runner.ProgressChanged += (sender, e) => progress.Add(e.Progress);

                    BenchmarkResultInfo result = runner.Run();

                    // Estimate keys are numbered in report order, with QuickSync first.
                    Assert.Equal(new[] { "1. QuickSync", "2. Stand-in NVIDIA GPU" }, result.Estimates.Keys.ToArray());
                    Assert.All(result.Estimates.Values, fps => Assert.True(fps > 0));
                    Assert.Equal(0, progress.First());
                    Assert.Equal(100, progress.Last());
                    // Progress starts at 0, ends at 100 and never decreases.
                    Assert.Equal(progress.OrderBy(p => p), progress);

                    BenchmarkData stored = FileSystemStorage.ReadBenchmarkDataFromFile();
                    // QuickSync is measured only decoding H264; the NVIDIA card decodes H264 and
                    // H265 and also renders JPEG.
                    Assert.Equal(
                        new[] { "Decode QuickSync H264", "Decode Stand-in NVIDIA GPU H264", "Decode Stand-in NVIDIA GPU H265", "Render Stand-in NVIDIA GPU Jpeg" },
                        stored.DataPoints.Select(p => p.Kind + " " + p.Data.GpuString + " " + p.Data.Codec).ToArray());
                    // Each fitted curve has a positive A coefficient and a negative B coefficient.
                    Assert.All(stored.DataPoints, p => Assert.True(p.Data.CoefficientA > 0 && p.Data.CoefficientB < 0));
                    // Results that were just stored match the current hardware.
                    Assert.True(runner.CheckIfBenchmarkInfoIsUpToDate());
                }
            }
            finally
            {
                // Restores the directory and clears the variable, so later tests don't read the
                // temporary file.
                Environment.CurrentDirectory = previousDirectory;
                Environment.SetEnvironmentVariable("LANTEDOR_BENCHMARK_DATA_POINTS", null);
            }
        }

        [Fact]
        public void CheckIfBenchmarkInfoIsUpToDate_ComparesTheStoredHardware_AndIsFalseWhenNothingCanBeRead()
        {
            var current = new HardwareConfiguration(new NvidiaConfiguration("472.12", new[] { "Stand-in NVIDIA GPU" }), true, true);
            var olderDriver = new HardwareConfiguration(new NvidiaConfiguration("466.11", new[] { "Stand-in NVIDIA GPU" }), true, true);
            BenchmarkData stored = null;
            // Every dependency except the hardware and the stored-data reader is null; the reader
            // returns stored, or throws FileNotFoundException while stored is null.
            var runner = new BenchmarkRunner(StandInMachine(), null, null, null, null, null, null,
                () => stored ?? throw new FileNotFoundException(), null, null, TimeSpan.Zero);

            // A read that throws counts as out of date instead of failing the call.
            Assert.False(runner.CheckIfBenchmarkInfoIsUpToDate());
            stored = new BenchmarkData(new BenchmarkDataPoint[0], olderDriver);
            // A stored configuration with another driver version is out of date, while the
            // matching one is current.
            Assert.False(runner.CheckIfBenchmarkInfoIsUpToDate());
            stored = new BenchmarkData(new BenchmarkDataPoint[0], current);
            Assert.True(runner.CheckIfBenchmarkInfoIsUpToDate());
        }
    }
}
