// Stand-in for the RTSP/RTP streaming library (not available here): a message received on an RTSP connection.
using System;

namespace Lantedor.Net.Streaming.Rtsp
{
    public class RtspMessageReceivedEventArgs : EventArgs
    {
        public RtspMessageReceivedEventArgs(RtspMessage message)
        {
            Message = message;
        }

        public RtspMessage Message { get; }
    }
}
