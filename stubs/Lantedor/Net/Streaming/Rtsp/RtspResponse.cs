// Stand-in for the RTSP/RTP streaming library (not available here): an RTSP response.
namespace Lantedor.Net.Streaming.Rtsp
{
    public class RtspResponse : RtspMessage
    {
        public RtspResponse(RtspResponseStatusCodes statusCode)
        {
            StatusCode = statusCode;
        }

        public RtspResponseStatusCodes StatusCode { get; }

        public override string ToString()
        {
            return "RTSP/1.0 " + (int)StatusCode + " " + StatusCode + "\r\n" + base.ToString();
        }
    }
}
