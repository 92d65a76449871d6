using System;
using System.Runtime.InteropServices;
using Lantedor.Memory;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// Immutable container for encoded video data.
    /// </summary>
    public sealed class EncodedFrame : IDisposable
    {
        private readonly IBuffer m_buffer;
        private readonly bool m_isKeyframe;
        private readonly UInt32 m_naluCount;

        /// <summary>
        /// Delegated Constructor.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="isKeyframe"></param>
        /// <param name="naluCount"></param>
        public EncodedFrame(IBuffer buffer, [MarshalAs(UnmanagedType.U1)] bool isKeyframe, UInt32 naluCount)
        {
            Guard.ArgumentNotNull(buffer, "buffer");

            m_buffer = buffer;
            m_isKeyframe = isKeyframe;
            m_naluCount = naluCount;
        }

        /// <summary>
        /// Gets the video encoded data.
        /// </summary>
        public IBuffer Buffer { get { return m_buffer; } }

        /// <summary>
        /// Indicates if the encoded data is a keyframe that can be
        /// independently decoded.
        /// </summary>
        public bool IsKeyframe { [return: MarshalAs(UnmanagedType.U1)] get { return m_isKeyframe; } }

        /// <summary>
        /// Gets the number of frames or units contained in the encoded buffer.
        /// </summary>
        public UInt32 NaluCount { get { return m_naluCount; } }

        /// <summary>
        /// Dispose - it calls --ref count of SharedBuffer - take care of the details
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                // Gives up this frame's reference on the shared buffer; the buffer must not be
                // used after Dispose.
                m_buffer.Release();
            }
        }
    }
}
