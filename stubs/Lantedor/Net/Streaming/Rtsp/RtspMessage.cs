// Stand-in for the RTSP/RTP streaming library (not available here): an RTSP message: its header fields, where it came from,
// and the client certificate of its connection (base64).
using System.Net;
using Lantedor.Net.Streaming.Rtsp.Header;

namespace Lantedor.Net.Streaming.Rtsp
{
    public abstract class RtspMessage
    {
        protected RtspMessage()
        {
            Header = new RtspHeader();
        }

        public RtspHeader Header { get; }

        public string ClientCertificate { get; set; }

        public IPEndPoint ReceivedFrom { get; set; }

        /// <summary>
        /// The text that tags the log lines about this message; null when none was given.
        /// </summary>
        public string DebugContext { get; set; }

        public string GetDebugContext()
        {
            return DebugContext;
        }

        public override string ToString()
        {
            return Header.ToString();
        }
    }
}
