/*
 * Keeps track of which decode surfaces are free. Each decoded Frame carries a surface index, and
 * Recycle puts that index back into a shared free-index queue. Reset only checks that the queue
 * again holds as many indices as surfaces were allocated. Dispose frees the native resources
 * first, then the memory-pressure, free-index, logger and response handles, each in its own
 * finally so a throw from one still lets the rest run; a finalizer call frees only the native
 * side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Lantedor.Media.Common;
using Lantedor.Diagnostics.Logging;
using msclr;

namespace Lantedor.QuickSync
{
    partial class DecodeSession : IDisposable
    {
#pragma warning disable 649
        unsafe mfxBitstream* m_bitStream;
        unsafe SessionContext* m_session;
        unsafe DecoderContext* m_decoder;
        unsafe ParamsBlock* m_params;
        unsafe AllocatorContext* m_allocator;
        private readonly FrameAllocResponseHandle m_response;
        unsafe mfxFrameSurface1* m_decodeSurfaces;
#pragma warning restore 649        
        /// <summary>
        /// Expected size of the free-index queue once every frame has come back; Reset compares the
        /// queue count against it.
        /// </summary>
        int m_numDecodeSurfaces;

        private readonly LoggerHandle m_logger;
        private readonly Queue<byte[]> m_recycledBuffers;
        private readonly BlockingQueueHandle m_freeFrameIndices;
        private readonly MemoryPressureHandle m_memoryPressure;
        private readonly PerformanceMode m_performanceMode;
        private bool m_disposed;

        public void Reset()
        {
            // Reset neither throws nor clears anything: with 8 surfaces and only 6 indices
            // returned, the assert fires and the error line logs 6 and 8.
            m_logger.GetLogger().Assert(m_freeFrameIndices.op_MemberSelection().Count == m_numDecodeSurfaces, "QuickSync decoder reset but not all frames were recycled");
            if (m_freeFrameIndices.op_MemberSelection().Count != m_numDecodeSurfaces)
            {
                m_logger.GetLogger().TraceError("Number of freed frames is {0}. Number of allocated surfaces is {1}.", m_freeFrameIndices.op_MemberSelection().Count, m_numDecodeSurfaces);
            }
        }

        public void Recycle(Frame frame)
        {
            // The caller must recycle each frame once, after it has finished with it, because
            // adding the index back is what makes that surface free again.
            m_freeFrameIndices.op_MemberSelection().Add(frame.SurfaceIndex);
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
                        m_memoryPressure.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            m_freeFrameIndices.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                m_logger.Dispose();
                            }
                            finally
                            {
                                m_response.Dispose();
                            }
                        }
                    }
                }
            }
            else
            {
                // When not disposing, the managed handles may already have been finalized, so only
                // native resources are touched.
                DisposeNativeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
