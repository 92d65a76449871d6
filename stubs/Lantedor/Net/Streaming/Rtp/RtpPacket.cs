// Stand-in for the RTSP/RTP streaming library (not available here): an RTP packet over a buffer: the fixed
// 12-byte header (version 2, payload type, time stamp) then the payload.
using Lantedor.Memory;

namespace Lantedor.Net.Streaming.Rtp
{
    public sealed class RtpPacket
    {
        public const int FixedHeaderSizeInBytes = 12;

        /// <summary>
        /// A packet over the buffer; when <paramref name="isReceived"/>, the buffer already holds a packet, else a new
        /// header is written in it.
        /// </summary>
        public RtpPacket(IBuffer buffer, bool isReceived)
        {
            Buffer = buffer;
            if (!isReceived)
            {
                Buffer.Data[0] = 0x80;
            }
        }

        public IBuffer Buffer { get; }

        public int HeaderSize => FixedHeaderSizeInBytes + 4 * (Buffer.Data[0] & 0x0f);

        public PayloadType PayloadType
        {
            get { return (PayloadType)(Buffer.Data[1] & 0x7f); }
            set { Buffer.Data[1] = (byte)((Buffer.Data[1] & 0x80) | ((byte)value & 0x7f)); }
        }

        public uint TimeStamp
        {
            get { return ByteBufferHelpers.GetUInt32(Buffer.Data, 4); }
            set { ByteBufferHelpers.SetUInt32(Buffer.Data, 4, value); }
        }

        public void Release()
        {
            Buffer.Release();
        }
    }
}
