// Stand-in for the RTSP/RTP streaming library (not available here): the X-SecurityTokenValidity field (UTC, round-trip format).
using System;
using System.Globalization;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    public class RtspHeaderSecurityTokenValidity : RtspHeaderField
    {
        public RtspHeaderSecurityTokenValidity(DateTime validUntil)
            : base("X-SecurityTokenValidity", validUntil.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture))
        {
        }

        public DateTime ValidUntil => DateTime.Parse(Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }
}
