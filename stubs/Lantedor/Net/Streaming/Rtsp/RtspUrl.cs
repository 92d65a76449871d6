// Stand-in for the RTSP/RTP streaming library (not available here): an rtsp:// (or rtsps://) URL.
using System;

namespace Lantedor.Net.Streaming.Rtsp
{
    public sealed class RtspUrl
    {
        private RtspUrl(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }

        /// <summary>
        /// Throws FormatException when the text is not an rtsp or rtsps URL.
        /// </summary>
        public static RtspUrl Parse(string url)
        {
            var uri = new Uri(url);
            if (uri.Scheme != "rtsp" && uri.Scheme != "rtsps")
            {
                throw new FormatException("Not an RTSP URL: " + url);
            }
            return new RtspUrl(uri);
        }

        public override string ToString()
        {
            return Uri.ToString();
        }
    }
}
