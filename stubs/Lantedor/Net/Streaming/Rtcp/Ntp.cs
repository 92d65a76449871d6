// Stand-in for the RTSP/RTP streaming library (not available here): NTP timestamps (seconds since 1900-01-01 UTC and a
// 32-bit fraction).
using System;

namespace Lantedor.Net.Streaming.Rtcp
{
    public static class Ntp
    {
        private static readonly DateTime s_epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static void ToTimestamp(DateTime time, out uint msw, out uint lsw)
        {
            long ticks = time.ToUniversalTime().Ticks - s_epoch.Ticks;
            msw = (uint)(ticks / TimeSpan.TicksPerSecond);
            lsw = (uint)(((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond);
        }

        public static void ToDateTime(uint msw, uint lsw, out DateTime time)
        {
            long ticks = msw * TimeSpan.TicksPerSecond + (long)(((ulong)lsw * TimeSpan.TicksPerSecond + 0x80000000UL) >> 32);
            time = new DateTime(s_epoch.Ticks + ticks, DateTimeKind.Utc);
        }
    }
}
