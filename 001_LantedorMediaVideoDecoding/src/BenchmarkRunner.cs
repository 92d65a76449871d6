using Lantedor.Codec.Video;
using Lantedor.Diagnostics;
using Lantedor.DirectX;
using Lantedor.Nvidia;
using Lantedor.QuickSync;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using MathNet.Numerics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Lantedor.Media.Video.Decoding
{
    /// <summary>
    /// Benchmark that measures in terms of frames per second, the performance of HW codecs (NvidiaCodec and QuickSync) for differents resolutions and encodings.
    /// Use this for calculating the approximate number of frames these codecs can decode for a given resolution.
    /// </summary>
    public class BenchmarkRunner : IBenchmarkRunner
    {
        #region Constructors

        /// <summary>
        /// This API is not stable at the moment, updates are expected.
        /// Initializes a new instance of the <see cref="BenchmarkRunner"/> class.
        /// </summary>
        /// <param name="hardwareAnalyzer">HW analyzer to use</param>
        /// <param name="d3DContext">D3D context to use (can be null to skip rendering tests)</param>
        /// <param name="nvidiaConstructor">Constructor that creates a NativeNvidiaDecoder</param>
        /// <param name="quicksyncConstructor">Constructor that creates a NativeQuickSyncDecoder</param>
        /// <param name="cudaContextConstructor">Constructor that creates a CudaContext</param>
        /// <param name="getEncodedFrames">
        ///     Function to call to get the list of encoded frames. Parameter is the file path.
        ///     It will call ensureFramesExist before this.
        /// </param>
        /// <param name="getRenderedFrames">
        ///     Function to call to get the jpg bytes. Parameter is the file path.
        ///     It will call ensureFramesExist before this.
        /// </param>
        /// <param name="readBenchmarkdata">
        ///     Function that will return the benchmard data from the previous run.
        ///     Any None values in this function is considered an error and will be handled
        /// </param>
        /// <param name="writeBenchmarkData">
        ///     Function that will write the benchmark data to a file after the run.
        ///     It could be public appdata folder.
        ///     None values will not be passed to this function
        /// </param>
        /// <param name="ensureFramesExist">Function that makes sure the frames do exist before running the benchmark</param>
        /// <param name="timeToRender">How long to render for</param>
        public BenchmarkRunner(IHardwareAnalyzer hardwareAnalyzer,
                               ID3DContext d3DContext,
                               Func<INativeNvidiaDecoder> nvidiaConstructor,
                               Func<int, PerformanceMode, INativeQuickSyncDecoder> quicksyncConstructor,
                               Func<CudaDevice, ICudaContext> cudaContextConstructor,
                               Func<string, IEnumerable<EncodedFrame>> getEncodedFrames,
                               Func<string, byte[]> getRenderedFrames,
                               Func<BenchmarkData> readBenchmarkdata,
                               Action<BenchmarkData> writeBenchmarkData,
                               Action ensureFramesExist,
                               TimeSpan timeToRender)
        {
            m_hardwareAnalyzer = hardwareAnalyzer;
            m_d3DContext = d3DContext;
            m_nvidiaConstructor = nvidiaConstructor;
            m_quicksyncConstructor = quicksyncConstructor;
            m_cudaContextConstructor = cudaContextConstructor;
            m_getEncodedFrames = getEncodedFrames;
            m_getRenderedFrames = getRenderedFrames;
            m_readStoredBenchmarkData = readBenchmarkdata;
            m_writeBenchmarkData = writeBenchmarkData;
            m_ensureFramesExist = ensureFramesExist;
            m_timeToRender = timeToRender;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchmarkRunner"/> class.
        /// </summary>
        /// <param name="hardwareAnalyzer">HW analyzer to use</param>
        /// <param name="d3DContext">D3D context to use (can be null to skip rendering tests)</param>
        public BenchmarkRunner(IHardwareAnalyzer hardwareAnalyzer, ID3DContext d3DContext) : this(
                hardwareAnalyzer,
                d3DContext,
                () => new NativeNvidiaDecoder(),
                (i, p) => new NativeQuickSyncDecoder(i, p),
                (cudaDevice) => new CudaContext(cudaDevice),
                FileSystemStorage.GetEncodedFrames,
                FileSystemStorage.GetRenderFrames,
                FileSystemStorage.ReadBenchmarkDataFromFile,
                FileSystemStorage.WriteBenchmarkDataToFile,
                FileSystemStorage.EnsureFramesExist,
                TimeSpan.FromSeconds(1))
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Checks if the stored benchmark info is up to date with current HW
        /// </summary>
        /// <returns>True if its up to date. False otherwise</returns>
        public bool CheckIfBenchmarkInfoIsUpToDate()
        {
            try
            {
                BenchmarkData benchmarkData = m_readStoredBenchmarkData();
                if (benchmarkData != null)
                {
                    HardwareConfiguration currentConfig = new HardwareConfiguration(
                        GetCurrentNvidiaConfiguration(),
                        IsNvidiaAvailable,
                        IsQuickSyncAvailable);
                    return benchmarkData.Configuration.Equals(currentConfig);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Performs a benchmark. This may take a while to run (typically some seconds but can go up to a few minutes or more depending on HW)
        /// </summary>
        /// <returns>
        /// Returns an aggregation of all the benchmark results
        /// </returns>
        public BenchmarkResultInfo Run()
        {
            m_ensureFramesExist();

            BenchmarkDataPoint[] dataPoints = GenerateDataPoints().Where(x => x != null).ToArray();
            BenchmarkData benchmarkData = new BenchmarkData(dataPoints, new HardwareConfiguration(
                GetCurrentNvidiaConfiguration(), IsNvidiaAvailable,
                IsQuickSyncAvailable));
            m_writeBenchmarkData(benchmarkData);

            BenchmarkResultInfo benchmarkResultInfo = new BenchmarkResultInfo(GetEstimateForEachCard(dataPoints));
            return benchmarkResultInfo;
        }

        private static float BenchmarkForParams(IEnumerable<EncodedFrame> encodedFrames, Func<EncodedFrame, int> decodeFunc)
        {
            GC.Collect();
            Stopwatch sw = Stopwatch.StartNew();
            return (float)(encodedFrames.Select(decodeFunc).Sum() / sw.Elapsed.TotalSeconds);
        }

        private static BenchmarkDataPoint CreateBenchmarkDataPoint(
                    List<Tuple<Resolution, float>> results,
                    string gpuName,
                    EncodingType codec,
                    PerformanceInfoKind perfInfoKind)
        {
            // To calculate the Coefficients A and B we need at least 3 results. Otherwise, we can't get reliable results
            if (results.Count > 2)
            {
                var pixels = results.Select(x => (double)x.Item1.Width * x.Item1.Height).ToArray();
                var logFps = results.Select(x => x.Item2).Select(f => Math.Log(f)).ToArray();
                var coeffs = Fit.LinearCombination(pixels, logFps, _ => 1.0, Math.Log);
                double coefficientA = Math.Exp(coeffs[0]);
                double coefficientB = coeffs[1];

                return new BenchmarkDataPoint(perfInfoKind, new GpuPerformanceInfo(gpuName, codec, coefficientA, coefficientB));
            }
            else
            {
                return null;
            }
        }

        private static int GetEstimateAt1080p(BenchmarkDataPoint benchmarkDataPoint)
        {
            return (int)Math.Round(benchmarkDataPoint.Data.CoefficientA * Math.Pow(1080 * 1920, benchmarkDataPoint.Data.CoefficientB));
        }

        private static Dictionary<string, int> GetEstimateForEachCard(BenchmarkDataPoint[] benchmarkDataPoints)
        {
            // Gets all H264 decode datapoints.
            return benchmarkDataPoints.Where(p => p.Kind == PerformanceInfoKind.Nvidia || p.Kind == PerformanceInfoKind.Decode)
                                      .Where(p => p.Data.Codec == EncodingType.H264)
                                      .Select((p, i) => Tuple.Create($"{i + 1}. {p.Data.GpuString}", GetEstimateAt1080p(p)))
                                      .ToDictionary(x => x.Item1, y => y.Item2);
        }

        private static List<Resolution> GetNvidiaSupportedResolutions(NvidiaDeviceDescription description, EncodingType encodingType)
        {
            return Constants.SupportedResolutions
                           .Where(res => HardwareAnalyzer.MeetsMinimumRequirementsForResolution(
                                             description,
                                             encodingType,
                                             res.Width,
                                             res.Height) == DecoderAllocationDecision.Allocated).ToList();
        }

        private static IEnumerable<NvidiaDeviceInfo> GetSupportedNvidiaDevices(IHardwareAnalyzer hwa)
        {
            return hwa.NvidiaDevices.Where(y => HardwareAnalyzer.MeetsMinimumRequirements(y.Description));
        }

        private IEnumerable<BenchmarkDataPoint> GenerateDataPoints()
        {
            var numTests = IsQuickSyncAvailable ? Constants.SupportedResolutions.Length : 0;

            if (IsNvidiaAvailable)
            {
                foreach (var nvidiaDevice in GetSupportedNvidiaDevices(m_hardwareAnalyzer))
                {
                    var numJpeg = GetNvidiaSupportedResolutions(nvidiaDevice.Description, EncodingType.Jpeg).Count;
                    var otherCodecs = Constants.SupportedCodecs
                                               .Sum(x => GetNvidiaSupportedResolutions(nvidiaDevice.Description, x).Count);
                    numTests += numJpeg + otherCodecs;
                }
            }

            this.ProgressChanged.Raise(this, new ProgressUpdateEventArgs(0));
            var testCounter = 0;

            if (IsQuickSyncAvailable)
            {
                yield return GetQuickSyncDecodeResults(ref testCounter, numTests);
            }

            if (IsNvidiaAvailable)
            {
                foreach (var benchmarkDataPoint in GetNvidiaDecodeResults(ref testCounter, numTests))
                {
                    yield return benchmarkDataPoint;
                }

                foreach (var benchmarkDataPoint in GetNvidiaRenderResults(ref testCounter, numTests))
                {
                    yield return benchmarkDataPoint;
                }
            }
        }

        private NvidiaConfiguration GetCurrentNvidiaConfiguration()
        {
            if (IsNvidiaAvailable)
            {
                var nvidiaDevices = GetSupportedNvidiaDevices(m_hardwareAnalyzer).ToList();
                if (nvidiaDevices.Any())
                {
                    return new NvidiaConfiguration(
                        nvidiaDevices.First().Driver,
                        nvidiaDevices.Select(x => x.Description.GpuName).ToArray());
                }
            }

            return null;
        }

        private IEnumerable<BenchmarkDataPoint> GetNvidiaDecodeResults(ref int progressIndex, int totalNumTests)
        {
            var dataPoints = new List<BenchmarkDataPoint>();

            foreach (var nvidiaDevice in GetSupportedNvidiaDevices(m_hardwareAnalyzer))
            {
                var cudaContext = m_cudaContextConstructor(nvidiaDevice.CudaDevice);
                try
                {
                    foreach (var encoding in Constants.SupportedCodecs)
                    {
                        var results = new List<Tuple<Resolution, float>>();
                        foreach (var resolution in GetNvidiaSupportedResolutions(nvidiaDevice.Description, encoding))
                        {
                            var encodedFrames = m_getEncodedFrames(Constants.GetFramesPath(encoding, resolution));

                            int Decode(EncodedFrame frame, INativeNvidiaDecoder nvidiaDecoder)
                            {
                                var renderedFrames = nvidiaDecoder.DecodeFrame(
                                        frame.Data,
                                        0, frame.Data.Length,
                                        frame.Id,
                                        new Stopwatch(),
                                        CancellationToken.None);

                                return renderedFrames.Count;
                            }

                            using (var nvidiaDecoder = m_nvidiaConstructor())
                            {
                                nvidiaDecoder.Initialize(cudaContext, encoding, 8, 1);
                                var fps = Constants.AverageNLastRun(3, () => BenchmarkForParams(encodedFrames, f => Decode(f, nvidiaDecoder)));
                                this.ProgressChanged.Raise(this, new ProgressUpdateEventArgs((int)Math.Round(100d * (++progressIndex) / totalNumTests)));
                                results.Add(Tuple.Create(resolution, fps));
                            }
                        }
                        dataPoints.Add(CreateBenchmarkDataPoint(results, nvidiaDevice.Description.GpuName, encoding, PerformanceInfoKind.Decode));
                    }
                }
                finally
                {
                    cudaContext.Release();
                }
            }

            return dataPoints;
        }

        private IEnumerable<BenchmarkDataPoint> GetNvidiaRenderResults(ref int progressIndex, int totalNumTests)
        {
            var dataPoints = new List<BenchmarkDataPoint>();

            foreach (var nvidiaDevice in GetSupportedNvidiaDevices(m_hardwareAnalyzer))
            {
                if (nvidiaDevice.D3DAdapterIds.Count > 0 && m_d3DContext != null)
                {
                    var d3dId = nvidiaDevice.D3DAdapterIds[0];
                    var cudaContext = m_cudaContextConstructor(nvidiaDevice.CudaDevice);
                    try
                    { // Render
                        var results = new List<Tuple<Resolution, float>>();

                        foreach (var resolution in GetNvidiaSupportedResolutions(nvidiaDevice.Description, EncodingType.Jpeg))
                        {
                            using (var nvidiaDecoder = m_nvidiaConstructor())
                            using (var d3dDevice = m_d3DContext.CreateDeviceForAdapter(d3dId))
                            {
                                // Initialize the decoder
                                nvidiaDecoder.Initialize(cudaContext, EncodingType.Jpeg, 1, 1);

                                // Decode a frame
                                var framePath = System.IO.Path.Combine(
                                            Constants.BaseFolderPath,
                                            $@"RenderFrames/{resolution.Width}x{resolution.Height}.jpg");
                                byte[] jpgBytes = m_getRenderedFrames(framePath);
                                var decodedFrames = nvidiaDecoder.DecodeFrame(jpgBytes,
                                        0, jpgBytes.Length, 0,
                                        new Stopwatch(),
                                        CancellationToken.None);
                                if (decodedFrames.Count > 0)
                                {
                                    // Render the decoded frame
                                    var renderFrame = decodedFrames[0];
                                    nvidiaDecoder.Render(renderFrame, d3dDevice.GetNativePointer());
                                    var renderStopwatch = Stopwatch.StartNew();
                                    int renderIterations = 0;
                                    while (renderStopwatch.Elapsed < m_timeToRender)
                                    {
                                        nvidiaDecoder.Render(renderFrame, d3dDevice.GetNativePointer());
                                        renderIterations++;
                                    }

                                    var fps = renderIterations / (float)renderStopwatch.Elapsed.TotalSeconds;
                                    results.Add(Tuple.Create(resolution, fps));

                                    // We need this to update
                                    this.ProgressChanged.Raise(this, new ProgressUpdateEventArgs((int)Math.Round(100d * (++progressIndex) / totalNumTests)));
                                }
                            }
                        }

                        // Create the result
                        dataPoints.Add(CreateBenchmarkDataPoint(results, nvidiaDevice.Description.GpuName, EncodingType.Jpeg, PerformanceInfoKind.Render));
                    }
                    finally
                    {
                        cudaContext.Release();
                    }
                }
            }

            return dataPoints;
        }

        private BenchmarkDataPoint GetQuickSyncDecodeResults(ref int progressIndex, int totalNumTests)
        {
            List<Tuple<Resolution, float>> results = new List<Tuple<Resolution, float>>();

            foreach (var resolution in Constants.SupportedResolutions)
            {
                using (INativeQuickSyncDecoder quickSyncDecoder = m_quicksyncConstructor(1, PerformanceMode.Balanced))
                {
                    Func<EncodedFrame, int> decodeFunc = (frame) =>
                    {
                        var renderedQuickSyncFrames = new List<Lantedor.QuickSync.Frame>();
                        quickSyncDecoder.Decode(frame.Data, 0, frame.Data.Length, frame.Id, renderedQuickSyncFrames, new Stopwatch(), CancellationToken.None);
                        renderedQuickSyncFrames.ForEach(f => { quickSyncDecoder.Recycle(f); });
                        return renderedQuickSyncFrames.Count;
                    };
                    var encodedFrames = m_getEncodedFrames(Constants.GetFramesPath(EncodingType.H264, resolution));
                    var fps = Constants.AverageNLastRun(3, () => BenchmarkForParams(encodedFrames, decodeFunc));
                    this.ProgressChanged.Raise(this, new ProgressUpdateEventArgs((int)Math.Round(100d * ++progressIndex / totalNumTests)));
                    results.Add(Tuple.Create(resolution, fps));
                }
            }

            return CreateBenchmarkDataPoint(results, "QuickSync", EncodingType.H264, PerformanceInfoKind.Decode);
        }

        #endregion Methods

        #region Private Properties

        private readonly Func<CudaDevice, ICudaContext> m_cudaContextConstructor;
        private readonly ID3DContext m_d3DContext;
        private readonly Action m_ensureFramesExist;
        private readonly Func<string, IEnumerable<EncodedFrame>> m_getEncodedFrames;
        private readonly Func<string, byte[]> m_getRenderedFrames;
        private readonly IHardwareAnalyzer m_hardwareAnalyzer;
        private readonly Func<INativeNvidiaDecoder> m_nvidiaConstructor;
        private readonly Func<int, PerformanceMode, INativeQuickSyncDecoder> m_quicksyncConstructor;
        private readonly Func<BenchmarkData> m_readStoredBenchmarkData;
        private readonly TimeSpan m_timeToRender;
        private readonly Action<BenchmarkData> m_writeBenchmarkData;

        #endregion Private Properties

        #region IBenchmarkRunner Members

        /// <summary>
        /// Gets a value indicating whether Nvidia hardware is available.
        /// </summary>
        public bool IsNvidiaAvailable => m_hardwareAnalyzer.Capabilities[GlobalCapability.FastEncoding].Available;

        /// <summary>
        /// Gets a value indicating whether Quick Sync hardware GPU is available.
        /// </summary>
        public bool IsQuickSyncAvailable => m_hardwareAnalyzer.Capabilities[GlobalCapability.FastDecoding].Available;

        public event EventHandler<ProgressUpdateEventArgs> ProgressChanged;

        #endregion IBenchmarkRunner Members
    }
}
