/*
 * Routes frame recycling and flushing to the DecodeSession held in m_decodeSession, and keeps a
 * second session in m_cachedDecodeSession. Flush with no session reports MoreDataRequested without
 * touching native code; otherwise it drains through the session's InternalDecode. Dispose frees
 * native resources, then the cached session, then the current one, each step in a finally so an
 * earlier throw doesn't skip the later ones. The finalizer path frees only the native side.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;
using Lantedor.Memory;

namespace Lantedor.QuickSync
{
    public partial class NativeQuickSyncDecoder : INativeQuickSyncDecoder
    {
        private readonly PerformanceMode m_performanceMode;
        private readonly int m_implementation;
        private readonly int m_numExternalBuffers;
        private readonly DecodeSessionHandle m_decodeSession;
        private readonly DecodeSessionHandle m_cachedDecodeSession;

#pragma warning disable 649
        unsafe mfxBitstream* m_bitStream;
        unsafe SessionContext* m_session;
        unsafe DecoderContext* m_decoder;
        unsafe ParamsBlock* m_params;
        unsafe AllocatorContext* m_allocator;
#pragma warning restore 649

        #region Public Methods

        public virtual void Recycle(Frame frame)
        {
            // If the assertion doesn't halt, an empty handle gives null and the next line throws
            // NullReferenceException.
            Module1.Assert(m_decodeSession.get() != null, "Recycled called, but the decoder is not initialized");
            m_decodeSession.op_MemberSelection().Recycle(frame);
        }

        public virtual unsafe DecodeFrameResult Flush(List<Frame> decodedFrames, CancellationToken ct)
        {
            if (m_decodeSession.op_LogicalNot())
            {
                return DecodeFrameResult.MoreDataRequested;
            }

            // Passes 0 and a fresh, unstarted stopwatch, and fills decodedFrames with whatever the
            // session still returns.
            return m_decodeSession.op_MemberSelection().InternalDecode(0, decodedFrames, new System.Diagnostics.Stopwatch(), ct);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeNativeResources();

                }
                finally
                {
                    try
                    {
                        // Disposing each handle also disposes the session it holds.
                        m_cachedDecodeSession.Dispose();
                    }
                    finally
                    {
                        m_decodeSession.Dispose();
                    }
                }
            }
            else
            {
                DisposeNativeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Public Methods
    }
}
