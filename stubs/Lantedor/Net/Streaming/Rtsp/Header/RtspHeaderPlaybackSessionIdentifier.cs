// Stand-in for the RTSP/RTP streaming library (not available here): the X-PlaybackSessionIdentifier field.
namespace Lantedor.Net.Streaming.Rtsp.Header
{
    public class RtspHeaderPlaybackSessionIdentifier : RtspHeaderField
    {
        public RtspHeaderPlaybackSessionIdentifier(string value)
            : base("X-PlaybackSessionIdentifier", value)
        {
        }
    }
}
