// Stand-in for the framework's hardware analysis (the framework assembly is not here): it holds the boards that its
// caller found and decides from their description what they can decode (the NVDEC limits by CUDA capability and
// the memory a decoder needs).
using System.Collections.Generic;
using System.Linq;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Codec.Video
{
    public class HardwareAnalyzer : IHardwareAnalyzer
    {
        /// <summary>Below this much memory a board is not used for decoding.</summary>
        public const long MinimumMemory = 1L << 30;

        /// <summary>Surfaces a decoder keeps at once: the reference frames and the ones being shown.</summary>
        private const int DecodeSurfaces = 20;

        public HardwareAnalyzer(IEnumerable<NvidiaDeviceInfo> nvidiaDevices, bool isQuickSyncAvailable)
        {
            NvidiaDevices = nvidiaDevices.ToList();
            Capabilities = new Dictionary<GlobalCapability, Capability>
            {
                { GlobalCapability.FastEncoding, new Capability(NvidiaDevices.Any(device => MeetsMinimumRequirements(device.Description))) },
                { GlobalCapability.FastDecoding, new Capability(isQuickSyncAvailable) },
            };
        }

        public IEnumerable<NvidiaDeviceInfo> NvidiaDevices { get; }

        public IReadOnlyDictionary<GlobalCapability, Capability> Capabilities { get; }

        /// <summary>
        /// A board decodes in hardware from CUDA capability 3.0 (the first NVDEC boards) with at least 1 GB.
        /// </summary>
        public static bool MeetsMinimumRequirements(NvidiaDeviceDescription description)
        {
            return description.CudaCapabilityMajor >= 3 && description.TotalMemory >= MinimumMemory;
        }

        /// <summary>
        /// H.264 and JPEG decode up to 4096x4096; H.265 needs capability 5.2 and decodes up to 4096x2304, and up to
        /// 8192x8192 from capability 6.0. The board must also hold the decoder's NV12 surfaces.
        /// </summary>
        public static DecoderAllocationDecision MeetsMinimumRequirementsForResolution(NvidiaDeviceDescription description, EncodingType encodingType, int width, int height)
        {
            int capability = description.CudaCapabilityMajor * 10 + description.CudaCapabilityMinor;
            int maxWidth;
            int maxHeight;
            switch (encodingType)
            {
                case EncodingType.H264:
                case EncodingType.Jpeg:
                    if (capability < 30)
                    {
                        return DecoderAllocationDecision.CodecNotSupported;
                    }
                    maxWidth = 4096;
                    maxHeight = 4096;
                    break;
                case EncodingType.H265:
                    if (capability < 52)
                    {
                        return DecoderAllocationDecision.CodecNotSupported;
                    }
                    maxWidth = capability >= 60 ? 8192 : 4096;
                    maxHeight = capability >= 60 ? 8192 : 2304;
                    break;
                default:
                    return DecoderAllocationDecision.CodecNotSupported;
            }
            if (width > maxWidth || height > maxHeight)
            {
                return DecoderAllocationDecision.ResolutionNotSupported;
            }
            long decoderMemory = (long)width * height * 3 / 2 * DecodeSurfaces;
            return decoderMemory > description.TotalMemory ? DecoderAllocationDecision.NotEnoughMemory : DecoderAllocationDecision.Allocated;
        }
    }
}
