// Stand-in for the media library (not available here): one frame read from an archive file: its header, its RTP
// packets and its watermark.
using System.Collections.Generic;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Rtp;

namespace Lantedor.Video.IO
{
    public interface IG64ArchiveFrame
    {
        ArchiveFrameHeader Header { get; }

        IList<RtpPacket> RtpPackets { get; }

        /// <summary>
        /// The watermark of the frame, or null.
        /// </summary>
        IBuffer WatermarkData { get; }
    }
}
