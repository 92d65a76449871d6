// Stand-in for the RTSP/RTP streaming library (not available here): drops a connection giving a reason code (an
// enumeration of the caller's), named in the drop.
using System;

using Lantedor.Net.Streaming.Rtsp.Server;

namespace Lantedor.Net.Streaming.Rtsp
{
    public static class RtspServerCallbackExtensions
    {
        public static void DropConnection<TReason>(this IRtspServerCallback callback, RtspMessageReceivedEventArgs rtspargs, TReason reason)
            where TReason : struct, Enum
        {
            callback.DropConnection(rtspargs, reason.ToString());
        }
    }
}
