// Stand-in for the RTSP/RTP streaming library (not available here): the RTSP protocol version this side speaks.
using System;

namespace Lantedor.Net.Streaming.Rtsp
{
    public static class RtspConnection
    {
        public static readonly Version CurrentRtspVersion = new Version(5, 5);
    }
}
