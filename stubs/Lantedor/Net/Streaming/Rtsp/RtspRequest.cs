// Stand-in for the RTSP/RTP streaming library (not available here): an RTSP request.
using System;
using Lantedor.Net.Streaming.Rtsp.Message;

namespace Lantedor.Net.Streaming.Rtsp
{
    public class RtspRequest : RtspMessage
    {
        public RtspRequest(string method, Uri url)
        {
            Method = method;
            Url = url;
        }

        public string Method { get; }

        public Uri Url { get; }

        /// <summary>
        /// The security token the request was granted with, once validated.
        /// </summary>
        public RtspMessageSecurityInformation SecurityInformation { get; set; }

        public override string ToString()
        {
            return Method + " " + Url + " RTSP/1.0\r\n" + base.ToString();
        }
    }
}
