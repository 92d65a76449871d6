// Stand-in for the RTSP/RTP streaming library (not available here): where interleaved receivers register by channel.
namespace Lantedor.Net.Streaming.Rtsp
{
    public interface IRtspInterleavedRegistration
    {
        void RegisterInterleavedCallback(int identifier, IRtspInterleavedReceiver receiver);

        void UnregisterInterleavedCallback(int identifier, IRtspInterleavedReceiver receiver);
    }
}
