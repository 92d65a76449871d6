// Stand-in for the RTSP/RTP streaming library (not available here): an RTSP client. Only the in-process media router
// (stubs/Lantedor/MediaRouter) answers: GET_PARAMETER to another address ends with a status that holds the connection error.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Lantedor.MediaRouter;
using Lantedor.Net.Streaming.Rtsp.Header;

namespace Lantedor.Net.Streaming.Rtsp.Client
{
    public sealed class RtspClient : IDisposable
    {
        public RtspClient(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ServerCertificate { get; set; }

        public string ClientCertificate { get; set; }

        public bool IsConnected { get; private set; }

        public IAsyncResult BeginGetParam(RtspUrl url, string session, string contentType, string body, IEnumerable<RtspHeaderField> headers, AsyncCallback callback, object state)
        {
            var ar = new AsyncResult(callback, state);
            ar.Complete(InProcessMediaRouter.Serves(url) ? new RtspRequestStatus(InProcessMediaRouter.GetParameter(headers)) : new RtspRequestStatus(null, new SocketException((int)SocketError.HostUnreachable)), true);
            return ar;
        }

        public RtspRequestStatus EndGetParam(IAsyncResult asyncResult)
        {
            var ar = (AsyncResult)asyncResult;
            ar.EndInvoke();
            return (RtspRequestStatus)ar.Result;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
