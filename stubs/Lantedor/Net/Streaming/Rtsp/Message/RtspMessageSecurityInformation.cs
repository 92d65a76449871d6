// Stand-in for the RTSP/RTP streaming library (not available here): the security token a request was granted with.
using System;

namespace Lantedor.Net.Streaming.Rtsp.Message
{
    public sealed class RtspMessageSecurityInformation
    {
        public RtspMessageSecurityInformation(string securityToken, DateTime validTo)
        {
            SecurityToken = securityToken;
            ValidTo = validTo;
        }

        public string SecurityToken { get; }

        public DateTime ValidTo { get; }
    }
}
