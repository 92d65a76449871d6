// Stand-in for the RTSP/RTP streaming library (not available here): checks the security token of RTSP requests.
namespace Lantedor.Net.Streaming.Rtsp.Server
{
    public interface IRtspSecurityTokenValidator
    {
        RtspSecurityTokenValidationResult ValidateSecurityToken(RtspRequest request);
    }
}
