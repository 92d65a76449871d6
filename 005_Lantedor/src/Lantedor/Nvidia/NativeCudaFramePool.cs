using System;
using Lantedor.Media.Common;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// Makes the frames of one format on one context; it holds a reference on the context until it is disposed.
    /// </summary>
    public sealed class NativeCudaFramePool : INativeCudaFramePool
    {
        private readonly ICudaContext m_cudaContext;
        private readonly VideoFrameFormat m_format;
        private bool m_disposed;

        public NativeCudaFramePool(ICudaContext cudaContext, VideoFrameFormat format)
        {
            Guard.ArgumentNotNull(cudaContext, nameof(cudaContext));
            cudaContext.AddRef();
            m_cudaContext = cudaContext;
            m_format = format;
        }

        public INativeCudaFrame GetNativeCudaFrame(Resolution resolution)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(NativeCudaFramePool));
            }
            return NativeCudaFrame.Build(m_format, m_cudaContext, resolution);
        }

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                m_cudaContext.Release();
            }
        }
    }
}
