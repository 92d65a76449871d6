using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// A decoder of one stream on an NVIDIA GPU.
    /// </summary>
    public interface INativeNvidiaDecoder : IDisposable
    {
        /// <summary>
        /// Prepares a decoder made without arguments.
        /// </summary>
        /// <param name="cudaContext">The context to decode on.</param>
        /// <param name="codec">The codec of the stream.</param>
        /// <param name="numRefFrames">The decode surfaces to keep at least.</param>
        /// <param name="maxDisplayDelay">How many pictures the parser may hold back before showing them.</param>
        void Initialize(ICudaContext cudaContext, EncodingType codec, int numRefFrames, int maxDisplayDelay);

        void ThreadInit();

        List<DecodedFrame> DecodeFrame(byte[] buffer, int dataOffset, int dataSize, long frameId, Stopwatch stopwatch, CancellationToken ct);

        List<DecodedFrame> FlushBuffers(CancellationToken ct);

        void Reset();

        /// <summary>
        /// Draws a decoded frame on a Direct3D 9Ex device.
        /// </summary>
        void Render(DecodedFrame frame, IntPtr d3dDevice);
    }
}
