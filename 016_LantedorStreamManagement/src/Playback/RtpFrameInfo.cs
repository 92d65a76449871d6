using Lantedor.Net.Streaming.Rtp;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.Video.IO.Implementations;
using System;
using System.Linq;
using Lantedor.Memory;

namespace Lantedor.StreamManagement.Playback
{
    /// <summary>
    /// Store the rtp specific information for a video frame
    /// </summary>
    public class RtpFrameInfo : IDisposable
    {
        private bool m_isDisposed;
        private RtpPacket m_packet;

        /// <summary>
        /// Gets the options of the frame
        /// </summary>
        public CommonArchiveData FrameOption
        {
            get { return (CommonArchiveData)Header[8]; }
        }

        /// <summary>
        /// Gets the size of the frame payload
        /// </summary>
        public UInt32 FrameSize
        {
            get { return BitConverter.ToUInt32(Header, 9); }
        }

        /// <summary>
        /// Gets the time of the frame
        /// </summary>
        public DateTime FrameTime
        {
            get { return ArchiveFileHelper.ConvertToDate(BitConverter.ToInt64(Header, 0)).Value; }
        }

        /// <summary>
        /// Gets the header of the frame
        /// </summary>
        public byte[] Header
        {
            get { return m_packet.Buffer.Data.Skip(m_packet.HeaderSize).Take((int)FrameHeader.HeaderSize).ToArray(); }
        }

        /// <summary>
        /// Gets the packet containing the info as well as the data of the frame
        /// </summary>
        public RtpPacket Packet
        {
            get { return m_packet; }
        }

        /// <summary>
        /// Gets the watermark data
        /// </summary>
        public byte[] WatermarkData
        {
            get
            {
                int headerSize = m_packet.HeaderSize + (int)FrameHeader.HeaderSize;
                int watermarkSize = m_packet.Buffer.DataSize - headerSize;
                if (watermarkSize > 0)
                {
                    return m_packet.Buffer.Data.Skip(headerSize).Take(watermarkSize).ToArray();
                }
                return null;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="frame">The frame</param>
        /// <param name="memoryBufferPool"></param>
        public RtpFrameInfo(IG64ArchiveFrame frame, IBufferPool memoryBufferPool)
        {
            int bufferSize = RtpPacket.FixedHeaderSizeInBytes + (int)FrameHeader.HeaderSize + (frame.WatermarkData != null ? frame.WatermarkData.DataSize : 0);
            IBuffer baseBuffer = memoryBufferPool.GetBuffer(bufferSize, nameof(RtpFrameInfo));
            var success = false;
            try
            {
                Array.Clear(baseBuffer.Data, 0, bufferSize);
                m_packet = new RtpPacket(baseBuffer,false);
                m_packet.Buffer.DataSize = bufferSize;
                m_packet.PayloadType = PayloadType.GxChunk;
                m_packet.TimeStamp = frame.RtpPackets.First().TimeStamp;
                Array.Copy(BitConverter.GetBytes(ArchiveFileHelper.ConvertToLong(frame.Header.StartTime)), 0, m_packet.Buffer.Data, m_packet.HeaderSize, 8);
                Array.Copy(BitConverter.GetBytes((Int16)(byte)frame.Header.Option), 0, m_packet.Buffer.Data, m_packet.HeaderSize + 8, 1);
                Array.Copy(BitConverter.GetBytes(frame.Header.FrameSize), 0, m_packet.Buffer.Data, m_packet.HeaderSize + 8 + 1, 4);

                if (frame.WatermarkData != null)
                {
                    int offset = m_packet.HeaderSize + (int)FrameHeader.HeaderSize;
                    Array.Copy(frame.WatermarkData.Data, 0, m_packet.Buffer.Data, offset, frame.WatermarkData.DataSize);
                }

                success = true;
            }
            finally
            {
                if (!success)
                {
                    if (m_packet != null)
                    {
                        m_packet.Release();
                    }
                    else
                    {
                        baseBuffer.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="packet">The packet</param>
        public RtpFrameInfo(RtpPacket packet)
        {
            if (packet.PayloadType != PayloadType.GxChunk)
            {
                throw new InvalidOperationException("The RTP packet is not a valid RtpFrameInfo packet");
            }
            m_packet = packet;
        }

        #region IDisposable implementation

        /// <summary>
        /// Releases all resource used by the <see cref="RtpFrameInfo"/> object.
        /// </summary>
        /// <remarks> Call <see cref="Dispose"/> when you are finished using the <see cref="RtpFrameInfo"/>. The
        /// <see cref="Dispose"/> method leaves the <see cref="RtpFrameInfo"/> in an unusable state. After
        /// calling <see cref="Dispose"/>, you must release all references to the
        /// <see cref="RtpFrameInfo"/> so the garbage collector can reclaim the memory that the
        /// <see cref="RtpFrameInfo"/> was occupying. </remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_packet != null)
                    {
                        m_packet.Release();
                        m_packet = null;
                    }
                }
                m_isDisposed = true;
            }
        }
        #endregion IDisposable implementation
    }
}
