// Stand-in for the RTSP/RTP streaming library (not available here): sends interleaved (RTP over RTSP) data on a connection.
using System;

namespace Lantedor.Net.Streaming.Rtsp
{
    public interface IRtspInterleavedSender
    {
        bool IsValid { get; }

        void SendData(int identifier, byte[] data, int offset, int datasize);

        IAsyncResult BeginSendData(int identifier, byte[] data, int offset, int datasize, AsyncCallback callback, object state);

        void EndSendData(IAsyncResult asyncResult);

        void Disconnect();
    }
}
