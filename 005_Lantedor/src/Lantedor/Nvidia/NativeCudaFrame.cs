/*
 * Abstract base for a frame held in pitched CUDA device memory, with its own CUDA stream. Build
 * picks the NV12 or BGRA subclass, and each subclass supplies the pitched allocation and its
 * packed data size. Conversion, copy and resize operations are left to subclasses. Disposal frees
 * the stream and the device memory with the context selected. Only an explicit Dispose also
 * releases the context reference, and it serializes through a lock so that Cleanup runs once.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using DWORD = System.UInt32;
using static Module1;

namespace Lantedor.Nvidia
{
    public abstract partial class NativeCudaFrame : INativeCudaFrame
    {
        protected static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(NativeCudaFrame));

        /// <summary>
        /// Serializes explicit disposals so that concurrent Dispose calls run Cleanup once. The
        /// finalizer path does not take this lock.
        /// </summary>
        protected readonly object m_disposeLock;

        protected readonly ICudaContext m_cuContext;
        protected readonly unsafe CUstream_st* m_cuStream;
        protected readonly int m_width;
        protected readonly int m_height;
        protected readonly UInt64 m_frameDevicePtr;
        protected readonly UInt32 m_stride;
        protected bool m_disposed;

        internal abstract void CopyFromNV12(UInt64 source, int srcStride, int width, int height);
        public abstract void CopyFromNV12(Byte[] yuv, int srcStride);
        public abstract void CopyToBuffer(Byte[] buffer);

        public abstract void CopyFromI420(Byte[] yuv, int srcStride, CudaScratchpad scratchpad);
        public abstract void CopyFromBGR24(Byte[] bgr, CudaScratchpad scratchpad);
        public abstract void CopyFromBGRA(Byte[] bgra, CudaScratchpad scratchpad);
        public abstract void CopyToI420Buffer(Byte[] buffer, CudaScratchpad scratchpad);
        public abstract void CopyToBGR24Buffer(Byte[] buffer, CudaScratchpad scratchpad);

        public abstract void CopyFrom(IVideoDecoder decoder, int surfaceIndex);
        public abstract void RenderTo(InteropSurface surface);
        public abstract void ResizeTo(INativeCudaFrame dest, CropDimension srcCropping, CropDimension dstCropping);

        /// <summary>
        /// Implemented per format: it allocates pitched device memory and writes the pitch to
        /// stride only when the allocation succeeds.
        /// </summary>
        protected abstract unsafe cudaError_enum Allocate(UInt64* ptr, UInt32* stride);

        public abstract int DataSize { get; }
        public abstract VideoFrameFormat Format { get; }

        /// <summary>
        /// Only BGRA and NV12 are supported, and any other format throws. For example, Build(NV12,
        /// ctx, 1920x1080) returns a NativeCudaFrameNv12.
        /// </summary>
        public static NativeCudaFrame Build(VideoFrameFormat videoFrameFormat, ICudaContext cudaContext, Resolution resolution)
        {
            switch (videoFrameFormat)
            {
                case VideoFrameFormat.BGRA:
                    return new NativeCudaFrameBgra(cudaContext, resolution);
                case VideoFrameFormat.NV12:
                    return new NativeCudaFrameNv12(cudaContext, resolution);
                default:
                    throw new Exception(string.Format("Unexpected VideoFrameFormat: {0}", videoFrameFormat));
            }
        }

        private void DisposeImpl()
        {
            using (var lck = new AutoLock(m_disposeLock))
            {
                // Checked under the lock, so a second Dispose returns without freeing anything
                // twice.
                if (m_disposed)
                    return;
                Cleanup(true);
            }
        }

        private void FinalizeImpl()
        {
            Assert(m_disposed || Environment.HasShutdownStarted, "NativeCudaFrame was not disposed properly");
            if (!m_disposed)
            {
                try
                {
                    Cleanup(false);
                }
                catch (Exception ex)
                {
                    Assert(Environment.HasShutdownStarted, ex.Message);
                }
            }
        }
        /// <summary>
        /// Blocks until all work queued on this frame's stream has finished, with the frame's
        /// context selected. It throws once the frame is disposed.
        /// </summary>
        public virtual unsafe void Sync()
        {
            if (m_disposed)
                throw new ObjectDisposedException("NativeCudaFrame");

            using (var context = new CudaContextSelect(m_cuContext.GetContextNative()))
            {
                // Calls to native Cuda methods
                ThrowOnFailure(cuStreamSynchronize(m_cuStream), "Sync cuStreamSynchronize failed");
            }
        }

        public int Width
        {
            get { return m_width; }
        }

        public int Height
        {
            get { return m_height; }
        }

        public Resolution Resolution
        {
            get
            {
                return new Resolution(m_width, m_height);
            }
        }

        /// <summary>
        /// Row pitch in bytes, chosen by the allocator. It can exceed the width times the bytes per
        /// pixel.
        /// </summary>
        public int Stride
        {
            get { return (int)m_stride; }
        }

        /// <summary>
        /// Hardware conversion is reported as available only when the context has a loaded CUDA
        /// module.
        /// </summary>
        public virtual bool SupportsHardwareConversion
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_cuContext.GetCudaModule() != null; }
        }

        public virtual ICudaContext CudaContext
        {
            get { return m_cuContext; }
        }

        public virtual UIntPtr FrameDevicePtr
        {
            get { return new UIntPtr(m_frameDevicePtr); }
        }

        public virtual unsafe IntPtr CUstreamPtr
        {
            get { return (IntPtr)m_cuStream; }
        }
        private unsafe void Cleanup([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            using (var context = new CudaContextSelect(m_cuContext.GetContextNative()))
            {
                // Set before the native releases, so Sync and DisposeImpl treat the frame as gone
                // even if a release below fails. Those failures are only logged, never thrown.
                m_disposed = true;
                var cudaStream = m_cuStream;
                if (cudaStream != null)
                {
                    // Calls to native Cuda methods
                    var result = cuStreamDestroy_v2(cudaStream);
                    if (result != cudaError_enum.CUDA_SUCCESS)
                    {
                        s_logger.TraceError("cuStreamDestroy {0} failed with {1}", (IntPtr)m_cuStream, GetCudaErrorString(result));
                    }
                }
                // Calls to native Cuda methods
                var cudaResult = cuMemFree_v2(m_frameDevicePtr);
                if (cudaResult != cudaError_enum.CUDA_SUCCESS)
                {
                    s_logger.TraceError("cuMemFree {0} failed with code {1}", m_frameDevicePtr, GetCudaErrorString(cudaResult));
                }
                // Only explicit disposal drops the context reference. The finalizer path frees the
                // stream and memory but leaves the reference count unchanged.
                if (disposing)
                {
                    m_cuContext.Release();
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                DisposeImpl();
            }
            else
            {
                FinalizeImpl();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~NativeCudaFrame()
        {
            Dispose(false);
        }
    }

    public partial class NativeCudaFrameNv12 : NativeCudaFrame
    {
        public NativeCudaFrameNv12(ICudaContext cudaContext, Resolution resolution)
            : base(cudaContext, resolution)
        {
        }
        protected override unsafe cudaError_enum Allocate(UInt64* ptr, DWORD* stride)
        {
            // Calls to native Cuda methods
            UInt64 pitch = 0;
            // NV12 holds a full luma plane followed by a half-height interleaved chroma plane. So
            // the allocation is width bytes wide and height*3/2 rows high: 1920x1080 gives 1620
            // rows of at least 1920 bytes. The last argument is the element size used for the
            // pitch.
            var result = cuMemAllocPitch_v2(ptr, &pitch, (UInt64)m_width, (UInt64)(m_height * 3 / 2), 16);
            if (result == cudaError_enum.CUDA_SUCCESS)
                *stride = (DWORD)pitch;
            return result;
        }

        public override int DataSize
        {
            get
            {
                // Packed size without pitch padding: 1920x1080 gives 1920*1080*3/2 = 3,110,400
                // bytes.
                return Width * Height * 3 / 2;
            }
        }

        public override VideoFrameFormat Format
        {
            get { return VideoFrameFormat.NV12; }
        }
    }

    public partial class NativeCudaFrameBgra : NativeCudaFrame
    {
        public NativeCudaFrameBgra(ICudaContext cudaContext, Resolution resolution)
            : base(cudaContext, resolution)
        {
        }

        protected override unsafe cudaError_enum Allocate(UInt64* ptr, DWORD* stride)
        {
            // Calls to native Cuda methods
            UInt64 pitch = 0;
            // Each row is width*4 bytes for 4-byte pixels, with one row per line of the image. A
            // width of 1920 gives rows of at least 7680 bytes, and the element size of 4 matches
            // one pixel.
            var result = cuMemAllocPitch_v2(ptr, &pitch, (UInt64)(m_width * 4), (UInt64)(m_height), 4);
            if (result == cudaError_enum.CUDA_SUCCESS)
                *stride = (DWORD)pitch;
            return result;
        }

        public override int DataSize
        {
            get
            {
                int bytesPerPixel = 4;
                // Packed size without pitch padding: 1920x1080 gives 8,294,400 bytes.
                return Width * Height * bytesPerPixel;
            }
        }

        public override VideoFrameFormat Format
        {
            get { return VideoFrameFormat.BGRA; }
        }
    }
}
