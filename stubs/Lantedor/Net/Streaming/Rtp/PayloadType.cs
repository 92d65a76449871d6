// Stand-in for the RTSP/RTP streaming library (not available here): the RTP payload types used here.
namespace Lantedor.Net.Streaming.Rtp
{
    public enum PayloadType : byte
    {
        GxChunk = 98,
    }
}
