// Stand-in for the RTSP/RTP streaming library (not available here): an RTSP ANNOUNCE request.
using System;

namespace Lantedor.Net.Streaming.Rtsp.Message.Requests
{
    public class RtspAnnounceRequest : RtspRequest
    {
        public RtspAnnounceRequest(Uri url)
            : base("ANNOUNCE", url)
        {
        }
    }
}
