// Stand-in for the RTSP/RTP streaming library (not available here): an RTCP APP packet: a 4-character name, a 5-bit
// subtype, the sender's SSRC and the application data.
namespace Lantedor.Net.Streaming.Rtcp
{
    public class ApplicationDefined
    {
        public string Name { get; set; }

        public byte SubType { get; set; }

        public uint SSRC { get; set; }

        public byte[] Data { get; set; }
    }
}
