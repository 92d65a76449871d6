// Stand-in for the RTSP/RTP streaming library (not available here): an RTCP profile-specific extension: a type
// identifier and its data.
namespace Lantedor.Net.Streaming.Rtcp
{
    public abstract class ProfileSpecificExtension
    {
        protected abstract ushort UniqueTypeIdentifier { get; }

        public ushort Type { get; set; }

        public byte[] Data { get; set; }
    }
}
