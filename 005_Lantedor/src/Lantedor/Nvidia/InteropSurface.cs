/*
 * InteropSurface pairs a D3D9 surface with CUDA linear memory and a registered CUDA graphics
 * resource, and releases all three with its context selected. VideoDecoder forwards decode and
 * unmap calls to a native cuvid decoder and destroys that decoder on disposal. Both types keep the
 * dispose pattern: an explicit Dispose runs Cleanup(true), and the finalizer runs Cleanup(false),
 * where an assert flags a missing dispose outside process shutdown.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Lantedor.DirectX;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Common;
using static Module1;

namespace Lantedor.Nvidia
{
    public sealed partial class InteropSurface : IDisposable
    {
        /// <summary>
        /// With a null context, Init is skipped and the surface holds nothing. Cleanup also keys on
        /// the context, so it then does nothing.
        /// </summary>
        public unsafe InteropSurface(ICudaContext cudaContext, int width, int height, IDirect3DDevice9Ex* device)
        {
            m_cudaContext = cudaContext;
            if (cudaContext != null)
            {
                Init(width, height, device);
            }
        }

        public unsafe InteropSurface(ICudaContext cudaContext, int width, int height, ID3DDevice device)
        {
            m_cudaContext = cudaContext;
            if (cudaContext != null)
            {
                // The wrapped device's native pointer is cast to an IDirect3DDevice9Ex pointer and
                // given to the same Init as the other constructor.
                IntPtr ptr = device.GetNativePointer();
                Init(width, height, (IDirect3DDevice9Ex*)ptr);
            }
        }

        private void FinalizeImpl()
        {
            Cleanup(false);
        }

        public D3DSurface GetD3DSurface()
        {
            return m_d3dSurface;
        }

        public unsafe IDirect3DSurface9* GetPointer()
        {
            // Reinterprets the D3DSurface's SurfacePointer as a native D3D9 surface pointer.
            return ((IDirect3DSurface9*)m_d3dSurface.SurfacePointer);
        }

        public int Width
        {
            get { return m_d3dSurface.Width; }
        }

        public int Height
        {
            get { return m_d3dSurface.Height; }
        }

        public bool RequiredDoubleAttempt
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_requiredDoubleAttempt; }
        }

        private unsafe void Cleanup([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The assert passes for explicit disposal, during shutdown, or when construction did
            // not complete. So only a finalized, fully built surface trips it.
            Assert(disposing || Environment.HasShutdownStarted || !m_constructedProperly, "InteropSurface not disposed");

            if (m_cudaContext != null)
            {
                // The linear memory is freed, then the resource is unregistered, then the surface
                // is disposed, all with the context selected on the calling thread. A zero memory
                // address or a null resource is skipped.
                using (var context = new CudaContextSelect(m_cudaContext.GetContextNative()))
                {
                    if (m_linearMemory != 0)
                    {
                        // Each failure is caught so that one failed release does not stop the
                        // steps after it. The assert reports such failures outside of shutdown.
                        try
                        {
                            Cuda.Free((void*)m_linearMemory);
                        }
                        catch (Exception ex)
                        {
                            Assert(Environment.HasShutdownStarted, "Could not free the linear memory, CUDA error message is " + ex.Message);
                        }
                    }
                    if (m_resource != null)
                    {
                        try
                        {
                            Cuda.GraphicsUnregisterResource(m_resource);
                        }
                        catch (Exception ex)
                        {
                            Assert(Environment.HasShutdownStarted, "Could not unregister D3D9 surface, CUDA error message is " + ex.Message);
                        }
                    }

                    D3DSurface d3dSurface = m_d3dSurface;
                    if (d3dSurface != null)
                    {
                        d3dSurface.Dispose();
                    }
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                Cleanup(true);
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

        ~InteropSurface()
        {
            Dispose(false);
        }

        private readonly ICudaContext m_cudaContext;
        /// <summary>
        /// Device address of the linear memory. Zero means there is nothing to free.
        /// </summary>
        private ulong m_linearMemory;
        private ulong m_pitch;
        private unsafe cudaGraphicsResource* m_resource;
        private D3DSurface m_d3dSurface;
        private bool m_constructedProperly;
        private bool m_requiredDoubleAttempt;
    }

    internal sealed partial class VideoDecoder : IVideoDecoder, IDisposable
    {
        readonly ICudaContext m_cudaContext;
        ILogger m_logger;

        private static readonly object s_globalLock = new object();
        private unsafe void* m_cuVideoDecoder;

        private void FinalizeImpl()
        {
            Cleanup(false);
        }
        /// <summary>
        /// Returns the status of cuvidDecodePicture to the caller instead of throwing, unlike
        /// UnmapFrame and DestroyDecoder.
        /// </summary>
        public unsafe cudaError_enum Decode(_CUVIDPICPARAMS* picParams)
        {
            return cuvidDecodePicture(m_cuVideoDecoder, picParams);
        }

        public unsafe void UnmapFrame(UInt64 framePointer)
        {
            ThrowOnCudaError(cuvidUnmapVideoFrame64(m_cuVideoDecoder, framePointer));
        }

        private unsafe void DestroyDecoder()
        {
            ThrowOnCudaError(cuvidDestroyDecoder(m_cuVideoDecoder));
        }
        private unsafe void Cleanup([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Explicit disposal destroys the decoder through the context's SafeExecute, which
            // returns false when the context is already gone. That case, and an
            // InvalidOperationException, are logged as warnings rather than thrown.
            if (disposing)
            {
                try
                {
                    // As soon as you call destroy decoder, Cuda automatically pops the associated Cuda Context of that decoder if it was pushed automatically by the Driver API next time
                    // it is popped by the VideoDecoder because of "manualPush" parameter.
                    // Selecting the context on the thread where this dispose occured is a failsafe.
                    bool success = m_cudaContext.SafeExecute(DestroyDecoder);
                    if (!success)
                    {
                        m_logger.TraceWarning("Could not dispose Nvidia cuVideoDecoder because the Cuda Context was disposed already");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    m_logger.TraceWarning(ex, "Error trying to destroy video decoder: ");
                }

                if (m_logger != null) m_logger.Dispose();
            }
            else if (m_cuVideoDecoder != null)
            {
                // The finalizer path calls cuvidDestroyDecoder directly, without selecting a
                // context, and ignores its status.
                Assert(Environment.HasShutdownStarted, "VideoDecoder not disposed");
                cuvidDestroyDecoder(m_cuVideoDecoder);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                Cleanup(true);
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

        ~VideoDecoder()
        {
            Dispose(false);
        }
    }
}
