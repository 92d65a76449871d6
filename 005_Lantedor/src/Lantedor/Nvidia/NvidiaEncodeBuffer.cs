/*
 * Pairs a native bitstream buffer with a manual-reset event and its owning encoder. Disposal hands
 * the buffer back to the encoder, which destroys the bitstream buffer and unregisters the event,
 * and then closes the event.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Lantedor.Nvidia
{
    public class NvidiaEncodeBuffer : IDisposable
    {
        readonly NativeNvidiaEncoder m_encoder;
        readonly unsafe void* m_hBitstreamBuffer;
        readonly ManualResetEvent m_resetEvent = new ManualResetEvent(false);

        internal unsafe NvidiaEncodeBuffer(NativeNvidiaEncoder encoder, void* bitstreamBuffer)
        {
            m_encoder = encoder;
            m_hBitstreamBuffer = bitstreamBuffer;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                NvidiaEncodeBuffer_Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void NvidiaEncodeBuffer_Dispose()
        {
            // ReleaseBuffer runs before the event is disposed because it reads the event's handle.
            // If ReleaseBuffer throws, the event stays open.
            m_encoder.ReleaseBuffer(this);
            if (m_resetEvent != null)
            {
                m_resetEvent.Dispose();
            }
        }

        internal ManualResetEvent ResetEvent
        {
            get { return m_resetEvent; }
        }
        internal unsafe void* BitstreamBuffer
        {
            get { return m_hBitstreamBuffer; }
        }
    }
}
