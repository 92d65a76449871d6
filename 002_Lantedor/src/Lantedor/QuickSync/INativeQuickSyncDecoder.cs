using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Lantedor.QuickSync
{
    /// <summary>
    /// An H.264 decoder on Intel QuickSync.
    /// </summary>
    public interface INativeQuickSyncDecoder : IDisposable
    {
        /// <summary>
        /// Decodes a frame of the stream; the decoded frames are added to decodedFrames and must each be recycled.
        /// </summary>
        DecodeFrameResult Decode(byte[] data, int offset, int size, long reference, List<Frame> decodedFrames, Stopwatch stopwatch, CancellationToken ct);

        DecodeFrameResult Flush(List<Frame> decodedFrames, CancellationToken ct);

        void Recycle(Frame frame);
    }
}
