// Stand-in for the RTSP/RTP streaming library (not available here): the X-SecurityToken field; the token travels base64-encoded.
using System;
using System.Text;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    public class RtspHeaderSecurityToken : RtspHeaderField
    {
        public const string FieldName = "X-SecurityToken";

        public RtspHeaderSecurityToken(string token)
            : base(FieldName, Convert.ToBase64String(Encoding.UTF8.GetBytes(token ?? string.Empty)))
        {
        }

        /// <summary>
        /// The token as given (the field's value decoded).
        /// </summary>
        public string ValueDecoded => Encoding.UTF8.GetString(Convert.FromBase64String(Value));
    }
}
