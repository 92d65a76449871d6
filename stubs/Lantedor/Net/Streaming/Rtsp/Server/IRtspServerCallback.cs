// Stand-in for the RTSP/RTP streaming library (not available here): the server side of an RTSP connection, through
// which a request is answered or the connection dropped.
using System;
using Lantedor.Net.Streaming.Rtsp.Message.Requests;

namespace Lantedor.Net.Streaming.Rtsp.Server
{
    public interface IRtspServerCallback
    {
        IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response, bool compressBody, AsyncCallback callback, object state);

        IAsyncResult BeginSendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response, AsyncCallback callback, object state);

        void EndSendResponse(RtspMessageReceivedEventArgs rtspargs, IAsyncResult asyncResult);

        IAsyncResult BeginSendAnnounce(RtspMessageReceivedEventArgs rtspargs, RtspAnnounceRequest announceRequest, AsyncCallback callback, object state);

        void EndSendAnnounce(RtspMessageReceivedEventArgs rtspargs, IAsyncResult asyncResult);

        void SendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponse response);

        void SendResponse(RtspMessageReceivedEventArgs rtspargs, RtspResponseStatusCodes status);

        void SendErrorResponse(RtspMessageReceivedEventArgs rtspargs, Exception exception);

        void DropConnection(RtspMessageReceivedEventArgs rtspargs);

        void DropConnection(RtspMessageReceivedEventArgs rtspargs, string reason);
    }
}
