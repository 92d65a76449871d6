using System;
using Lantedor.DirectX;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// The Direct3D render target that CUDA writes into: the frame is drawn in linear CUDA memory, then copied into the
    /// registered surface.
    /// </summary>
    public sealed partial class InteropSurface
    {
        /// <summary>
        /// Write-discard: CUDA overwrites the whole surface on each copy.
        /// </summary>
        private const uint MapFlagsWriteDiscard = 2;

        private unsafe void Init(int width, int height, IDirect3DDevice9Ex* device)
        {
            m_d3dSurface = D3DSurface.CreatePrivate(width, height, (IntPtr)device);
            using (var context = new CudaContextSelect(m_cudaContext.GetContextNative()))
            {
                cudaGraphicsResource* resource;
                Cuda.GraphicsD3D9RegisterResource(&resource, (IDirect3DResource9*)m_d3dSurface.SurfacePointer, 0);
                m_resource = resource;
                Cuda.GraphicsResourceSetMapFlags(resource, MapFlagsWriteDiscard);
                void* linearMemory;
                ulong pitch;
                Cuda.MallocPitch(&linearMemory, &pitch, (ulong)width * 4, (ulong)height);
                m_linearMemory = (ulong)linearMemory;
                m_pitch = pitch;
            }
            m_constructedProperly = true;
        }

        /// <summary>
        /// The CUDA memory that a frame is drawn into, 32-bit pixels (bytes B, G, R, A).
        /// </summary>
        internal ulong LinearMemory => m_linearMemory;

        internal ulong Pitch => m_pitch;

        /// <summary>
        /// Copies the linear memory into the Direct3D surface.
        /// </summary>
        internal unsafe void CopyLinearMemoryToSurface()
        {
            using (var context = new CudaContextSelect(m_cudaContext.GetContextNative()))
            {
                cudaGraphicsResource* resource = m_resource;
                Cuda.GraphicsMapResources(1, &resource, null);
                try
                {
                    cudaArray* array;
                    Cuda.GraphicsSubResourceGetMappedArray(&array, resource, 0, 0);
                    Cuda.Memcpy2DToArray(array, 0, 0, (void*)m_linearMemory, m_pitch, (ulong)Width * 4, (ulong)Height, cudaMemcpyKind.cudaMemcpyDeviceToDevice);
                }
                finally
                {
                    Cuda.GraphicsUnmapResources(1, &resource, null);
                }
            }
        }
    }
}
