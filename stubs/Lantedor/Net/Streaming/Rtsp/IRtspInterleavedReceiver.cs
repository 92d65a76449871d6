// Stand-in for the RTSP/RTP streaming library (not available here): receives interleaved (RTP over RTSP) data of one channel.
namespace Lantedor.Net.Streaming.Rtsp
{
    public interface IRtspInterleavedReceiver
    {
        void OnDataReceived(int identifier, byte[] data, int offset, int datasize);
    }
}
