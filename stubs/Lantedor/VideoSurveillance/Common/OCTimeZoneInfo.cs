// Stand-in for the video-surveillance framework (not available here): the time zone of a recording, as the Windows time zone
// record (biases in minutes, the change dates as SYSTEMTIME words).
namespace Lantedor.VideoSurveillance.Common
{
    public class OCTimeZoneInfo
    {
        public OCTimeZoneInfo()
        {
            StandardDate = new ushort[8];
            DaylightDate = new ushort[8];
        }

        public ulong TimezoneIndex { get; set; }

        public int Bias { get; set; }

        public int StandardBias { get; set; }

        public int DayLightBias { get; set; }

        public ushort[] StandardDate { get; set; }

        public ushort[] DaylightDate { get; set; }
    }
}
