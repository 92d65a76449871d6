using Lantedor.DirectX;
using Lantedor.Media.Common;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using static Module1;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// Scratchpad to be used for copying between D3D surfaces and Cuda Device pointers
    /// Its memory does not flush or fill with any specific pattern. It will continue to use
    /// whatever was the last state applied to it. 
    /// PERFORMANCE TIP: infrequent allocations of CudaScratchpad will have no impact on performance. Benchmarks show that performance impact starts at 
    /// tens of megabytes per second.
    /// </summary>
    public sealed class CudaScratchpad : IDisposable
    {
        readonly ICudaContext m_cuContext;
        readonly int m_width;
        readonly int m_height;
        readonly int m_bytesPerPixel;
        private readonly UInt64 m_pDevicePtr;
        private bool m_disposed;

        /// <summary>
        /// Allocates width x height pixels of bytesPerPixel in the context's memory; the scratchpad holds a reference
        /// on the context until it is disposed.
        /// </summary>
        public unsafe CudaScratchpad(ICudaContext cudaContext, int width, int height, int bytesPerPixel)
        {
            Guard.ArgumentNotNull(cudaContext, "cudaContext");
            m_width = width;
            m_height = height;
            m_bytesPerPixel = bytesPerPixel;
            using (var context = new CudaContextSelect(cudaContext.GetContextNative()))
            {
                UInt64 devicePtr;
                ThrowOnFailure(cuMemAlloc_v2(&devicePtr, (UInt64)(width * height * bytesPerPixel)), "CudaScratchpad cuMemAlloc failed");
                m_pDevicePtr = devicePtr;
            }
            cudaContext.AddRef();
            m_cuContext = cudaContext;
        }

        /// <summary>
        /// Finalizer path: an undisposed scratchpad is expected only during process shutdown, so
        /// cleanup failures then are asserted against shutdown rather than rethrown.
        /// </summary>
        private void FinalizeImpl()
        {
            Assert(m_disposed || Environment.HasShutdownStarted, "CudaScratchpad was not disposed properly");

            if (!m_disposed)
            {
                try
                {
                    Cleanup();
                }
                catch (Exception ex)
                {
                    Assert(Environment.HasShutdownStarted, ex.Message);
                }
            }
        }
        /// <summary>
        /// The disposed flag is set before freeing, so a failure inside the free still leaves the
        /// object marked disposed and a second Dispose does not retry.
        /// </summary>
        private unsafe void Cleanup()
        {
            //Make sure everything is properly disposed
            m_disposed = true;
            if (m_cuContext != null)
            {
                // The owning context is made current for the free and the context release; the
                // scope ends once both are done.
                using (var context = new CudaContextSelect(m_cuContext.GetContextNative()))
                {
                    // Calls to native Cuda methods
                    cuMemFree_v2(m_pDevicePtr);
                    // Releases this scratchpad's hold on the shared context, so it must happen
                    // exactly once per scratchpad.
                    m_cuContext.Release();
                }
            }
        }

        ///
        /// Gets the width of the frame.
        ///
        public int Width { get { return m_width; } }

        ///
        /// Gets the height of the frame.
        ///
        public int Height { get { return m_height; } }

        /// <summary>
        /// Gets the number of bytes per pixel
        /// </summary>
        public int BytesPerPixel { get { return m_bytesPerPixel; } }

        ///
        /// Gets the CudaContext of the frame.
        ///
        public ICudaContext CudaContext
        {
            get
            {
                if (m_disposed)
                    throw new ObjectDisposedException("CudaScratchpad");

                return m_cuContext;
            }
        }

        /// <summary>
        /// Gets Cuda Device Pointer
        /// </summary>
        internal ulong CudaDevicePtr
        {
            get
            {
                if (m_disposed)
                    throw new ObjectDisposedException("CudaScratchpad");
                return m_pDevicePtr;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool p_disposing)
        {
            if (p_disposing)
            {
                // Repeated Dispose calls are ignored because Cleanup sets the flag.
                if (!m_disposed)
                    Cleanup();
            }
            else
            {
                FinalizeImpl();
            }
        }
        ///
        /// Release unmanaged resources
        ///
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CudaScratchpad()
        {
            Dispose(false);
        }
    }
}
