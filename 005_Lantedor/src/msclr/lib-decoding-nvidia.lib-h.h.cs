/*
 * Wraps NVIDIA video decoding for managed callers. NativeNvidiaDecoder is the public entry point
 * and forwards decode, flush and reset calls to a VideoParser, which owns a CuvidParser around the
 * native cuvid parser and a VideoDecoder, each through a small owning holder. The holders behave
 * like single-owner pointers: reset disposes the old target, Assign moves ownership out of another
 * holder, and release hands the target back without disposing it. Disposal runs down this chain,
 * and each class releases what it owns inside nested try/finally blocks so later resources are
 * still released when an earlier step throws. Decoded pictures come back as DecodedFrame objects,
 * which the caller disposes to dispose their CUDA frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;
using Lantedor.Nvidia;
using msclr;

/// <summary>Owns a native parser handle and releases it when reset or disposed.</summary>
internal unsafe class NativePointer : IDisposable
{
    /// <summary>
    /// Null when nothing is owned; any non-null value is freed by reset, Dispose or the finalizer.
    /// </summary>
    private ParserHandle* m_native_ptr;

    public NativePointer()
    {
        m_native_ptr = null;
    }

    /// <summary>
    /// Unlike the managed holders below, the finalizer path still frees the native handle, because
    /// both OnDispose and OnFinalize call reset(null).
    /// </summary>
    ~NativePointer()
    {
        Dispose(false);
    }

    private void OnDispose()
    {
        reset(null);
    }

    private void OnFinalize()
    {
        reset(null);
    }

    public void reset()
    {
        reset(null);
    }

    /// <summary>
    /// Frees the current handle with FreeParserHandle and then delete before storing the new one,
    /// so the holder owns at most one handle at a time; after reset(null) a further reset finds
    /// null and frees nothing.
    /// </summary>
    public void reset(ParserHandle* ptr)
    {
        ParserHandle* current = m_native_ptr;
        if (current != null)
        {
            Module1.FreeParserHandle(current);
            Module1.delete(current, 8ul);
        }
        m_native_ptr = ptr;
    }

    /// <summary>
    /// Takes ownership of ptr, releasing whatever was held, and returns this so the call reads like
    /// an assignment.
    /// </summary>
    public NativePointer Assign(ParserHandle* ptr)
    {
        reset(ptr);
        return this;
    }

    public ParserHandle* get()
    {
        return m_native_ptr;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            OnDispose();
        }
        else
        {
            OnFinalize();
        }
    }

    /// <summary>
    /// Suppressing finalization after the explicit release keeps the finalizer from running reset
    /// as well.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace msclr
{
    /// <summary>Owns a logger and disposes it when reset or disposed.</summary>
    internal class LoggerHandle : IDisposable
    {
        /// <summary>
        /// Owned logger; it is disposed when replaced through reset or when this holder is
        /// disposed.
        /// </summary>
        private ILogger m_handle;

        public LoggerHandle(ILogger _ptr)
        {
            m_handle = _ptr;
        }

        public LoggerHandle()
        {
            m_handle = null;
        }

        private void DisposeHandle()
        {
            ILogger handle = m_handle;
            if (handle != null)
            {
                handle.Dispose();
            }
        }

        private bool valid()
        {
            return m_handle != null;
        }

        /// <summary>
        /// There is no finalizer, so the logger is disposed only through an explicit Dispose or a
        /// replacing reset.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeHandle();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Moves the logger out of _right; clearing _right first means its own later Dispose finds
        /// null and cannot dispose the moved logger. Self-assignment also holds: the field is
        /// cleared, reset then sees a null current and stores the logger back without disposing it.
        /// </summary>
        public LoggerHandle Assign(LoggerHandle _right)
        {
            ILogger handle = _right.m_handle;
            _right.m_handle = null;
            reset(handle);
            return this;
        }

        public ILogger get()
        {
            return m_handle;
        }

        public ILogger Target()
        {
            return m_handle;
        }

        /// <summary>
        /// The reference check stops reset(x) with the logger already held from disposing the
        /// object it is about to keep; any other value disposes the old logger first.
        /// </summary>
        public void reset(ILogger _new_ptr)
        {
            ILogger current = m_handle;
            if (!ReferenceEquals(current, _new_ptr))
            {
                if (current != null)
                {
                    current.Dispose();
                }
                m_handle = _new_ptr;
            }
        }

        /// <summary>
        /// Gives up ownership without disposing; the caller becomes responsible for the returned
        /// logger.
        /// </summary>
        public ILogger release()
        {
            ILogger handle = m_handle;
            m_handle = null;
            return handle;
        }
    }

    /// <summary>Owns a CUVID parser and disposes it when reset or disposed.</summary>
    internal class CuvidParserHandle : IDisposable
    {
        /// <summary>
        /// VideoParser resets this holder to null to drop and dispose the current parser.
        /// </summary>
        private CuvidParser m_handle;

        public CuvidParserHandle()
        {
            m_handle = null;
        }

        private void DisposeHandle()
        {
            CuvidParser handle = m_handle;
            if (handle != null)
            {
                handle.Dispose();
            }
        }

        private bool valid()
        {
            return m_handle != null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeHandle();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public CuvidParser get()
        {
            return m_handle;
        }

        public CuvidParser Target()
        {
            return m_handle;
        }

        public void reset()
        {
            reset(null);
        }

        /// <summary>
        /// Same rule as the logger holder: passing the held parser does nothing, while any other
        /// value disposes the old parser, which destroys its native cuvid parser.
        /// </summary>
        public void reset(CuvidParser _new_ptr)
        {
            CuvidParser current = m_handle;
            if (!ReferenceEquals(current, _new_ptr))
            {
                if (current != null)
                {
                    current.Dispose();
                }
                m_handle = _new_ptr;
            }
        }
    }

    /// <summary>Owns a video decoder and disposes it when reset or disposed.</summary>
    internal class VideoDecoderHandle : IDisposable
    {
        private VideoDecoder m_handle;

        public VideoDecoderHandle(VideoDecoder _ptr)
        {
            m_handle = _ptr;
        }

        public VideoDecoderHandle()
        {
            m_handle = null;
        }

        private void DisposeHandle()
        {
            VideoDecoder handle = m_handle;
            if (handle != null)
            {
                handle.Dispose();
            }
        }

        private bool valid()
        {
            return m_handle != null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeHandle();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Same ownership move as LoggerHandle.Assign: _right is emptied before reset, so only this
        /// holder disposes the decoder.
        /// </summary>
        public VideoDecoderHandle Assign(VideoDecoderHandle _right)
        {
            VideoDecoder handle = _right.m_handle;
            _right.m_handle = null;
            reset(handle);
            return this;
        }

        public VideoDecoder get()
        {
            return m_handle;
        }

        public VideoDecoder Target()
        {
            return m_handle;
        }

        public void reset(VideoDecoder _new_ptr)
        {
            VideoDecoder current = m_handle;
            if (!ReferenceEquals(current, _new_ptr))
            {
                if (current != null)
                {
                    current.Dispose();
                }
                m_handle = _new_ptr;
            }
        }

        /// <summary>
        /// Returns the decoder without disposing it and leaves this holder empty, so its Dispose no
        /// longer touches that decoder.
        /// </summary>
        public VideoDecoder release()
        {
            VideoDecoder handle = m_handle;
            m_handle = null;
            return handle;
        }
    }

    namespace interop
    {
        internal class ContextNode : context_node_base
        {
            public ContextNode()
            {
            }

            public static bool _Needs_Context = false;
        }
    }
}

namespace Lantedor.Nvidia
{
    internal partial class CuvidParser : IDisposable
    {
        /// <summary>Delegate handler.</summary>
        public readonly SequenceCallbackHandler __sequenceCallbackHandler;

        /// <summary>Delegate handler.</summary>
        public readonly DecodePictureCallbackHandler __decodePictureCallbackHandler;

        /// <summary>Delegate handler.</summary>
        public readonly DisplayPictureCallbackHandler __displayPictureCallbackHandler;

        /// <summary>Is true when the instance is being disposed.</summary>
        private bool m_isDisposed;

        /// <summary>Pointer to this object.</summary>
        private readonly NativePointer m_self;

        /// <summary>
        /// Native parser handle passed to every cuvidParseVideoData call and destroyed once by
        /// Cleanup(true).
        /// </summary>
        private unsafe void* m_cuVideoParser;

        /// <summary>Logger.</summary>
        private readonly LoggerHandle m_logger;

        /// <summary>
        /// Finalization only logs a leak warning; the native parser is destroyed only on the
        /// Dispose path.
        /// </summary>
        ~CuvidParser()
        {
            Dispose(false);
        }

        private void OnDispose()
        {
            Cleanup(true);
        }

        private void OnFinalize()
        {
            Cleanup(false);
        }

        /// <summary>
        /// Hands one bitstream packet to the native parser; any callbacks the parser was created
        /// with run during this call, and a failing status is turned into an exception by
        /// ThrowOnCudaError.
        /// </summary>
        public unsafe void ParseVideoData(_CUVIDSOURCEDATAPACKET* dataPacket)
        {
            if (m_isDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            Module1.ThrowOnCudaError(Module1.cuvidParseVideoData(m_cuVideoParser, dataPacket));
        }

        /// <summary>
        /// m_isDisposed is set before the destroy call, so even if cuvidDestroyVideoParser fails, a
        /// second Dispose throws ObjectDisposedException instead of destroying the handle again.
        /// </summary>
        private unsafe void Cleanup(bool disposing)
        {
            if (m_isDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (disposing)
            {
                m_isDisposed = true;
                Module1.ThrowOnCudaError(Module1.cuvidDestroyVideoParser(m_cuVideoParser));
            }
            else
            {
                LoggerExtensions.TraceWarning(m_logger.get(), "Instance of VideoParser was finalized, unmanaged resource leak");
            }
        }

        /// <summary>
        /// Nested finally blocks fix the order: the native parser is destroyed first, then the
        /// logger is disposed, then m_self frees the parser handle; each later step still runs when
        /// an earlier one throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    OnDispose();
                }
                finally
                {
                    try
                    {
                        m_logger.Dispose();
                    }
                    finally
                    {
                        m_self.Dispose();
                    }
                }
            }
            else
            {
                OnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// One decoded picture handed to the caller, together with its timestamp, cropping, aspect
    /// ratio and generation.
    /// </summary>
    public class DecodedFrame : IDisposable
    {
        public readonly INativeCudaFrame Frame;

        public long Timestamp;

        public readonly CropDimension Cropping;

        public int ImageAspectRatioNumerator;

        public int ImageAspectRatioDenominator;

        public int Generation;

        public DecodedFrame(INativeCudaFrame cudaFrame, long timestamp, CropDimension cropping, int generation, 
            int aspectRatioNum, int aspectRatioDenom)
        {
            Timestamp = timestamp;
            ImageAspectRatioNumerator = aspectRatioNum;
            ImageAspectRatioDenominator = aspectRatioDenom;
            Generation = generation;
            Frame = cudaFrame;
            Cropping = cropping;
        }

        private void DisposeFrame()
        {
            if (Frame != null)
            {
                Frame.Dispose();
            }
        }

        /// <summary>
        /// There is no finalizer, so the CUDA frame is disposed only when the caller disposes this
        /// object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeFrame();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal partial class VideoParser : IDisposable
    {
        private readonly ICudaContext m_cudaContext;
        private CancellationToken m_cancellationToken;
        private Stopwatch m_stopwatch;
        private List<DecodedFrame> m_decodedFrames;
        private int m_generation;
        private readonly int m_numRefFrames;
        private int m_codedWidth;
        private int m_codedHeight;
        private int m_aspectRatioNumerator;
        private int m_aspectRatioDenominator;
        /// <summary>
        /// IsInSteadyState compares this count with the configured steady-state count to decide
        /// whether out-of-memory errors are retried.
        /// </summary>
        private int m_decodedFrameCount;
        private bool m_isDisposed;
        private CropDimension m_cropping;
        private readonly cudaVideoCodec_enum m_codec;
        private readonly INativeCudaFramePool m_cudaFramePool;
        /// <summary>
        /// Emptied by Reset and Cleanup, which disposes the current CuvidParser and its native
        /// parser.
        /// </summary>
        private readonly CuvidParserHandle m_cuvidParser;
        private readonly VideoDecoderHandle m_videoDecoder;
        private readonly LoggerHandle m_logger;
        private object m_lock;

        ~VideoParser()
        {
            Dispose(false);
        }

        private void OnDispose()
        {
            Cleanup(true);
        }

        private void OnFinalize()
        {
            Cleanup(false);
        }

        /// <summary>
        /// Throws once disposed; otherwise reset(null) disposes the held CuvidParser, destroying
        /// its native parser, and leaves the holder empty.
        /// </summary>
        public void Reset()
        {
            ThrowIfDisposed();
            m_cuvidParser.reset(null);
        }

        public int Generation
        {
            get { return m_generation; }
        }

        /// <summary>
        /// The disposing path marks the object disposed first, so a later Reset fails fast, and
        /// then releases the parser and the frame pool; the finalizer path only writes a leak
        /// warning.
        /// </summary>
        private void Cleanup(bool disposing)
        {
            if (disposing)
            {
                m_isDisposed = true;
                m_cuvidParser.reset(null);
                if (m_cudaFramePool != null)
                {
                    m_cudaFramePool.Dispose();
                }
            }
            else
            {
                LoggerExtensions.TraceWarning(m_logger.get(), "Instance of VideoParser was finalized, unmanaged resource leak");
            }
        }

        private void ThrowIfDisposed()
        {
            if (m_isDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Only five codecs get short names; any other value n yields "Unknown decoder: n" built
        /// from its integer value.
        /// </summary>
        private string CudaVideoCodecToString(cudaVideoCodec_enum cudaVideoCodec)
        {
            switch (cudaVideoCodec)
            {
                case cudaVideoCodec_enum.cudaVideoCodec_MPEG2:
                    return "Mpeg2";
                case cudaVideoCodec_enum.cudaVideoCodec_MPEG4:
                    return "Mpeg4";
                case cudaVideoCodec_enum.cudaVideoCodec_H264:
                    return "H264";
                case cudaVideoCodec_enum.cudaVideoCodec_JPEG:
                    return "Mjpeg";
                case cudaVideoCodec_enum.cudaVideoCodec_HEVC:
                    return "HEVC";
            }
            return string.Format("Unknown decoder: {0}", (int)cudaVideoCodec);
        }

        /// <summary>
        /// Strictly greater: with a configured count of 10, the parser is in steady state only from
        /// the 11th decoded frame on.
        /// </summary>
        private bool IsInSteadyState()
        {
            return m_decodedFrameCount > VideoFeaturesConfigurationSection.Default.NvidiaSteadyStateDecodedFrameCount;
        }

        /// <summary>
        /// Asks the pool for a frame at the coded width and height, retrying out-of-memory failures
        /// only in steady state and at most NvidiaOutOfMemoryThreshold times, with a configured
        /// sleep between tries.
        /// </summary>
        private INativeCudaFrame GetCudaFrame()
        {
            int outOfMemoryThreshold = VideoFeaturesConfigurationSection.Default.NvidiaOutOfMemoryThreshold;
            int attempts = 0;
            while (true)
            {
                try
                {
                    return m_cudaFramePool.GetNativeCudaFrame(new Resolution(m_codedWidth, m_codedHeight));
                }
                catch (OutOfGpuMemoryException ex)
                {
                    // With a threshold of 3 in steady state, failures 1 to 3 each log, sleep and
                    // retry, and the fourth pushes attempts to 4 and is rethrown; before steady
                    // state the && short-circuits, attempts is not incremented, and the first
                    // failure is rethrown.
                    if (IsInSteadyState() && ++attempts <= outOfMemoryThreshold)
                    {
                        if (m_logger.Target().IsWarningEnabled)
                        {
                            LoggerExtensions.TraceWarning(m_logger.get(), ex,
                                string.Format("\tOut of memory in getting a CudaFrame. {0}x{1} ({2}/{3})",
                                    m_codedWidth, m_codedHeight, attempts, outOfMemoryThreshold));
                        }
                        Thread.Sleep(VideoFeaturesConfigurationSection.Default.NvidiaOutOfMemorySleep);
                        continue;
                    }

                    if (m_logger.Target().IsWarningEnabled)
                    {
                        LoggerExtensions.TraceWarning(m_logger.get(), ex, "\tOut of memory in display picture callback");
                    }
                    // A bare throw keeps the original OutOfGpuMemoryException and its stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// Nested finally blocks make every release run even if an earlier one throws: Cleanup,
        /// then the logger, the video decoder and last the cuvid parser holder, which Cleanup has
        /// normally already emptied.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    OnDispose();
                }
                finally
                {
                    try
                    {
                        m_logger.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            m_videoDecoder.Dispose();
                        }
                        finally
                        {
                            m_cuvidParser.Dispose();
                        }
                    }
                }
            }
            else
            {
                OnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class NativeNvidiaDecoder : INativeNvidiaDecoder
    {
        /// <summary>CUDA context.</summary>
        private ICudaContext m_cudaContext;

        /// <summary>Contains the actual decoder functions.</summary>
        private VideoParser m_videoParser;

        /// <summary>Logger.</summary>
        private ILogger m_logger;

        /// <summary>
        /// Static, so one SimulateAccessViolation call sets the value seen by every decoder
        /// instance.
        /// </summary>
        private static int m_accessViolationCallId;

        /// <summary>
        /// The frame pool is checked before anything is created; the logger comes next, and the
        /// codec is converted to its CUDA enum and passed with the other arguments to the
        /// VideoParser, which does the decoding.
        /// </summary>
        public NativeNvidiaDecoder(string friendlyName, ICudaContext cudaContext, EncodingType codec, int numRefFrames, INativeCudaFramePool nativeCudaFramePool)
        {
            Guard.ArgumentNotNull(nativeCudaFramePool, "nativeCudaFramePool");
            
            m_logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);
            m_cudaContext = cudaContext;
            m_videoParser = new VideoParser(friendlyName, Module1.ToCudaCodec(codec), numRefFrames, cudaContext, nativeCudaFramePool);
        }

        ~NativeNvidiaDecoder()
        {
            Dispose(false);
        }

        /// <summary>
        /// Each entry point first passes its own id to AccessViolationCheck: 1 here, 2 for
        /// DecodeFrame, 3 for FlushBuffers and 4 for Reset.
        /// </summary>
        public virtual void ThreadInit()
        {
            AccessViolationCheck(1);
            m_cudaContext.SetContext();
        }

        public virtual List<DecodedFrame> DecodeFrame(byte[] buffer, int dataOffset, int dataSize, long frameId, 
            Stopwatch stopwatch, CancellationToken ct)
        {
            AccessViolationCheck(2);
            return m_videoParser.Parse(buffer, dataOffset, dataSize, frameId, stopwatch, ct);
        }

        /// <summary>
        /// A cancelled token returns null without flushing, so callers must accept a null list as
        /// well as a list of decoded frames.
        /// </summary>
        public virtual List<DecodedFrame> FlushBuffers(CancellationToken ct)
        {
            AccessViolationCheck(3);
            if (ct.IsCancellationRequested)
            {
                return null;
            }
            return m_videoParser.FlushBuffers(ct);
        }

        public virtual void Reset()
        {
            AccessViolationCheck(4);
            m_videoParser.Reset();
        }

        #region DebugMethod

        [DebugMethodAttribute(DisplayName = "NvidiaDecoder Simulate Access Violation", Description = "Will simulate an access violation inside Nvidia decoder. Provide a callId between 1 and 12")]
        public void SimulateAccessViolation(int callId)
        {
            m_accessViolationCallId = callId;
        }

        #endregion

        /// <summary>
        /// The assertion fails when a decoder is finalized without Dispose while the process is not
        /// shutting down; only the disposing path releases the parser and the logger.
        /// </summary>
        private void Cleanup(bool disposing)
        {
            Module1.Assert(disposing || Environment.HasShutdownStarted, "NativeNvidiaDecoder not disposed");
            if (disposing)
            {
                if (m_videoParser != null)
                {
                    m_videoParser.Dispose();
                }
                if (m_logger != null)
                {
                    m_logger.Dispose();
                }
            }
        }

        private void AccessViolationCheck(int callId)
        {
            _ = m_accessViolationCallId;
        }

        /// <summary>
        /// Both branches go through Cleanup, which alone decides what is released.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup(true);
            }
            else
            {
                Cleanup(false);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
