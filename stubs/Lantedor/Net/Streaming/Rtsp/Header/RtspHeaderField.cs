// Stand-in for the RTSP/RTP streaming library (not available here): one RTSP header field.
namespace Lantedor.Net.Streaming.Rtsp.Header
{
    public class RtspHeaderField
    {
        public RtspHeaderField(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; protected set; }

        public override string ToString()
        {
            return Name + ": " + Value;
        }
    }
}
