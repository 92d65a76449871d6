// Stand-in for the RTSP/RTP streaming library (not available here): RTSP status codes.
namespace Lantedor.Net.Streaming.Rtsp
{
    public enum RtspResponseStatusCodes
    {
        Ok = 200,
        BadRequest = 400,
        Unauthorized = 401,
        Forbidden = 403,
        NotFound = 404,
        InternalServerError = 500,
        ServiceUnavailable = 503,
    }
}
