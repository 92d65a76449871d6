using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.QuickSync
{
    public partial class NativeQuickSyncDecoder
    {
        /// <summary>
        /// An H.264 decoder on the Media SDK implementation given (MFX_IMPL_*).
        /// </summary>
        public NativeQuickSyncDecoder(int implementation, PerformanceMode performanceMode)
        {
            m_implementation = implementation;
            m_performanceMode = performanceMode;
            m_decodeSession = new DecodeSessionHandle();
            m_cachedDecodeSession = new DecodeSessionHandle();
        }

        ~NativeQuickSyncDecoder()
        {
            Dispose(false);
        }

        /// <summary>
        /// Decodes one frame of the stream; the session starts with the first call. Each frame added to
        /// decodedFrames must be given back with Recycle.
        /// </summary>
        public virtual DecodeFrameResult Decode(byte[] data, int offset, int size, long reference, List<Frame> decodedFrames, Stopwatch stopwatch, CancellationToken ct)
        {
            if (m_decodeSession.op_LogicalNot())
            {
                var session = new DecodeSession(m_implementation, m_performanceMode, GlobalLogManager.GetClassLogger(typeof(DecodeSession)));
                m_decodeSession.reset(session);
            }
            DecodeSession decodeSession = m_decodeSession.op_MemberSelection();
            decodeSession.AppendData(data, offset, size, reference);
            return decodeSession.InternalDecode(size, decodedFrames, stopwatch, ct);
        }

        /// <summary>
        /// Frees the native blocks the decoder itself holds (its sessions free their own).
        /// </summary>
        private unsafe void DisposeNativeResources()
        {
            if (m_bitStream != null)
            {
                Module1.delete(m_bitStream->Data, m_bitStream->MaxLength);
                Module1.delete(m_bitStream, (ulong)sizeof(mfxBitstream));
                m_bitStream = null;
            }
            if (m_session != null)
            {
                Module1.delete(m_session, (ulong)sizeof(SessionContext));
                m_session = null;
            }
            if (m_decoder != null)
            {
                Module1.delete(m_decoder, (ulong)sizeof(DecoderContext));
                m_decoder = null;
            }
            if (m_params != null)
            {
                Module1.delete(m_params, (ulong)sizeof(ParamsBlock));
                m_params = null;
            }
            if (m_allocator != null)
            {
                Module1.delete(m_allocator, (ulong)sizeof(AllocatorContext));
                m_allocator = null;
            }
        }
    }
}
