// Stand-in for the RTSP/RTP streaming library (not available here): how an RTSP request ended: its response, or the error.
using System;

namespace Lantedor.Net.Streaming.Rtsp
{
    public sealed class RtspRequestStatus
    {
        public RtspRequestStatus(RtspResponse response, Exception error = null)
        {
            Response = response;
            Error = error;
        }

        public RtspResponse Response { get; }

        public Exception Error { get; }

        public bool IsSuccess => Error == null && Response != null && Response.StatusCode == RtspResponseStatusCodes.Ok;
    }
}
