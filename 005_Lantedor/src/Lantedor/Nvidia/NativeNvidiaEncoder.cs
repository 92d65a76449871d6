/*
 * Holds the state of an NVIDIA encoder session: output size, a queue of pending encodes, a shared
 * buffer pool, and the VideoEncoder that issues the native calls. Encode buffers are counted, and
 * the encoder refuses to dispose while the count is nonzero. Releasing a buffer destroys its
 * bitstream buffer and unregisters its event. An encode's completion arrives through a registered
 * wait whose callback marks the work item done and queues CompleteEncoding on one static worker
 * shared by all encoders.
 */
using Lantedor.Concurrency.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Memory;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Nvidia
{
    public class NvidiaEncoderNotAvailableException : ApplicationException
    {
        public NvidiaEncoderNotAvailableException(string error)
            : base(error)
        {
        }
    }

    public partial class NativeNvidiaEncoder : IDisposable
    {
        // Created an Async Worker to avoid spawning new threads with each Async call
        private static readonly AsyncWorker s_worker = AsyncWorker.Create("NativeNvidiaEncoder", false, null, null, null, null, null);

        /// <summary>
        /// Per-encode state passed to the wait callback as its state object. It holds the wait
        /// registration, the owning encoder, the buffer, the native resource and surface handles,
        /// and the task that receives the resulting frame.
        /// </summary>
        private class EncodeInfo
        {
            // Used to avoid another duplicate check returning a Task |already completed| for the continuation to run the end of the async wait
            public bool Completed = false;
            public RegisteredWaitHandle Handle;
            public NativeNvidiaEncoder NativeEncoder;
            public NvidiaEncodeBuffer EncodeBuffer;
            public unsafe void* RegisteredResource;
            public unsafe void* InputSurface;
            public TaskCompletionSource<EncodedFrame> TCS;
        }

        readonly unsafe CUctx_st* m_cuContext;
        readonly unsafe void* m_nvEncoder;
        readonly int m_width;
        readonly int m_height;
        bool m_isDisposed;
        int m_EncodeIdx;
        int m_nEncodeBufferCount;

        readonly ILogger m_logger;

        readonly object m_lock;
        readonly ConcurrentQueue<EncodeInfo> m_workQueue;

        readonly ISharedBufferPool m_bufferpool;

        readonly VideoEncoder m_videoEncoder;

        public int Width
        {
            get { return m_width; }
        }

        public int Height
        {
            get { return m_height; }
        }

        /// <summary>
        /// Only records the arguments and creates the lock, queue and logger. No native calls are
        /// made here.
        /// </summary>
        public unsafe NativeNvidiaEncoder(string friendlyName, ISharedBufferPool bufferpool, CUctx_st* cuContext, VideoEncoder videoEncoder, int outputWidth, int outputHeight)
        {
            m_cuContext = cuContext;
            m_width = outputWidth;
            m_height = outputHeight;
            m_isDisposed = false;
            m_EncodeIdx = 0;
            m_nEncodeBufferCount = 0;

            m_lock = new object();
            m_workQueue = new ConcurrentQueue<EncodeInfo>();

            m_bufferpool = bufferpool;

            m_videoEncoder = videoEncoder;

            m_logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);
            if (m_logger.IsDebugEnabled)
            {
                m_logger.TraceDebug(String.Format("Creating Nvidia VideoEncoder with codec=H264, width={0}, height={1}", outputWidth, outputHeight));
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                NativeNvidiaEncoder_Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void NativeNvidiaEncoder_Dispose()
        {
            if (!m_isDisposed)
            {
                // Throws while any encode buffer is outstanding, so each NvidiaEncodeBuffer must
                // be disposed first. m_isDisposed is set only after this check, so the failed call
                // can be repeated.
                if (m_nEncodeBufferCount != 0)
                {
                    throw new System.Exception("Cannot dispose NativeNvidiaEncoder before disposing all its encode buffers");
                }

                m_isDisposed = true;

                if (m_videoEncoder != null) m_videoEncoder.Dispose();

                if (m_logger.IsDebugEnabled)
                {
                    m_logger.TraceDebug("Dispose completed");
                }
                if (m_logger != null) m_logger.Dispose();
            }
        }

        internal unsafe void ReleaseBuffer(NvidiaEncodeBuffer encodeBuffer)
        {
            if (m_isDisposed)
            {
                throw new ObjectDisposedException("NativeNvidiaEncoder was disposed before its encode buffer");
            }
            // Both native calls run before either result is checked, so the unregister is still
            // attempted when the destroy fails. The count is decremented even if both calls fail.
            --m_nEncodeBufferCount;

            // The event's raw OS handle is what NvEncUnregisterAsyncEvent receives.
            var eventHandle = (void*)(encodeBuffer.ResetEvent.SafeWaitHandle.DangerousGetHandle());
            // Calls to native Nvidia methods
            var destroyResult = m_videoEncoder.NvEncDestroyBitstreamBuffer(encodeBuffer.BitstreamBuffer);
            // Calls to native Nvidia methods
            var unregisterResult = m_videoEncoder.NvEncUnregisterAsyncEvent(eventHandle);
            if (destroyResult != _NVENCSTATUS.NV_ENC_SUCCESS)
            {
                throw new System.Exception(string.Format("NvEncDestroyBitstreamBuffer failed with code {0}", (int)destroyResult));
            }
            if (unregisterResult != _NVENCSTATUS.NV_ENC_SUCCESS)
            {
                throw new System.Exception(string.Format("NvEncUnregisterAsyncEvent failed with code {0}", (int)unregisterResult));
            }
        }

        // End the encode task using a worker thread that blocks for next instruction instead of spawning a new thread for each occurence
        private static void EncodingDone(object state, [MarshalAs(UnmanagedType.U1)] bool timedOut)
        {
            EncodeInfo encInfo = (EncodeInfo)state;
            // Unregistering first stops further callbacks for this wait. Completed is then set
            // before CompleteEncoding is queued on the shared worker, so the thread-pool wait
            // thread is not held.
            encInfo.Handle.Unregister(null);
            encInfo.Completed = true;
            s_worker.ExecuteAsync(new Action(encInfo.NativeEncoder.CompleteEncoding));
        }
    }
}
